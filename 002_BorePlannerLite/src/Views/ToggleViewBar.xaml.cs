/*
 * Switches a worksite between profile and aerial views by navigating the app's main navigation
 * stack. The constructor highlights the current view's icon and label with the active colour and
 * shows the other as white. Each click handler pops back if the page just below the top is already
 * the target view, and otherwise pushes a new target page only when this bar belongs to the other
 * view.
 */
using System;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleViewBar : Grid
    {

        Worksite _worksite;
        bool _isProfile;
        Color Active = Color.FromHex("FFC425");
        Color InActive = Color.White;


        public ToggleViewBar(Worksite worksite, bool isProfile)
        {
            _isProfile = isProfile;
            _worksite = worksite;

            InitializeComponent();

            this.BindingContext = this;
            if (isProfile)
            {
                profileIcon.Source = "profile_yellow";
                aerialIcon.Source = "aerial_white";
                profileLabel.TextColor = Active;
                aerialLabel.TextColor = InActive;
            }
            else
            {
				profileIcon.Source = "profile_white";
				aerialIcon.Source = "aerial_yellow";
                aerialLabel.TextColor = Active;
                profileLabel.TextColor = InActive;
            }
		}


        void HandleProfileClick(object sender, EventArgs e)
        {
            var pagesList = Application.Current.MainPage.Navigation.NavigationStack.ToList();
            // The page below the top is unwrapped from a NavigationPage when it is one. Indexing
            // Count - 2 needs at least two pages on the stack. Popping returns to the existing
            // page instead of stacking a duplicate.
            if (((pagesList[pagesList.Count - 2] as NavigationPage)?.CurrentPage ?? pagesList[pagesList.Count - 2]).GetType() == typeof(ProfileMasterDetailPage))
            {
                Application.Current.MainPage.Navigation.PopAsync();
            }
            else if (!_isProfile)
            {
                // Reached only from an aerial bar, so clicking profile while already on profile
                // does nothing.
                Application.Current.MainPage.Navigation.PushAsync(new ProfileMasterDetailPage(_worksite));
            }
        }

		void HandleAerialClick(object sender, EventArgs e)
		{
			var pagesList = Application.Current.MainPage.Navigation.NavigationStack.ToList();
            if (((pagesList[pagesList.Count - 2] as NavigationPage)?.CurrentPage ?? pagesList[pagesList.Count - 2]).GetType() == typeof(AerialMasterDetailPage))
			{
				Application.Current.MainPage.Navigation.PopAsync();
			}
			else if (_isProfile)
			{
                // Reached only from a profile bar, so clicking aerial while already on aerial does
                // nothing.
                Application.Current.MainPage.Navigation.PushAsync(new AerialMasterDetailPage(_worksite));
			}
		}
    }
}
