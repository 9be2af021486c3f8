/*
 * Writes the application's language files through Language and treats any exception as a failure,
 * after logging it.
 */
using System;
using NUnit.Framework;
using AbFlexTrans;
using AbCommons.Collections;
using Schirmfoto.Utils;
using AbSettings;

namespace SchirmfotoTests.NunitTests
{
    [TestFixture]
    public class GenerateLanguageFiles : AbApiTests
    {
        [Test]
        public void GenerateAppLanguageFiles()
        {
            bool raiseException = true;
            try
            {
                Language lang = new Language();
                lang.WriteLanguageFiles(false);
                // Reached only when WriteLanguageFiles returns normally. An exception is logged
                // and rethrown, so the Assert below passes whenever it runs.
                raiseException = false;
            }
            catch (Exception ex)
            {
                G.log(ex);
                throw;
            }
            Assert.False(raiseException);
        }
    }
}
