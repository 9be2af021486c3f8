using System;
using System.Net;
using System.Text;

namespace AbCommons.Internet
{
    public static class InternetTools
    {
        /// <summary>
        /// Returns the text at the address, read as UTF-8, or null when it cannot be read.
        /// </summary>
        public static string DownloadURL(string url)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Encoding = Encoding.UTF8;
                    return webClient.DownloadString(url);
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// True for an absolute http or https address.
        /// </summary>
        public static bool IsValidUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
