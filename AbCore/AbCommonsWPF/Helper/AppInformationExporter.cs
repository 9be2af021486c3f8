using System.IO;
using System.Xml.Serialization;
using AbCommons.Models;

namespace AbCommonsWPF.Helper
{
    public static class AppInformationExporter
    {
        public const string FileName = "AppInformation.xml";

        /// <summary>
        /// Writes the information as the application's config file AppInformation.xml into the
        /// directory, which is created when missing. Returns the file's path.
        /// </summary>
        public static string ExportAppInformation(string directory, AppInformation information)
        {
            Directory.CreateDirectory(directory);
            string file = Path.Combine(directory, FileName);
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(AppInformation)).Serialize(stream, information);
            }

            return file;
        }
    }
}
