using System;
using System.Threading;
using System.Threading.Tasks;
using AbLog;
using AbDownloader.Data;
using AbDownloader.ProtocolHandler;

namespace AbDownloader.Core
{
    /// <summary>
    /// Downloads one URL over HTTP into <see cref="DownloadItemData.FileDestination"/>.
    /// </summary>
    public class DownloadItem : IDownloadItem
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _cancel;
        private SynchronizationContext _context;

        public DownloadItem(DownloadItemData data)
        {
            DownloadData = data;
        }

        public DownloadItemData DownloadData { get; set; }

        public DownloadStatus State { get; } = new DownloadStatus();

        public event DownloadItemEventHandler Stopped;

        /// <summary>
        /// Runs on the thread pool; Stopped is raised in the context that called this, if it has one.
        /// A stopped item goes on from the bytes it has.
        /// </summary>
        public void DownloadAsync()
        {
            bool resume;
            CancellationTokenSource cancel;
            lock (_lock)
            {
                if (State.State == DownloadState.Downloading || State.State == DownloadState.LocalCopied) return;
                resume = State.State == DownloadState.Stopped;
                State.State = DownloadState.Downloading;
                _context = SynchronizationContext.Current;
                cancel = _cancel = new CancellationTokenSource();
            }
            Task.Run(() => Run(cancel.Token, resume));
        }

        public void Stop()
        {
            _cancel?.Cancel();
        }

        /// <summary>
        /// Fetches the data into the destination file; throws on failure.
        /// </summary>
        protected virtual void Transfer(CancellationToken token, bool resume)
        {
            HttpHandler.Download(DownloadData.Url, DownloadData.FileDestination, resume, token);
        }

        private void Run(CancellationToken token, bool resume)
        {
            DownloadState result;
            try
            {
                Transfer(token, resume);
                result = DownloadState.LocalCopied;
            }
            catch (Exception e)
            {
                result = token.IsCancellationRequested ? DownloadState.Stopped : DownloadState.Error;
                if (result == DownloadState.Error) Log.Error("AbDownloader: download of " + DownloadData.Url + " failed.", e);
            }
            State.State = result;
            if (_context != null)
            {
                _context.Post(_ => OnStopped(), null);
            }
            else
            {
                OnStopped();
            }
        }

        private void OnStopped()
        {
            Stopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
