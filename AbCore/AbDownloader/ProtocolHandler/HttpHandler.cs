/*
 * Download retries Transfer until it succeeds, pausing one second after each network failure,
 * short body or 5xx answer, up to the shared MaxErrors setting. After the first failure it always
 * resumes from the file's current length. Cancelling the token aborts the request; the exception
 * filter lets failures seen after cancellation pass without a retry. GetString makes a single
 * attempt.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace AbDownloader.ProtocolHandler
{
    /// <summary>
    /// HTTP GET transfers with retry and resume.
    /// </summary>
    internal static class HttpHandler
    {
        private const int RetryDelayMilliseconds = 1000;

        /// <summary>
        /// Downloads the resource into the file. With resume, or after a failed attempt, it goes on
        /// from the bytes already in the file when the server answers the range request.
        /// </summary>
        public static void Download(Uri uri, string path, bool resume, CancellationToken token)
        {
            // Counts failures of this call only: with MaxErrors 3 the fourth failure rethrows, and
            // a negative MaxErrors never does.
            var errors = 0;
            while (true)
            {
                try
                {
                    Transfer(uri, path, resume, token);
                    return;
                }
                catch (Exception e) when (!token.IsCancellationRequested && IsTransient(e))
                {
                    errors++;
                    var maxErrors = HttpHandlerSettings.Instance.MaxErrors;
                    if (maxErrors >= 0 && errors > maxErrors) throw;
                    // The next attempt appends to what the failed one wrote instead of starting
                    // over.
                    resume = true;
                    // WaitOne returns early on cancellation, so the next line ends the loop
                    // without waiting the full second.
                    token.WaitHandle.WaitOne(RetryDelayMilliseconds);
                    token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// The body of the resource as text.
        /// </summary>
        public static string GetString(Uri uri, CancellationToken token)
        {
            var request = WebRequest.Create(uri);
            using (token.Register(request.Abort))
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static void Transfer(Uri uri, string path, bool resume, CancellationToken token)
        {
            var offset = resume && File.Exists(path) ? new FileInfo(path).Length : 0;
            var request = (HttpWebRequest) WebRequest.Create(uri);
            if (offset > 0) request.AddRange(offset);
            using (token.Register(request.Abort))
            using (var response = (HttpWebResponse) request.GetResponse())
            {
                // A server that ignores the range answers 200 with the whole body, so the file is
                // recreated rather than appended to.
                if (response.StatusCode != HttpStatusCode.PartialContent) offset = 0;
                // Example: 500 bytes resumed, 206 with ContentLength 700, gives total 1200; an
                // unknown length gives -1 and skips the check below.
                var total = response.ContentLength < 0 ? -1 : offset + response.ContentLength;
                using (var input = response.GetResponseStream())
                using (var output = new FileStream(path, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[81920];
                    var done = offset;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                    }
                    // Checked before the length test, so a cancelled transfer ends as a
                    // cancellation rather than as a short-body IOException.
                    token.ThrowIfCancellationRequested();
                    if (total >= 0 && done < total) throw new IOException("The connection closed before the end of " + uri);
                }
            }
        }

        /// <summary>
        /// Network failures and 5xx answers are worth another attempt; other answers are not.
        /// </summary>
        private static bool IsTransient(Exception e)
        {
            if (e is IOException) return true;
            var webException = e as WebException;
            if (webException == null) return false;
            var response = webException.Response as HttpWebResponse;
            // No response means the request never got an answer, which is retried like a 5xx; a
            // 4xx answer fails at once.
            return response == null || (int) response.StatusCode >= 500;
        }
    }
}
