using System.Threading.Tasks;
using BorePlannerLite.Views;
using Xamarin.Forms;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Moves a signed-in user on from the loading or sign-in page to the legal page that is due.
    /// </summary>
    public class NavigationService
    {
        /// <summary>
        /// Replaces the current page with the licence agreement when its current version has not
        /// been accepted, else with the disclaimer; the new page is left alone on the stack.
        /// </summary>
        public async Task NavigateToCorrectLegalPage(Page current)
        {
            var persistedData = DependencyService.Resolve<IPersistedDataService>();
            Page legalPage = persistedData.CurrentEulaVersion() != App.EULA_VERSION
                ? new EulaPage()
                : new DisclaimerPage();

            var navigation = Application.Current.MainPage.Navigation;
            navigation.InsertPageBefore(legalPage, current);
            await navigation.PopToRootAsync();
        }
    }
}
