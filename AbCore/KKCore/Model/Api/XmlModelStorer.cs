using System;
using System.IO;
using System.Xml.Serialization;
using AbCommons.Models;
using AbLog;

namespace KKCore.Model.Api
{
    /// <summary>
    /// Stores models as XML files in the application's data folder, one file per model type.
    /// </summary>
    public static class XmlModelStorer
    {
        /// <summary>
        /// The application's data folder: its name below the user's application data folder.
        /// </summary>
        public static string GetStoragePath(AppInformation information)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), information.AppName);
        }

        /// <summary>
        /// Replaces the model by the stored one of its type, if there is one. A file that cannot be
        /// read is logged and leaves the model as it is.
        /// </summary>
        public static void FetchModel(ref object model, AppInformation information)
        {
            var path = GetModelPath(model, information);
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    model = new XmlSerializer(model.GetType()).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Log.Error("Could not read " + path, e);
            }
        }

        /// <summary>
        /// Writes the model to the file of its type, creating the data folder if needed.
        /// </summary>
        public static void StoreModel(ref object model, AppInformation information)
        {
            var path = GetModelPath(model, information);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new XmlSerializer(model.GetType()).Serialize(stream, model);
            }
        }

        private static string GetModelPath(object model, AppInformation information)
        {
            return Path.Combine(GetStoragePath(information), model.GetType().Name + ".xml");
        }
    }
}
