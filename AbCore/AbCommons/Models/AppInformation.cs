namespace AbCommons.Models
{
    /// <summary>
    /// Describes the running application: its name, version and the features it offers. Built from
    /// the application's settings.
    /// </summary>
    public class AppInformation
    {
        public string AppName { get; set; }

        public string Version { get; set; }

        public string Year { get; set; }

        public AppFeatures Features { get; set; } = new AppFeatures();
    }

    /// <summary>
    /// The features an application switches on or off in its settings.
    /// </summary>
    public class AppFeatures
    {
        public bool Advertisements { get; set; }

        public bool TipScreen { get; set; }
    }
}
