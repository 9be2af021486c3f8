using System.IO;
using System.Xml.Serialization;

namespace AbGui.Models
{
    /// <summary>
    /// Base of a program's settings, stored as an XML file.
    /// </summary>
    public class BaseSettings
    {
        /// <summary>
        /// Reads the settings of type <typeparamref name="T"/> from the XML file; a missing file
        /// gives new default settings.
        /// </summary>
        public static T Load<T>(string filePath) where T : BaseSettings, new()
        {
            if (!File.Exists(filePath))
            {
                return new T();
            }

            using (FileStream stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
