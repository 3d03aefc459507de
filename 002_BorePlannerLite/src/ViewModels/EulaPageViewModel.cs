using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using BorePlannerLite.Models;
using BorePlannerLite.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The licence agreement form: three consents, all required before the acceptance can be
    /// sent, and the links to the personal-information notice and the privacy policy.
    /// </summary>
    public class EulaPageViewModel : BaseViewModel
    {
        private const string CHECKED_IMAGE = "checkbox_checked";
        private const string UNCHECKED_IMAGE = "checkbox_unchecked";

        private readonly IEulaService eulaService;
        private bool personalInformationConfirm;
        private bool ageConfirmationChecked;
        private bool privacyPolicyChecked;
        private bool showEulaError;

        public EulaPageViewModel(IEulaService eulaService)
        {
            this.eulaService = eulaService;
            var openUrl = new Command<string>(async url => await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred));
            PersonalInformationCommand = openUrl;
            PrivacyCommand = openUrl;
        }

        public bool PersonalInformationConfirm
        {
            get => personalInformationConfirm;
            set => SetConsent(ref personalInformationConfirm, value, nameof(PersonalInformationConfirmImage));
        }

        public bool AgeConfirmationChecked
        {
            get => ageConfirmationChecked;
            set => SetConsent(ref ageConfirmationChecked, value, nameof(AgeConfirmRadioImage));
        }

        public bool PrivacyPolicyChecked
        {
            get => privacyPolicyChecked;
            set => SetConsent(ref privacyPolicyChecked, value, nameof(PrivacyPolicyRadioImage));
        }

        public ImageSource PersonalInformationConfirmImage => CheckboxImage(PersonalInformationConfirm);

        public ImageSource AgeConfirmRadioImage => CheckboxImage(AgeConfirmationChecked);

        public ImageSource PrivacyPolicyRadioImage => CheckboxImage(PrivacyPolicyChecked);

        /// <summary>True when all three consents are given.</summary>
        public bool IsSubmitEnabled => PersonalInformationConfirm && AgeConfirmationChecked && PrivacyPolicyChecked;

        public bool ShowEulaError
        {
            get => showEulaError;
            set => SetProperty(ref showEulaError, value);
        }

        /// <summary>Opens the personal-information notice (URL as parameter).</summary>
        public ICommand PersonalInformationCommand { get; }

        /// <summary>Opens the privacy policy (URL as parameter).</summary>
        public ICommand PrivacyCommand { get; }

        /// <summary>
        /// Sends the signed-in user's acceptance of the current version; once the service has
        /// taken it, the version is kept as accepted. False without all consents or when the
        /// service does not take it.
        /// </summary>
        public async Task<bool> IsPostSuccessful()
        {
            if (!IsSubmitEnabled)
            {
                return false;
            }

            var information = new EulaInformation
            {
                Email = AuthenticationState.UserInformation.Email,
                EulaVersion = App.EULA_VERSION,
                PersonalInformationConfirmed = PersonalInformationConfirm,
                AgeConfirmed = AgeConfirmationChecked,
                PrivacyPolicyAccepted = PrivacyPolicyChecked
            };
            if (!await eulaService.AcceptEula(information))
            {
                return false;
            }

            DependencyService.Resolve<IPersistedDataService>().SaveAcceptedEulaVersion(App.EULA_VERSION);
            return true;
        }

        private void SetConsent(ref bool field, bool value, string imagePropertyName, [CallerMemberName] string propertyName = null)
        {
            if (SetProperty(ref field, value, propertyName))
            {
                OnPropertyChanged(imagePropertyName);
                OnPropertyChanged(nameof(IsSubmitEnabled));
            }
        }

        private static ImageSource CheckboxImage(bool isChecked)
        {
            return ImageSource.FromFile(isChecked ? CHECKED_IMAGE : UNCHECKED_IMAGE);
        }
    }
}
