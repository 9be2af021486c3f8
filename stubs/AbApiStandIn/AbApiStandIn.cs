// Plain stand-in for the maker's API, which cannot be reached here: an HttpListener on 127.0.0.1
// (a free port) that answers every request with Answer, by default no events.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AbApiStandIn
{
    public class AbApiStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public AbApiStandIn()
        {
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();

            Url = "http://127.0.0.1:" + port + "/index.php";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The address to set as the API's address.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The JSON every request is answered with.
        /// </summary>
        public string Answer { get; set; } = "{\"events\":[]}";

        /// <summary>
        /// The query parameters of each request received.
        /// </summary>
        public List<NameValueCollection> Requests { get; } = new List<NameValueCollection>();

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                lock (Requests)
                {
                    Requests.Add(context.Request.QueryString);
                }

                byte[] body = Encoding.UTF8.GetBytes(Answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
