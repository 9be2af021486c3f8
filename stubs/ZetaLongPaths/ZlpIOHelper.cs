// Stand-in for the ZetaLongPaths package (long-path file access through Win32 calls), which NuGet
// does not serve for this use: the members the program calls, written on System.IO.
using System.IO;
using System.Linq;
using Microsoft.Win32.SafeHandles;

namespace ZetaLongPaths
{
    /// <summary>
    /// File and directory operations.
    /// </summary>
    public static class ZlpIOHelper
    {
        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// The files directly in the folder that match the pattern.
        /// </summary>
        public static ZlpFileInfo[] GetFiles(string directoryPath, string pattern)
        {
            return Directory.GetFiles(directoryPath, pattern).Select(p => new ZlpFileInfo(p)).ToArray();
        }

        /// <summary>
        /// Opens the file and hands over its handle; the caller owns and closes it.
        /// </summary>
        public static SafeFileHandle CreateFileHandle(string path, Native.CreationDisposition creationDisposition,
            Native.FileAccess fileAccess, Native.FileShare fileShare)
        {
            var mode = creationDisposition == Native.CreationDisposition.OpenExisting ? FileMode.Open : FileMode.OpenOrCreate;
            var access = fileAccess == Native.FileAccess.GenericRead ? FileAccess.Read : FileAccess.ReadWrite;
            var stream = new FileStream(path, mode, access, (FileShare) fileShare);
            var handle = stream.SafeFileHandle;
            // The handle outlives this stream, so the stream must not close it when collected.
            System.GC.SuppressFinalize(stream);
            return handle;
        }
    }
}
