/*
 * Makes a string usable as a single file name by replacing invalid characters with underscores.
 */
using System.IO;

namespace YouTubeSongDownloader.Model
{
    public class FileSystemHelper
    {
        public static string ReplaceInvalidPathChars(string fullPathName)
        {
            // File-name rules also forbid path separators and ':', so on Windows "C:\a/b" becomes
            // "C__a_b".
            var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            for (var i = 0; i < invalidChars.Length; i++)
            {
                var c = invalidChars[i];
                fullPathName = fullPathName.Replace(c.ToString(), "_");
            }
            return fullPathName;
        }
    }
}
