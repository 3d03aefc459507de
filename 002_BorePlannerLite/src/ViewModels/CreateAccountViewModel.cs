/*
 * Validates the sign-up fields locally, then makes two service calls in order: first whether the
 * trimmed e-mail already has an account, then the account request itself. Finish is the single
 * entry point. It sets the per-field flags and MissingInformation that the form reads, and turns
 * every outcome, a thrown exception included, into one CreateAccountResult. ButtonsEnabled is
 * false only while the service calls run.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BorePlannerLite.Models;
using BorePlannerLite.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The sign-up form: first name, last name and e-mail, checked and then sent to the account
    /// service.
    /// </summary>
    public class CreateAccountViewModel : BaseViewModel
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        private readonly ICreateAccountService createAccountService;
        private string firstName;
        private string lastName;
        private string email;
        /// <summary>
        /// The three flags start true, so no field reads as invalid until Finish has checked it.
        /// </summary>
        private bool firstNameIsValid = true;
        private bool lastNameIsValid = true;
        private bool emailIsValid = true;
        private bool missingInformation;
        private bool buttonsEnabled = true;

        public CreateAccountViewModel(ICreateAccountService createAccountService)
        {
            this.createAccountService = createAccountService;
        }

        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public bool FirstNameIsValid
        {
            get => firstNameIsValid;
            set => SetProperty(ref firstNameIsValid, value);
        }

        public bool LastNameIsValid
        {
            get => lastNameIsValid;
            set => SetProperty(ref lastNameIsValid, value);
        }

        public bool EmailIsValid
        {
            get => emailIsValid;
            set => SetProperty(ref emailIsValid, value);
        }

        /// <summary>True when the last attempt found a field missing or invalid.</summary>
        public bool MissingInformation
        {
            get => missingInformation;
            set => SetProperty(ref missingInformation, value);
        }

        /// <summary>False while a request is with the service.</summary>
        public bool ButtonsEnabled
        {
            get => buttonsEnabled;
            set => SetProperty(ref buttonsEnabled, value);
        }

        /// <summary>
        /// Checks the form (INVALID_FORM, nothing sent), asks whether the e-mail is taken, then
        /// asks for the account.
        /// </summary>
        public async Task<CreateAccountResult> Finish()
        {
            FirstNameIsValid = !string.IsNullOrWhiteSpace(FirstName);
            LastNameIsValid = !string.IsNullOrWhiteSpace(LastName);
            // Null is rejected before Trim is called, and the pattern sees the trimmed text, so
            // surrounding spaces do not fail it.
            EmailIsValid = Email != null && EmailPattern.IsMatch(Email.Trim());
            MissingInformation = !(FirstNameIsValid && LastNameIsValid && EmailIsValid);
            // Returns before ButtonsEnabled is touched, so an invalid form never disables the
            // buttons.
            if (MissingInformation)
            {
                return CreateAccountResult.INVALID_FORM;
            }

            // Everything after this runs inside try/finally, so each return and any exception
            // re-enables the buttons.
            ButtonsEnabled = false;
            try
            {
                var association = await createAccountService.IsEmailAlreadyAssociated(Email.Trim());
                // A failed lookup stops here, and the account is not requested unless the lookup
                // answered.
                if (association.Failed)
                {
                    return CreateAccountResult.FAILURE;
                }
                if (association.Associated)
                {
                    return CreateAccountResult.DUPLICATE_EMAIL;
                }

                // Trim on the names cannot meet null, since both passed the whitespace check
                // above.
                var response = await createAccountService.RequestCreateAccount(FirstName.Trim(), LastName.Trim(), Email.Trim());
                if (response.Success)
                {
                    return CreateAccountResult.SUCCESS;
                }
                // The request can still report a duplicate e-mail even after the earlier check
                // found none.
                return response.DuplicateEmail ? CreateAccountResult.DUPLICATE_EMAIL : CreateAccountResult.FAILURE;
            }
            catch (Exception)
            {
                return CreateAccountResult.FAILURE;
            }
            finally
            {
                ButtonsEnabled = true;
            }
        }
    }
}
