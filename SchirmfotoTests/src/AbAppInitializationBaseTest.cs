/*
 * Before test classes derived from this base run, settings are copied once from the application's
 * settings. String-typed defaults go into same-named properties of the shared settings object by
 * reflection, or into G.S_OtherSettings when no such property exists.
 */
using System;
using System.Configuration;
using AbSettings;

namespace SchirmfotoTests
{
    public class AbAppInitializationBaseTest
    {
        /// <summary>
        /// Runs once per app domain, before the first use of this class or any subclass.
        /// </summary>
        static AbAppInitializationBaseTest()
        {
            try
            {
                foreach (SettingsProperty settingsProperty in Schirmfoto.Properties.Settings.Default.Properties)
                {
                    if(settingsProperty.PropertyType!=typeof(string))                                           // we only use string values in Settings
                        continue;

                    if (typeof(AbSettings.Properties.Settings).GetProperty(settingsProperty.Name) != null)      // check if the config file value already exist as an abcore setting
                    {
                        // Copies the setting's DefaultValue, not a saved user value, into the
                        // Default instance.
                        typeof(AbSettings.Properties.Settings).GetProperty(settingsProperty.Name).SetValue(AbSettings.Properties.Settings.Default, settingsProperty.DefaultValue, null);
                    }
                    else
                    {
                        G.S_OtherSettings.Add(settingsProperty.Name, settingsProperty.DefaultValue as string);
                    }
                }               
                
            }
            catch (NullReferenceException ex)
            {
                // Only a NullReferenceException is logged here. Any other exception escapes the
                // static constructor and surfaces as a TypeInitializationException.
                G.log("Something is WRONG. Do you have the project AbCore.AbSettings referenced in your project?");
                G.log(ex.Message);
                G.log(ex.StackTrace);
            }
        }
    }
}
