/*
 * Covers account creation, the licence agreement and disclaimer, and the support page through
 * Session commands. Account and acceptance outcomes are checked against the Accounts and
 * Acceptances recorded by Host.Services.WebServices. The last test drives the view models directly
 * against an endpoint configuration it expects to be unreachable, with no session.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BorePlannerLite.Host;
using BorePlannerLite.Models;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using BorePlannerLite.Views;
using Xamarin.Essentials;
using Xunit;

namespace BorePlannerLite.Tests
{
    public class LegalTests
    {
        [Fact]
        public void CreateAccountSendsNothingWhenInvalidThenCreatesAndAnswersADuplicate()
        {
            var session = AppSession.Start();
            // A unique address, so this test's account cannot match one recorded earlier.
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            session.Do("tap CREATE ACCOUNT");
            session.Do("type FirstName Ann");
            session.Do("type Email not-an-email");
            // An invalid form keeps the page and sends no account to the service.
            Assert.Contains("Information is either missing or invalid", session.Do("tap FinishCreateAccount"));
            Assert.IsType<CreateAccount>(Screen.CurrentPage());
            Assert.DoesNotContain(Host.Services.WebServices.Accounts, a => a.FirstName == "Ann");

            session.Do("type LastName Lee");
            session.Do("type Email " + email);
            session.Do("tap FinishCreateAccount");
            // The service answers asynchronously, so the test waits for the alert.
            Assert.Contains("[alert] Success", AppSession.Until<LogInPage>(session, "[alert]"));
            session.Do("answer OK");
            Assert.IsType<LogInPage>(Screen.CurrentPage());
            Assert.Single(Host.Services.WebServices.Accounts, a => a.Email == email);

            session.Do("tap CREATE ACCOUNT");
            // The address in upper case is still reported as in use, so the duplicate check
            // ignores case.
            foreach (var field in new[] { "FirstName Bo", "LastName Lee", "Email " + email.ToUpperInvariant() }) session.Do("type " + field);
            session.Do("tap FinishCreateAccount");
            Assert.Contains("Email address is already in use", AppSession.Until<LogInPage>(session, "[alert]"));
            session.Do("answer OK");
            Assert.IsType<LogInPage>(Screen.CurrentPage());
        }

        [Fact]
        public void LicenceAgreementNeedsEveryConsentThenIsPostedAndPersisted()
        {
            var session = AppSession.Start();
            session.Do("tap LOG IN");
            session.Do("tap PersonalInformationConfirm");
            session.Do("tap AgeConfirmation");
            // Accept stays disabled until all three consents are given; tapping it leaves the page
            // unchanged.
            Assert.Contains("(disabled)", session.Do("tap AcceptEula"));
            Assert.IsType<EulaPage>(Screen.CurrentPage());
            session.Do("tap PrivacyPolicy");
            session.Do("tap AcceptEula");
            AppSession.Until<DisclaimerPage>(session);
            Assert.IsType<DisclaimerPage>(Screen.CurrentPage());
            // The accepted version is kept locally and also posted with the signed-in email.
            Assert.Equal(App.EULA_VERSION, new PersistedDataService().CurrentEulaVersion());
            Assert.Contains(Host.Services.WebServices.Acceptances, a => a.Email == AuthenticationState.UserInformation.Email && a.EulaVersion == App.EULA_VERSION);
        }

        [Fact]
        public void RejectingTheLicenceAgreementOpensTheRejectionAndItsOkReturns()
        {
            var session = AppSession.Start();
            session.Do("tap LOG IN");
            session.Do("tap RejectEula");
            Assert.IsType<EulaRejectionModal>(Screen.CurrentPage());
            session.Do("tap OK");
            Assert.IsType<EulaPage>(Screen.CurrentPage());
        }

        [Fact]
        public void SupportPageShowsVersionAndTierAndOpensItsLinks()
        {
            var session = AppSession.Home();
            var output = new StringWriter();
            var console = Console.Out;
            // Browser and e-mail launches show up as lines on standard output here. The captured
            // output is checked below, and the original writer is restored in finally so later
            // tests print normally.
            Console.SetOut(output);
            try
            {
                // The label holds the current year, so it is built from DateTime.Now.
                Assert.Contains("Version 1.0.0.0 B", session.Do("tap © " + DateTime.Now.Year + " Calrivio Manufacturing Company"));
                session.Do("tap Online Manual");
                session.Do("tap Privacy Policy");
                session.Do("tap for support or email appsupport@support.example.");
                session.Do("tap End-User License Agreement");
                Assert.IsType<EulaReadonlyPage>(Screen.CurrentPage());
            }
            finally { Console.SetOut(console); }
            var opened = output.ToString();
            Assert.Contains("[browser] https://www.company.example/manuals/bore-planner-lite.pdf", opened);
            Assert.Contains("[browser] https://www.company.example/privacy", opened);
            Assert.Contains("[e-mail] to appsupport@support.example", opened);
        }

        [Fact]
        public async Task ServiceAnswersAreMappedToTheAccountResultAndAFailedPostIsNotPersisted()
        {
            var down = new Configuration { OAUTH_CREATE_ACCOUNT = "http://127.0.0.1:9/account", EULA_URL = "http://127.0.0.1:9/eula", APP_KEY = "k" };
            var unreachable = new CreateAccountViewModel(new CreateAccountService(new Client(), down)) { FirstName = "A", LastName = "B", Email = "a@b.example" };
            // A failed post gives FAILURE and enables the buttons again for a retry.
            Assert.Same(CreateAccountResult.FAILURE, await unreachable.Finish());
            Assert.True(unreachable.ButtonsEnabled);

            var blank = new CreateAccountViewModel(new CreateAccountService(new Client(), down)) { FirstName = " ", LastName = "B", Email = "a@b" };
            // The form is checked before any post: a whitespace first name and an address without
            // a domain dot give INVALID_FORM.
            Assert.Same(CreateAccountResult.INVALID_FORM, await blank.Finish());
            Assert.False(blank.FirstNameIsValid);
            Assert.True(blank.LastNameIsValid);
            Assert.False(blank.EmailIsValid);

            // A fresh data folder set directly, since no session is started here to do it.
            Environment.SetEnvironmentVariable(StandInSettings.DataFolderVariable, Path.Combine(Path.GetTempPath(), "bp-tests-" + Guid.NewGuid().ToString("N")));
            var eula = new EulaPageViewModel(new EulaService(new Client(), down)) { PersonalInformationConfirm = true, AgeConfirmationChecked = true, PrivacyPolicyChecked = true };
            Assert.False(await eula.IsPostSuccessful());
            // A failed post leaves no licence version persisted.
            Assert.Null(new PersistedDataService().CurrentEulaVersion());
        }
    }
}
