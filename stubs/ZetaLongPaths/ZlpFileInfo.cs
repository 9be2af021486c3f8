// Stand-in for the ZetaLongPaths package (not served by NuGet): the members the program calls, on System.IO.
using System.IO;

namespace ZetaLongPaths
{
    /// <summary>
    /// A file given by its full path.
    /// </summary>
    public class ZlpFileInfo
    {
        private readonly string _fullName;

        public ZlpFileInfo(string path)
        {
            _fullName = path;
        }

        /// <summary>
        /// Size in bytes; throws FileNotFoundException when the file is missing.
        /// </summary>
        public long Length
        {
            get { return new FileInfo(_fullName).Length; }
        }

        public void Delete()
        {
            File.Delete(_fullName);
        }
    }
}
