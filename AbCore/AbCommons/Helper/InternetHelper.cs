using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace AbCommons.Helper
{
    public static class InternetHelper
    {
        /// <summary>
        /// Sends an HTTP GET to the url with the parameters as its query string and returns the
        /// response body. A failure, an error status or a request longer than the timeout (in
        /// milliseconds) throws a WebException.
        /// </summary>
        public static Task<string> GetRequest(string url, Dictionary<string, string> parameters, int timeout)
        {
            var query = string.Join("&", (parameters ?? new Dictionary<string, string>())
                .Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value)));
            var uri = query.Length == 0 ? url : url + (url.Contains("?") ? "&" : "?") + query;

            return Task.Run(() =>
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "GET";
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            });
        }

        /// <summary>
        /// Opens the url in the user's default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
