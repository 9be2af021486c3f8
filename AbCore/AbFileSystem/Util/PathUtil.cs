using System.IO;

namespace AbFileSystem.Util
{
    /// <summary>
    /// File operations on paths.
    /// </summary>
    public static class PathUtil
    {
        /// <summary>
        /// Copies the file, creating the target folder if needed. Throws when the source is missing,
        /// when the target exists and overwrite is false, or when the copy fails.
        /// </summary>
        public static void CopyFileTo(string sourcePath, string destinationPath, bool overwrite)
        {
            var directory = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.Copy(sourcePath, destinationPath, overwrite);
        }
    }
}
