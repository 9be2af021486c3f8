namespace AbDownloader.ProtocolHandler
{
    /// <summary>
    /// Settings of the HTTP transfers, shared by every download.
    /// </summary>
    public class HttpHandlerSettings
    {
        private HttpHandlerSettings()
        {
            MaxErrors = 3;
        }

        public static HttpHandlerSettings Instance { get; } = new HttpHandlerSettings();

        /// <summary>
        /// How many failed attempts of one transfer (network errors, server errors) are retried
        /// before it fails; -1 retries without limit. A 4xx answer fails at once.
        /// </summary>
        public int MaxErrors { get; set; }
    }
}
