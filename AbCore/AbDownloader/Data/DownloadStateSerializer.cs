using System.Xml.Linq;
using AbDownloader.Core;

namespace AbDownloader.Data
{
    /// <summary>
    /// Writes the items of a download manager with their state as XML.
    /// </summary>
    public static class DownloadStateSerializer
    {
        /// <summary>
        /// One element per item, named by its type, groups holding their items.
        /// </summary>
        public static void Serialize(DownloadManager manager, string path)
        {
            new XDocument(ToElement(manager)).Save(path);
        }

        private static XElement ToElement(IDownloadItem item)
        {
            var data = item.DownloadData;
            var element = new XElement(item.GetType().Name,
                new XAttribute("ID", data?.ID ?? string.Empty),
                new XAttribute("Url", data?.Url?.AbsoluteUri ?? string.Empty),
                new XAttribute("FileDestination", data?.FileDestination ?? string.Empty),
                new XAttribute("State", item.State.State));
            var manager = item as DownloadManager;
            if (manager != null)
            {
                foreach (var child in manager.DownloadItems)
                {
                    element.Add(ToElement(child));
                }
            }
            return element;
        }
    }
}
