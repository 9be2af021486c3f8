using System.Collections.Generic;
using AbApi.Model.DataTransferObjects.Responses.Advertisements;

namespace AbApi.Model.DataTransferObjects.Responses
{
    /// <summary>
    /// One banner: the items it shows in turn.
    /// </summary>
    public class Advertisement
    {
        public List<IAdvertisment> Content { get; set; } = new List<IAdvertisment>();
    }
}
