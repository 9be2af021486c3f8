using System.Net;
using System.Net.Sockets;
using AbSettings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace SchirmfotoTests
{
    /// <summary>
    /// Starts the API stand-in for the MSTest run and points the API setting at it. Every other
    /// address goes through a proxy on a closed local port, so no test reaches a host the code names.
    /// </summary>
    [TestClass]
    public class TestRunSetup
    {
        private static AbApiStandIn.AbApiStandIn _standIn;
        private static IWebProxy _proxy;

        [AssemblyInitialize]
        public static void Start(TestContext context)
        {
            _standIn = new AbApiStandIn.AbApiStandIn();
            G.S.AbApiUrl = _standIn.Url;
            _proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = CreateRefusingProxy();
        }

        [AssemblyCleanup]
        public static void Stop()
        {
            WebRequest.DefaultWebProxy = _proxy;
            _standIn.Dispose();
        }

        /// <summary>
        /// A proxy at a port of 127.0.0.1 that nothing listens on; local addresses bypass it.
        /// </summary>
        internal static WebProxy CreateRefusingProxy()
        {
            return new WebProxy(GetClosedLocalUrl(), true);
        }

        /// <summary>
        /// An address on 127.0.0.1 at a port that nothing listens on.
        /// </summary>
        internal static string GetClosedLocalUrl()
        {
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            return "http://127.0.0.1:" + port + "/";
        }
    }
}
