/*
 * Checks how an API call turns the server's JSON answer into work: each event whose name has a
 * registered handler type is prepared, validated and run, and every other outcome ends up as text
 * in the call's Problems. CallAt points the API address setting at a chosen address only while the
 * call starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AbApi;
using AbApi.Models;
using AbSettings;
using NUnit.Framework;

namespace SchirmfotoTests
{
    [TestFixture]
    public class AbApiCallTest : AbAppInitializationBaseTest
    {
        private class OpenPageHandler : AbApiEventHandler
        {
            /// <summary>
            /// Shared by every instance, so the test can see afterwards which URLs were accepted.
            /// </summary>
            public static readonly List<string> Opened = new List<string>();
            private string _url;

            public override void Prepare()
            {
                _url = (string)Data.Data["url"];
            }

            public override bool Validate()
            {
                return Uri.IsWellFormedUriString(_url, UriKind.Absolute);
            }

            public override void ExecuteInternal()
            {
                Opened.Add(_url);
            }
        }

        [Test]
        public void EventsRunTheirHandlersAndTheRestAreProblems()
        {
            AbApiEventHandler.Register<OpenPageHandler>("OpenPage");
            AbApiCall call = new AbApiCall();
            using (AbApiStandIn.AbApiStandIn standIn = new AbApiStandIn.AbApiStandIn())
            {
                standIn.Answer = "{\"events\":[{\"name\":\"OpenPage\",\"data\":{\"url\":\"https://page.example/\"}},"
                    + "{\"name\":\"OpenPage\",\"data\":{\"url\":\"no url\"}},{\"name\":\"Unknown\"}]}";
                // Runs in the foreground, so the answer is handled before the using block disposes
                // the AbApiStandIn.
                CallAt(standIn.Url, call, false);
                Assert.AreEqual("Schirmfoto", standIn.Requests[0]["appname"]);
            }

            CollectionAssert.AreEqual(new[] { "https://page.example/" }, OpenPageHandler.Opened);
            StringAssert.Contains("Event OpenPage is not valid", call.Problems);
            StringAssert.Contains("No handler for event Unknown", call.Problems);
        }

        [Test]
        public void UnreachableApiIsAProblemAndTheCallStillFinishes()
        {
            AbApiCall call = new AbApiCall();
            ManualResetEvent finished = new ManualResetEvent(false);
            call.ApiCallFinished += (sender, e) => finished.Set();

            // Nothing listens on that port, so the request fails, yet the background call must
            // still raise ApiCallFinished within five seconds.
            CallAt(TestRunSetup.GetClosedLocalUrl(), call, true);

            Assert.IsTrue(finished.WaitOne(5000));
            StringAssert.StartsWith("API call to ", call.Problems);
        }

        /// <summary>
        /// Points the API setting at the address for the call's start, then restores it.
        /// </summary>
        private static void CallAt(string apiUrl, AbApiCall call, bool inBackground)
        {
            string url = G.S.AbApiUrl;
            G.S.AbApiUrl = apiUrl;
            try
            {
                call.Call(inBackground);
            }
            finally
            {
                // Restored in finally, so even a throwing call leaves the setting as it was for
                // later tests.
                G.S.AbApiUrl = url;
            }
        }
    }
}
