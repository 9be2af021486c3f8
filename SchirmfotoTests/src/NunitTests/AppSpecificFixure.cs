/*
 * NUnit checks for the application: one asserts that the required-file check throws nothing, and
 * one is a self-contained string example.
 */
using System;
using NUnit.Framework;
using AbSettings;
using AbCommonsWPF.Helper;
using System.Windows;
using AbFlexTrans;

namespace SchirmfotoTests.NunitTests
{
    [TestFixture]
    public class AppSpecificFixure
    {
        [Test]
        public void OverviewWindowTest()
        {
            Assert.DoesNotThrow(DefaultTestFixture.CheckIfAllFilesAreThere, "Not all files are present!");
        }

        [Test]
        public void Example()
        {
            // Nine entries are joined with no separator, so the expected result is "123456789".
            string[] testsplit = "1,2,3,4,5,6,7,8,9".Split(',');

            string sum = "";
            foreach (string testdigit in testsplit)
                sum += testdigit;
            Assert.True(sum == "123456789");
        }
    }
}
