/*
 * Represents the outcome of account creation as four shared instances, each built once from a
 * private numeric code; with no equality override, results compare by reference.
 */
namespace BorePlannerLite.Models
{
    public class CreateAccountResult
    {
        private CreateAccountResult(int code)
        {
            this.code = code;
        }


        private int code;



        private static int successCode = 0;
        /// <summary>
        /// Static initializers run in text order, so these codes must stay above the result fields;
        /// if they were moved below, every result would be built with code 0.
        /// </summary>
        private static int invalidFormCode = 1;
        private static int duplicateEmailCode = 2;
        private static int failureCode = 3;

        // Only creation points for results
        public static CreateAccountResult SUCCESS = new CreateAccountResult(successCode);
        public static CreateAccountResult INVALID_FORM = new CreateAccountResult(invalidFormCode);
        public static CreateAccountResult DUPLICATE_EMAIL = new CreateAccountResult(duplicateEmailCode);
        public static CreateAccountResult FAILURE = new CreateAccountResult(failureCode);
    }
}
