/*
 * Asynchronously submits a user's EULA acceptance details and returns a boolean result.
 */
using System.Threading.Tasks;
using BorePlannerLite.Models;

namespace BorePlannerLite.Services
{
    public interface IEulaService
    {
        Task<bool> AcceptEula(EulaInformation userInformation);
    }
}
