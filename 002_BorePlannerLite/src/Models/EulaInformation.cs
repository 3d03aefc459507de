/*
 * What the licence-agreement service is sent when the user accepts: who accepted, which version of
 * the agreement, and the three consents the page asks for.
 */
namespace BorePlannerLite.Models
{
    public class EulaInformation
    {
        public string Email { get; set; }
        public string EulaVersion { get; set; }
        public bool PersonalInformationConfirmed { get; set; }
        public bool AgeConfirmed { get; set; }
        public bool PrivacyPolicyAccepted { get; set; }
    }
}
