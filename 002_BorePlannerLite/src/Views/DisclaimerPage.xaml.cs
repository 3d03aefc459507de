/*
 * Shows the disclaimer with no back button or navigation bar. Accepting it swaps the disclaimer
 * for the home page, so the user cannot navigate back to it.
 */
using System;
using Xamarin.Forms;


namespace BorePlannerLite.Views
{
    public partial class DisclaimerPage
    {
        #region Constructor

        public DisclaimerPage()
        {
            BindingContext = this;
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
        }

        #endregion

        #region Event Handlers

        public async void OnContinueToHomePage(object sender, EventArgs e)
        {
            // If this is the first time passing through the app, navigate to the MainPage.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 1)
            {
                // When this page is alone on the stack, MainPage goes beneath it and this page is
                // popped without animation, so MainPage becomes the root. On a deeper stack the
                // button does nothing.
                Application.Current.MainPage.Navigation.InsertPageBefore(new MainPage(), this);
                await Application.Current.MainPage.Navigation.PopAsync(false);
            }
        }
        #endregion
    }
}
