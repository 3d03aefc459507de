/*
 * Supplies country and state names as string collections for display.
 */
using System.Collections.Generic;

namespace BorePlannerLite.Services
{
    public interface ILocationDisplayService
    {
        ICollection<string> GetCountryNames();
        ICollection<string> GetStateNames();
    }
}
