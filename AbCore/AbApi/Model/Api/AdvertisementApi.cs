// Plain stand-in for the maker's advertisement service, which cannot be reached: it answers every
// request with no advertisements.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using AbApi.Model.DataTransferObjects.Responses;
using AbCommons.Models;

namespace AbApi.Model.Api
{
    public static class AdvertisementApi
    {
        /// <summary>
        /// The advertisements for the application, culture, size and search; always none.
        /// </summary>
        public static Task<List<Advertisement>> GetAdvertisements(AppInformation information, CultureInfo culture, int width, int height, string query)
        {
            return Task.FromResult(new List<Advertisement>());
        }
    }
}
