/*
 * Extension that tests one value against several candidates, recursing through the list until one
 * matches.
 */
using System.Linq;

namespace YouTubeSongDownloader.Model
{
    public static class NmExtensions
    {
        /// <summary>
        /// Returns true when obj equals p1 or any value in par, checked in order, and two nulls
        /// count as equal. For example, 3.Equals(1, 2, 3) fails on 1, recurses with 2 and [3],
        /// fails on 2, recurses with 3 and [], then matches 3. A call with a single argument binds
        /// to object.Equals instead, because instance methods win over extensions.
        /// </summary>
        public static bool Equals<T>(this T obj, T p1, params T[] par)
        {
            if (obj == null && p1 == null)
            {
                return true;
            }

            if (obj != null && obj.Equals(p1))
            {
                return true;
            }

            if (par.Count() == 0)
            {
                return false;
            }

            // obj may be null here when p1 was not; the call still works because an extension call
            // is static.
            return obj.Equals(par[0], par.Skip(1).ToArray());
        }
    }
}
