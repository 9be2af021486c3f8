/*
 * Tests in this file exercise outside services and return inconclusive rather than failing when a
 * call throws or reports problems. TestAbApi starts an API call and waits on a reset event that
 * the call's finish event sets. The web test downloads a page on a pool thread and waits the same
 * way. The shared messaging client supplies a listener and a broadcaster, each built on first
 * access. init subscribes a handler that answers popup requests with a denial.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using XDMessaging.Entities.Listeners;
using XDMessaging;
using System.Threading;
using System.Net;
using AbApi;

namespace SchirmfotoTests
{
    [TestClass]
    public class AbApiTests : AbAppInitializationBaseTest
    {
        /// <summary>
        /// Source of the listener and broadcaster collections; both properties below draw from this
        /// one instance.
        /// </summary>
        public XDMessagingClient Client = new XDMessagingClient();

        IXDListener _listener;
        IXDBroadcaster _broadcast;
        public IXDListener Listener
        {
            get
            {
                // Built only on first access, then reused, so every caller shares one listener.
                if (_listener == null)
                {
                    _listener = RegisterWithClient.GetIoStreamListener(Client.Listeners);
                }

                return _listener;
            }
        }

        public IXDBroadcaster Broadcast
        {
            get
            {
                if (_broadcast == null)
                {
                    _broadcast = RegisterWithClient.GetIoStreamBroadcaster(Client.Broadcasters);
                }
                return _broadcast;
            }
        }


        /// <summary>
        /// Order matters: the handler is attached before any channel is registered. The join notice
        /// goes out on Status before Status is registered for listening.
        /// </summary>
        protected void init()
        {
            Listener.MessageReceived +=
            new XDMessaging.Entities.Listeners.XDMessageHandler(OnMessageReceived);

            Listener.RegisterChannel("PopupRequest");
            Listener.RegisterChannel("PopupAnswer");



            Broadcast.SendToChannel("Status", String.Format("{0} : joined", AbSettings.G.S.AppName));
            
            Listener.RegisterChannel("Status");
        }

        string AwaitingMessage;

        [TestMethod]
        public void TestAbApi()
        {
            // Stays unsignalled until ApiCallFinished fires, which lets WaitOne block for the
            // asynchronous result.
            ManualResetEvent mrs = new ManualResetEvent(false);
            AbApiCall call = new AbApiCall();
            try
            {
                call.ApiCallFinished += delegate(object sender, EventArgs e)
                {
                    mrs.Set();
                };
                call.Call(true);
                // Waits at most 3000 ms and ignores whether the event fired, so a slow call
                // reaches the Problems check below unfinished.
                mrs.WaitOne(3000);
            }
            catch (Exception ex)
            {
                // Turns any thrown exception into an inconclusive result instead of a failure.
                NUnit.Framework.Assert.Inconclusive("Exception in ReportUpdateXmlProblems: " + ex.ToString());
            }
            if (!String.IsNullOrWhiteSpace(call.Problems))
            {
                NUnit.Framework.Assert.Inconclusive("Problems while making the AbApiCall: " + call.Problems);
            }
        }

        /// <summary>
        /// checks whether the request gets blocked by servers checking IE user agents
        /// </summary>
        [TestMethod]
        public void TestToFindOutIfWereBehindAStupidInternetExplorer()
        {
            ManualResetEvent mrs = new ManualResetEvent(false);
            WebClient wc = new WebClient();
            try
            {
                // The download and the Set run on a pool thread, so the test thread only waits for
                // the signal.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    wc.DownloadString("https://de.obrotia.example/api/test.php");
                    mrs.Set();
                });
                
                mrs.WaitOne(3000);
            }
            catch (Exception ex)
            {
                NUnit.Framework.Assert.Inconclusive("Exception in ReportUpdateXmlProblems: " + ex.ToString());
            }
        }

        [TestMethod]
        public void LongRunningInterprocessMessenger()
        {
        }

        private void OnMessageReceived(object sender, XDMessaging.XDMessageEventArgs e)
        {

            // Handles only PopupRequest messages that contain "Requesting"; every other message is
            // ignored.
            if (e.DataGram.Channel == "PopupRequest" && e.DataGram.Message.Contains("Requesting"))
            {
                Console.WriteLine("Request: Denying!");
               {
                        // submit the denied response
                        string functionName = e.DataGram.Message.Substring(e.DataGram.Message.IndexOf("**") + 2);
                        // For "x Requesting **Save" the name is "Save" and the reply is
                        // "unitTestBackgroundapp : Denied **Save". Without "**", IndexOf gives -1
                        // and the name is the message minus its first character.
                        Broadcast.SendToChannel("PopupAnswer",
                            String.Format("{0} : {1}", "unitTestBackgroundapp", "Denied **" + functionName));
                    
                }
                return;
            }
          

        }
    }
}
