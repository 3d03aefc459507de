/*
 * Asynchronously requests a new account from a name and email, and checks whether an email is
 * already associated.
 */
using System.Threading.Tasks;
using BorePlannerLite.Models;

namespace BorePlannerLite.Services
{
    public interface ICreateAccountService
    {
        Task<CreateAccountWebServiceResponse> RequestCreateAccount(string firstName, string lastName, string email);
        Task<EmailAccountAssociatedWebServiceResult> IsEmailAlreadyAssociated(string email);
    }
}
