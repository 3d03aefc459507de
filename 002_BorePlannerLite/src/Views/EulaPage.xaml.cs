/*
 * Shows the end-user agreement page, bound to a view model built on the resolved EULA service. In
 * read-only mode the agreement form is hidden and a Close item pops the modal. Otherwise, checkbox
 * taps flip view-model flags, rejecting opens a rejection modal, and a successful post swaps this
 * page for the disclaimer page.
 */
using System;
using BorePlannerLite.ViewModels;
using BorePlannerLite.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EulaPage : ContentPage
    {
        IEulaService _eula;
        public EulaPageViewModel ViewModel;
        public EulaPage(bool showAgreementForm = true)
        {
            InitializeComponent();
            _eula = DependencyService.Resolve<IEulaService>();
            ViewModel = new EulaPageViewModel(_eula);
            BindingContext = ViewModel;
            
            if (!showAgreementForm)
            {
                AgreementForm.IsVisible = false;
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "Close",
                    Command = new Command(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    })
                });
                NavigationPage.SetHasBackButton(this, true);
            }
        }

        void OnEulaRejected(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation
                .PushModalAsync(new EulaRejectionModal());
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            if (await ViewModel.IsPostSuccessful())
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 1)
                {
                    // When this is the only page on the stack, inserting the disclaimer below it
                    // and then popping leaves the disclaimer as the root, so Back cannot return
                    // here. With more than one page on the stack, nothing navigates.
                    Application.Current.MainPage.Navigation
                    .InsertPageBefore(new DisclaimerPage(), this);
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                // A failed post only raises the error flag, and the page stays open.
                ViewModel.ShowEulaError = true;
            }
        }

        void Handle_PersonalInfoConfirm_Clicked(object sender, EventArgs e)
        {
            ViewModel.PersonalInformationConfirm = !ViewModel.PersonalInformationConfirm;
        }
        void Handle_AgeConfirm_Clicked(object sender, EventArgs e)
        {
            ViewModel.AgeConfirmationChecked = !ViewModel.AgeConfirmationChecked;
        }
        void Handle_PrivacyPolicy_Clicked(object sender, EventArgs e)
        {
            ViewModel.PrivacyPolicyChecked = !ViewModel.PrivacyPolicyChecked;
        }
    }
}
