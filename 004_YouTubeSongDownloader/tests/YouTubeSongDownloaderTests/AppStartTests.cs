using KKCore;
using NUnit.Framework;
using YouTubeSongDownloader;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The start's first step: the application information comes from the app's settings.
    /// </summary>
    [TestFixture]
    public class AppStartTests
    {
        [Test]
        public void ApplicationInformationComesFromTheSettings()
        {
            var before = AbstractApplication.Information;
            try
            {
                var information = AppStart.SetApplicationInformation();
                Assert.AreSame(information, AbstractApplication.Information);
                Assert.AreEqual("YouTubeSongDownloader", information.AppName);
                Assert.AreEqual("1.0", information.Version);
                Assert.AreEqual("2018", information.Year);
                Assert.IsFalse(information.Features.TipScreen);
                Assert.IsFalse(information.Features.Advertisements);
            }
            finally
            {
                AbstractApplication.Information = before;
            }
        }
    }
}
