namespace AbApi.Model.DataTransferObjects.Responses.Advertisements
{
    /// <summary>
    /// One item of a banner.
    /// </summary>
    public interface IAdvertisment
    {
        /// <summary>
        /// Milliseconds the item is shown; 0 means the banner's default.
        /// </summary>
        int Showtime { get; }
    }

    public class HtmlAdvertisment : IAdvertisment
    {
        public int Showtime { get; set; }

        public string Html { get; set; }
    }

    public class ImageAdvertisment : IAdvertisment
    {
        public int Showtime { get; set; }
    }
}
