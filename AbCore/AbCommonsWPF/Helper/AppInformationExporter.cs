using System.IO;
using System.Xml.Serialization;
using AbCommons.Models;

namespace AbCommonsWPF.Helper
{
    public static class AppInformationExporter
    {
        /// <summary>
        /// Writes the information as the application's config file AppInformation.xml into the
        /// directory, which is created when missing.
        /// </summary>
        public static void ExportAppInformation(string directory, AppInformation information)
        {
            Directory.CreateDirectory(directory);
            using (FileStream stream = File.Create(Path.Combine(directory, "AppInformation.xml")))
            {
                new XmlSerializer(typeof(AppInformation)).Serialize(stream, information);
            }
        }
    }
}
