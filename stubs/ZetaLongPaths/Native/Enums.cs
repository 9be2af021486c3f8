// Stand-in for the ZetaLongPaths package (not served by NuGet): the members the program calls, on System.IO.
namespace ZetaLongPaths.Native
{
    /// <summary>
    /// How CreateFileHandle opens a file.
    /// </summary>
    public enum CreationDisposition : uint
    {
        OpenExisting = 3
    }

    /// <summary>
    /// The access CreateFileHandle asks for.
    /// </summary>
    public enum FileAccess : uint
    {
        GenericRead = 0x80000000
    }

    /// <summary>
    /// The sharing CreateFileHandle allows (same values as System.IO.FileShare).
    /// </summary>
    public enum FileShare : uint
    {
        Read = 1
    }
}
