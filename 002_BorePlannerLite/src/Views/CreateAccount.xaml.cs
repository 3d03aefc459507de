/*
 * Code-behind for the modal sign-up page. It binds the page to a view model built on the resolved
 * account service, then turns the view model's Finish outcome into an alert, closing the page
 * after success or a duplicate email.
 */
using System;

using BorePlannerLite.Models;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;

using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class CreateAccount : ContentPage
    {
        public CreateAccountViewModel ViewModel { get; }

        public CreateAccount()
        {
            InitializeComponent();

            ViewModel = new CreateAccountViewModel(DependencyService.Resolve<ICreateAccountService>());
            // The page's bindings read and write this view model's fields and flags.
            BindingContext = ViewModel;
        }

        async void OnCancel(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async void OnFinish(object sender, EventArgs e)
        {
            CreateAccountResult result = await ViewModel.Finish();
            // A result matching none of the three cases shows no alert and leaves the page open.
            if (CreateAccountResult.SUCCESS == result)
            {
                await DisplayAlert("Success", "Please check your email inbox to complete account creation process.", "OK");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (CreateAccountResult.FAILURE == result)
            {
                // Failure keeps the page open, so the entered values remain for a retry.
                await DisplayAlert("Failure", "There was an error submitting your information, please try again.", "OK");
            }
            else if (CreateAccountResult.DUPLICATE_EMAIL == result)
            {
                await DisplayAlert("Email address is already in use", "Please use your existing log in credentials or choose a different email to create a new account.", "OK");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
    }
}
