/*
 * Builds an AppInformation from a settings collection by reading the default values of the named
 * settings as text, not their current values. Missing settings leave the text fields null, and
 * each feature switch is on only when its default parses as a boolean true.
 */
using System;
using System.Configuration;
using AbCommons.Models;

namespace AbCommonsWPF.Helper
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// Builds the application's information from the default values of its settings AppName,
        /// AppVersion, Year and, where present, the feature switches Advertisements and TipScreen.
        /// </summary>
        public static AppInformation CreateAppInformation(SettingsPropertyCollection settings)
        {
            AppInformation information = new AppInformation
            {
                AppName = GetValue(settings, "AppName"),
                Version = GetValue(settings, "AppVersion"),
                Year = GetValue(settings, "Year")
            };
            information.Features.Advertisements = IsOn(settings, "Advertisements");
            information.Features.TipScreen = IsOn(settings, "TipScreen");
            return information;
        }

        private static string GetValue(SettingsPropertyCollection settings, string name)
        {
            SettingsProperty property = settings[name];
            // A name the collection does not hold gives null here, so a missing setting yields
            // null instead of throwing.
            return property == null ? null : Convert.ToString(property.DefaultValue);
        }

        private static bool IsOn(SettingsPropertyCollection settings, string name)
        {
            bool value;
            // "True" or "true" switches the feature on; "yes", "1" or a missing setting fail the
            // parse and give false.
            return bool.TryParse(GetValue(settings, name), out value) && value;
        }
    }
}
