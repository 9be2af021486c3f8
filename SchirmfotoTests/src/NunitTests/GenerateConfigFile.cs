/*
 * Builds application information from the Schirmfoto settings and exports it to the application's
 * build directory, which is derived from the test assembly's location by removing "Tests" from the
 * path.
 */
using System;
using NUnit.Framework;
using System.IO;
using AbCommonsWPF.Helper;
using Schirmfoto;
using System.Configuration;
using System.Reflection;

namespace SchirmfotoTests.NunitTests
{
    [TestFixture]
    public class GenerateConfigFile
    {
        [Test, Category("ConfigExport")]
        public void GenerateConfigFileTest()
        {
            string codebase = Assembly.GetExecutingAssembly().CodeBase;

            /* fix string of adress*/
            codebase = codebase.Substring(8);
            codebase = Path.GetDirectoryName(codebase);

            if (codebase != null)
            {
                /* fix string of adress*/
                int testsIndex = codebase.LastIndexOf("Tests", StringComparison.Ordinal);
                // Only the last "Tests" is removed, turning "C:\src\SchirmfotoTests\bin" into
                // "C:\src\Schirmfoto\bin".
                if (testsIndex >= 0)
                    codebase = codebase.Remove(testsIndex, "Tests".Length);

                SettingsPropertyCollection settingspropetycollection = Schirmfoto.Properties.Settings.Default.Properties;


                AppInformationExporter.ExportAppInformation(codebase, ApplicationHelper.CreateAppInformation(settingspropetycollection));
            }
        }

    }
}
