using System.Collections.Generic;
using System.Linq;
using AbMediaPlayer2.Helper;
using NUnit.Framework;

namespace AbMediaPlayer2Tests
{
    /// <summary>
    /// The command-line parsing of the start (App.OnStartup): the keys are the paths
    /// MediaViewModel scans, the first one also names the language.
    /// </summary>
    [TestFixture]
    public class CommandLineTests
    {
        [Test]
        public void PathsBecomeKeysInTheirOrder()
        {
            string[] args = { "/music/My Album", "/music/My Album/01 song.mp3" };

            Dictionary<string, string> parameters = DictionaryHelper.CommandLineArgsToDictionary(args, new List<string>());

            CollectionAssert.AreEqual(args, parameters.Keys);
            Assert.IsTrue(parameters.Values.All(v => v == null));
        }

        [Test]
        public void AQuotedValueSplitAtItsSpacesIsJoinedAgain()
        {
            string[] args = { "name=\"My", "Big", "File\"" };

            Dictionary<string, string> parameters = DictionaryHelper.CommandLineArgsToDictionary(args, new List<string>());

            CollectionAssert.AreEqual(new Dictionary<string, string> { { "name", "My Big File" } }, parameters);
        }
    }
}
