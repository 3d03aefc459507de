/*
 * The account service's answer to a new-account request. Success is false when the service refused
 * the request or could not be reached; DuplicateEmail tells a refusal because the e-mail already
 * has an account.
 */
namespace BorePlannerLite.Models
{
    public class CreateAccountWebServiceResponse
    {
        public bool Success { get; set; }
        public bool DuplicateEmail { get; set; }
        public string Message { get; set; }
    }
}
