using System.Collections.Generic;
using System.Globalization;
using AbCommons.Models;

namespace AbApi.Model.Api
{
    /// <summary>
    /// Requests to the maker's API.
    /// </summary>
    public static class AbApi
    {
        /// <summary>
        /// Adds the parameters every request carries: the application's name, version and the
        /// user's language.
        /// </summary>
        public static void AddStandartParamter(ref Dictionary<string, string> parameter, AppInformation information)
        {
            parameter["appname"] = information.AppName;
            parameter["version"] = information.Version;
            parameter["language"] = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
