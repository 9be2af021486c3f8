/*
 * Checks that the global settings are loaded, that the application directory and its lang
 * subfolder hold the expected files and not forbidden ones, and that a password-protected zip
 * round trip returns the original text. The fields read the global settings once, when NUnit
 * creates the fixture instance. The static Problems dictionary is not filled by these tests but is
 * shared by all of them, and the teardown passes it to the PAD problem report together with the
 * version and year read at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using System.IO;
using System.Security.Cryptography;
using AbSettings;
using AbFlexTrans;
using AbCommons.Collections;


namespace SchirmfotoTests.NunitTests
{
    [TestFixture]
    class DefaultTestFixture : AbAppInitializationBaseTest
    {

        /// <summary>
        /// Static and shared by all tests of the fixture; it is reported once at teardown.
        /// </summary>
        public static Dictionary<string, string> Problems = new Dictionary<string, string>();
        /// <summary>
        /// myAppName and appName both read the same setting, so they always hold the same value.
        /// </summary>
        string myAppName = AbSettings.G.S.AppName;
        string year = AbSettings.G.S.Year;
        string appName = AbSettings.G.S.AppName;
        AbFlexTrans.AbFlexTrans abflextrans = AbSettings.G.AbFlexTrans;
        string version = AbSettings.G.S.AppVersion;
        float versionFloat = AbSettings.G.VersionFloat;


        [TestFixtureSetUp]
        public void TestFixureSetup()
        {
        }
        [SetUp]
        public void Setup()
        {
        }

        [Test]
        public void AppInitializedTest()
        {
            Assert.NotNull(G.Language);
            // Compares exactly against the product name, so it passes only when this application's
            // settings were loaded and not those of another app.
            Assert.True("Schirmfoto" == G.S.AppName, "Settings don't seem to be initialized!");
        }

        [Test]
        public void SettingsCompleteTest()
        {

            Assert.IsNotEmpty(G.S.AppName, "AppName should not be empty");
            Assert.IsNotEmpty(G.S.AppVersion, "AppVersion should not be empty");



        }

        [Test]
        public static void CheckIfAllFilesAreThere()
        {
            // Only the top level of the base directory is listed; the lang folder is read
            // separately below.
            string[] filePaths = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine("Checking if files are (not) present in directory: " + AppDomain.CurrentDomain.BaseDirectory);
            // Reduced to bare file names, so the List.Contains checks below are exact,
            // case-sensitive name comparisons.
            List<string> files = new List<string>(filePaths.Select(file => new FileInfo(file)).Select(fi => fi.Name));

            List<string> filesToNotBePresent = new List<string>
            {
                "README.txt"
            };

            // These names are checked only against the lang folder, where finding any of them is
            // an error.
            List<string> filesThatShouldBeInAppDir = new List<string>
            {
                "AbFlexTrans.dll",
                "README.txt",
                "log4net.dll"
            };


            // Throws at the first missing file, so only one missing name is reported per run.
            foreach (string filename in    
                new List<string>
	            { "AbFlexTransEditor.exe","AbBugReporter.dll", "AbCommons.dll", "AbFlexTrans.dll", "AbLiteRegistration.dll","AbSettingsKeeper.dll","AbUpdater.dll","AbWpfRegistration.dll","ICSharpCode.SharpZipLib.dll","AbGui.dll","log4net.dll"
	}

            )
            {
                if (!files.Contains(filename))
                {
                    Console.WriteLine("File {0} missing in Application Directory!!!", filename);
                    throw new Exception("File " + filename + " is missing in the applications directory!");
                }
            }

            // Runs only after every required file was found, since a missing file has already
            // thrown.
            foreach (string filename in filesToNotBePresent)
            {
                if (files.Contains(filename))
                {
                    Console.WriteLine("File {0} should not be in Application Directory!!!", filename);
                    throw new Exception("File " + filename + " should not be in the applications directory!");
                }
            }

            // check lang files
            string[] languageFilesPaths = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "\\lang");
            Console.WriteLine("Checking if files are (not) present in lang-directory: " + AppDomain.CurrentDomain.BaseDirectory + "\\lang");
            // Directory.GetFiles above throws when the lang folder does not exist, so a missing
            // folder also fails the check.
            List<string> languageFiles = new List<string>(languageFilesPaths.Select(file => new FileInfo(file)).Select(fi => fi.Name));
            // These files must not be in the lang folder; finding one there is an error.
            foreach (string filename in filesThatShouldBeInAppDir)
            {
                if (languageFiles.Contains(filename))
                {
                    Console.WriteLine("File {0} should not be in Application Directory!!!", filename);
                    throw new Exception("File " + filename + " should not be in the applications directory!");
                }
            }

        }

        [Test]
        public void SharpZipLibHelper()
        {
            // Umlauts and symbols test that non-ASCII text and the password survive the write and
            // read unchanged.
            string content = "TESTSTRING2 cwacascascknsalkcnaslkcnaslkcnaith üöä and diverse signs as @ and ?$/§&$%";
            string filenameInZipFile = "teststring2.txt";
            string passwordstring = "mypasswordphrasethatilikealot";
            // Written to the working directory and deleted whether or not the assert passes.
            string createdfilepath = Directory.GetCurrentDirectory() + "\\test.data";

            try
            {
                AbLiteRegistration.SharpZipLibHelper.WriteTextToZipFile(content, filenameInZipFile, passwordstring, createdfilepath);

                // An exact string comparison, so any change in encoding or trailing characters
                // fails the test.
                Assert.True(AbLiteRegistration.SharpZipLibHelper.GetZippedTextFileAsString(filenameInZipFile, passwordstring, createdfilepath) == content);
            }
            finally
            {
                // File.Delete does not throw when the file was never created, so a write that
                // fails leaves only its own exception.
                File.Delete(createdfilepath);
            }

        }


        /// <summary>
        /// Runs once, after all tests of the fixture.
        /// </summary>
        [TestFixtureTearDown]
        public void TearDown()
        {
            // Reports whatever PAD problems were collected, using the version and year of the
            // settings.
            AbCommons.Tests.UnitTestHelperBase.ReportPadProblems(version, year, Problems);
        }
    }
}
