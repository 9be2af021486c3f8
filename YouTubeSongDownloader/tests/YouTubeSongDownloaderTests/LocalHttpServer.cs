/*
 * The constructor picks a free port, starts the listener and a background thread; Serve then
 * answers one request at a time until Dispose closes the listener. The path tables are read and
 * written under a lock, because Add may run on the test thread while Serve reads them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// Test helper: an HttpListener on 127.0.0.1 serving fixed bodies by path, with "bytes=N-"
    /// ranges; other paths get 404. A body added with cutWithoutRange breaks off half way unless
    /// a range is asked.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly HashSet<string> _cutWithoutRange = new HashSet<string>();

        public LocalHttpServer()
        {
            // Binding port 0 lets the system choose a free loopback port, which is released again
            // for HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        public Uri Add(string path, byte[] body, bool cutWithoutRange = false)
        {
            lock (_files)
            {
                _files[path] = body;
                if (cutWithoutRange) _cutWithoutRange.Add(path);
            }
            return new Uri(BaseUrl + path);
        }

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
                    // GetContext throws once Dispose closes the listener, which ends the thread.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Only the path counts: the leading slash is dropped and AbsolutePath carries no
                // query string, so a request for "/release/?query" finds "release/".
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                var response = context.Response;
                byte[] body;
                bool cut;
                lock (_files)
                {
                    _files.TryGetValue(path, out body);
                    cut = _cutWithoutRange.Contains(path);
                }
                try
                {
                    if (body == null)
                    {
                        response.StatusCode = 404;
                        response.Close();
                        continue;
                    }
                    var range = context.Request.Headers["Range"];
                    // A range request is never cut, which lets a client finish a broken transfer
                    // by resuming.
                    cut &= range == null;
                    // The Range header is expected as "bytes=N-": the six characters of "bytes="
                    // and the trailing dash are dropped, e.g. "bytes=200000-" gives offset 200000.
                    var offset = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                    if (range != null)
                    {
                        response.StatusCode = 206;
                        // For a 400000-byte body and offset 200000 this sends 206 with "bytes
                        // 200000-399999/400000".
                        response.AddHeader("Content-Range", "bytes " + offset + "-" + (body.Length - 1) + "/" + body.Length);
                    }
                    response.ContentLength64 = body.Length - offset;
                    // A cut response announces the full remaining length but writes only half,
                    // e.g. 200000 of 400000 bytes, and Abort then drops the connection so the
                    // client sees a short transfer.
                    response.OutputStream.Write(body, offset, cut ? (body.Length - offset) / 2 : body.Length - offset);
                    if (cut) response.Abort();
                    else response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }
    }
}
