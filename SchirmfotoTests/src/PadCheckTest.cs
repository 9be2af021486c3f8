/*
 * Checks the PAD file check: an empty version is refused with an exception, while failures to
 * fetch a PAD are collected in the problems dictionary instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using AbSettings;
using NUnit.Framework;
using SchirmfotoTests.NunitTests;

namespace SchirmfotoTests
{
    [TestFixture]
    public class PadCheckTest : AbAppInitializationBaseTest
    {
        [Test]
        public void EmptyVersionIsRefused()
        {
            Dictionary<string, string> problems = new Dictionary<string, string>();
            Assert.Throws<ApplicationException>(() => UnitTestHelper.CheckValidityOfPadFiles(ref problems, "", G.S.Year, G.S.AppName, null));
        }

        [Test]
        public void UnreadablePadIsReportedForBothHosts()
        {
            Dictionary<string, string> problems = new Dictionary<string, string>();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // The refusing proxy makes every non-local request fail; the old proxy is put back in
            // finally so later tests are unaffected.
            WebRequest.DefaultWebProxy = TestRunSetup.CreateRefusingProxy();
            try
            {
                UnitTestHelper.CheckValidityOfPadFiles(ref problems, G.S.AppVersion, G.S.Year, G.S.AppName, G.AbFlexTrans);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }

            // Exactly two failures are expected, each keyed by a message starting "No PAD at ".
            Assert.AreEqual(2, problems.Count);
            Assert.That(problems.Keys, Is.All.StartsWith("No PAD at "));
        }
    }
}
