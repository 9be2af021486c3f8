using System;
using System.Collections.Generic;

namespace AbCommons.Tests
{
    /// <summary>
    /// Base of the applications' unit test helpers: reports what their checks found.
    /// </summary>
    public class UnitTestHelperBase
    {
        /// <summary>
        /// Writes the problems found in the PAD files, each with its hint, under a line naming the
        /// version and year they were checked against.
        /// </summary>
        public static void ReportPadProblems(string version, string year, Dictionary<string, string> problems)
        {
            Console.WriteLine("PAD check for version '{0}', year '{1}': {2} problem(s)", version, year, problems.Count);
            foreach (KeyValuePair<string, string> problem in problems)
            {
                Console.WriteLine("{0}: {1}", problem.Key, problem.Value);
            }
        }
    }
}
