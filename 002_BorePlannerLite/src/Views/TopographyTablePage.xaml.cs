/*
 * Shows a given view model's topography points as a table, and closes the page when its cancel
 * button is pressed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BorePlannerLite.ViewModels;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopographyTablePage : ContentPage
	{
        public TopographyTablePage(TopographyTableViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        public void OnCancelTopographyTable(object sender, EventArgs args)
        {
            // Pops the topmost modal from the main page's stack without awaiting the pop.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
