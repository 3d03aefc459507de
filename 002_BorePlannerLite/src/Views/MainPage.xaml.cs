/*
 * Builds a view model that shares this page's navigation and binds it to the page, opens the
 * bore-file, new-plan and rig setup pages on button clicks, and re-sizes the central button
 * container whenever the page is given a new size.
 */
using System;
using System.ComponentModel;
using BorePlannerLite.ViewModels;
using SkiaSharp;
using BorePlannerLite.Services;
using BorePlannerLite.Models;
using System.IO.Abstractions;
using Xamarin.Forms;
using Xamarin.Essentials;
using Galrinor.BoreAssist;
using Autofac;

namespace BorePlannerLite.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        private MainPageViewModel viewModel;

        public MainPage()
        {
            InitializeComponent();
            // The view model receives this page's Navigation before it becomes the BindingContext.
            viewModel = new MainPageViewModel()
            {
                Navigation = this.Navigation
            };

            this.BindingContext = viewModel;
        }

        private async void OnManageBorePathClicked(object sender, EventArgs e)
        {

            // Pushes onto the application's main page navigation stack rather than this page's own
            // Navigation.
            await Application.Current.MainPage.Navigation.PushAsync(new ManageBoreFilePage());
            

        }

        private async void OnCreateNewBorePlanClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new BoreSetup(null));
        }

        private async void OnMachineSetupClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new RigSetup());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Portrait branch: height divided by 0.25 is four times the height, so for height 600
            // the cap of 200 wins.
            if (width < height)
            {
                // PositionProportional centres the box at 0.5, 0.5, while its width of 250 and its
                // height stay absolute units.
                AbsoluteLayout.SetLayoutBounds(MainButtonsContainer, new Rectangle(0.5, 0.5, 250, Math.Min(height / 0.25, 200)));
                AbsoluteLayout.SetLayoutFlags(MainButtonsContainer, AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                // In landscape, height 800 gives 200. Height 400 gives the smaller of 1142.9 and
                // 135, so 135.
                double containerHeight = height > 750 ? height * 0.25 : Math.Min(height / 0.35, 135);
                AbsoluteLayout.SetLayoutBounds(MainButtonsContainer, new Rectangle(0.5, 0.5, 250, containerHeight));
                AbsoluteLayout.SetLayoutFlags(MainButtonsContainer, AbsoluteLayoutFlags.PositionProportional);
            }
        }
    }
}
