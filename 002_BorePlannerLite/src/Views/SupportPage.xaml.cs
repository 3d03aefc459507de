/*
 * Sets up the support modal by binding a view model built from the resolved app version and
 * configuration, tagging the version label with a tier letter, and popping the modal when closed.
 */
using System;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class SupportPage : ContentPage
    {
        private SupportPageViewModel viewModel;
        public SupportPage()
        {
            InitializeComponent();

            var appVersion = DependencyService.Resolve<IAppVersion>().GetVersion();
            viewModel = new SupportPageViewModel(appVersion, DependencyService.Resolve<IConfiguration>());
            this.BindingContext = viewModel;

            // Gold maps to "G", Silver to "S", and any other tier falls through to "B".
            var usergroup = AuthenticationState.UserInformation.UserTier == Galrinor.BoreAssist.Enums.UserTier.Gold ? "G" : AuthenticationState.UserInformation.UserTier == Galrinor.BoreAssist.Enums.UserTier.Silver ? "S" : "B";
            // Appends the letter to the label's current text rather than replacing it.
            VersionLabel.Text += usergroup;
        }

        private void CloseSupportModal(object sender, EventArgs e)
        {
            // Removes the topmost modal page from the main page's navigation stack.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
