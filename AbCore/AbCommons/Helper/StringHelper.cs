using System;
using System.Globalization;

namespace AbCommons.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// The number of single-character insertions, deletions and substitutions that turn one
        /// string into the other (case-sensitive).
        /// </summary>
        public static int ComputeLevenshteinDistance(string source, string target)
        {
            source = source ?? string.Empty;
            target = target ?? string.Empty;
            var previous = new int[target.Length + 1];
            var current = new int[target.Length + 1];
            for (var j = 0; j <= target.Length; j++)
            {
                previous[j] = j;
            }
            for (var i = 1; i <= source.Length; i++)
            {
                current[0] = i;
                for (var j = 1; j <= target.Length; j++)
                {
                    var cost = source[i - 1] == target[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }
                var swap = previous;
                previous = current;
                current = swap;
            }
            return previous[target.Length];
        }

        /// <summary>
        /// The seconds of a time written as "ss", "mm:ss" or "hh:mm:ss" (fractions of a second are
        /// dropped); 0 for a text that is no such time.
        /// </summary>
        public static int ParseTime(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                return 0;
            }
            double seconds = 0;
            foreach (var part in time.Trim().Split(':'))
            {
                double value;
                if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return 0;
                }
                seconds = seconds * 60 + value;
            }
            return (int)seconds;
        }
    }
}
