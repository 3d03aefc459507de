/*
 * The account service's answer to whether an e-mail already has an account. Failed is set when no
 * answer could be had, in which case Associated means nothing.
 */
namespace BorePlannerLite.Models
{
    public class EmailAccountAssociatedWebServiceResult
    {
        public bool Associated { get; set; }
        public bool Failed { get; set; }
    }
}
