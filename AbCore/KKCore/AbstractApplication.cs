using AbCommons.Models;

namespace KKCore
{
    /// <summary>
    /// Process-wide description of the running application. The application sets it at start-up,
    /// before any view model or converter reads it.
    /// </summary>
    public static class AbstractApplication
    {
        /// <summary>
        /// Name, version and features of the running application.
        /// </summary>
        public static AppInformation Information { get; set; }
    }
}
