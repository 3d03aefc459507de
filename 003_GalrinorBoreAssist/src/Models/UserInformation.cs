/*
 * Holds a user's tier, name, email and phone number. All setters are private, so the constructor
 * fixes every value, copying its five arguments without checks.
 */
namespace Galrinor.BoreAssist.Models
{
    // Maps to result of server side UserController
    public class UserInformation
    {
        public Enums.UserTier UserTier { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string Email { get; private set; }

        public string PhoneNumber { get; private set; }

        public UserInformation(Enums.UserTier userTier, string firstName, string lastName, string email, string phoneNumber)
        {
            this.UserTier = userTier;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.Email = email;
            this.PhoneNumber = phoneNumber;
        }
    }
}
