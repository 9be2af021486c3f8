/*
 * Sends a popup request as a second messaging client on the PopupRequest channel and expects the
 * app set up by init() to answer on PopupAnswer with a denial.
 */
using System.Threading;
using NUnit.Framework;
using XDMessaging;

namespace SchirmfotoTests
{
    [TestFixture]
    public class PopupMessagingTest : AbApiTests
    {
        [Test]
        public void PopupRequestFromAnotherClientIsDenied()
        {
            init();
            XDMessagingClient otherClient = new XDMessagingClient();
            IXDListener answers = RegisterWithClient.GetIoStreamListener(otherClient.Listeners);
            string answer = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            answers.MessageReceived += (sender, e) =>
            {
                answer = e.DataGram.Message;
                answered.Set();
            };
            // The listener is on its channel before the request goes out, so the answer cannot be
            // missed.
            answers.RegisterChannel("PopupAnswer");

            RegisterWithClient.GetIoStreamBroadcaster(otherClient.Broadcasters).SendToChannel("PopupRequest", "otherApp : Requesting **Name");

            Assert.IsTrue(answered.WaitOne(5000), "no answer on PopupAnswer");
            Assert.AreEqual("unitTestBackgroundapp : Denied **Name", answer);
        }
    }
}
