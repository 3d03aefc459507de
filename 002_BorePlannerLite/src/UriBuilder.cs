/*
 * Appends a query string of unescaped key=value pairs to a path; a null or empty dictionary
 * returns the path unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace BorePlannerLite
{
    public class UriBuilder
    {
        public static string BuildUri(
            string path,
            Dictionary<string, string> requestParameters)
        {
            string queryString = "";
            if (requestParameters != null && requestParameters.Any())
            {
                List<string> requestItems =
                    requestParameters.Select(entry => entry.Key + "=" + entry.Value).ToList();
                // Sorting the joined pairs keeps the output independent of dictionary order, e.g.
                // {b=2, a=1} gives ?a=1&b=2.
                requestItems.Sort();
                queryString = "?" + string.Join("&", requestItems);
            }

            return path + queryString;
        }
    }
}
