// Stand-in for the ZetaLongPaths package (not served by NuGet): the members the program calls, on System.IO.
using System.IO;

namespace ZetaLongPaths
{
    /// <summary>
    /// Path string operations.
    /// </summary>
    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string Combine(string path1, string path2, string path3)
        {
            return Path.Combine(path1, path2, path3);
        }

        public static string GetDirectoryPathNameFromFilePath(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }

        public static string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// The extension with its dot, e.g. ".mp4".
        /// </summary>
        public static string GetExtension(string filePath)
        {
            return Path.GetExtension(filePath);
        }

        public static string GetFileNameFromFilePath(string filePath)
        {
            return Path.GetFileName(filePath);
        }
    }
}
