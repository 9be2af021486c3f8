using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    /// <summary>
    /// A queue of download items that is itself a download item. Once started it keeps running:
    /// items added later are started as slots free up, and a removed item is stopped. When every
    /// item has ended it raises Stopped, with LocalCopied if all of them are in their folder.
    /// </summary>
    public class DownloadManager : IDownloadItem
    {
        private const int MaxParallelDownloads = 3;

        private readonly object _lock = new object();
        private SynchronizationContext _context;
        private bool _running;

        public DownloadManager()
        {
            DownloadData = new DownloadItemData();
            DownloadItems = new ObservableCollection<IDownloadItem>();
            DownloadItems.CollectionChanged += OnItemsChanged;
        }

        public DownloadItemData DownloadData { get; set; }

        public DownloadStatus State { get; } = new DownloadStatus();

        public ObservableCollection<IDownloadItem> DownloadItems { get; }

        public event DownloadItemEventHandler Stopped;

        /// <summary>
        /// Starts the queued and stopped items, at most three at a time, and keeps the queue
        /// running until <see cref="Stop"/>.
        /// </summary>
        public void DownloadAsync()
        {
            lock (_lock)
            {
                if (_running) return;
                _running = true;
                _context = SynchronizationContext.Current;
                State.State = DownloadState.Downloading;
            }
            StartNext();
        }

        /// <summary>
        /// Stops the queue and every item in it; a finished group stays LocalCopied.
        /// </summary>
        public void Stop()
        {
            List<IDownloadItem> items;
            lock (_lock)
            {
                if (!_running) return;
                _running = false;
                items = new List<IDownloadItem>(DownloadItems);
            }
            foreach (var item in items)
            {
                item.Stop();
            }
            if (State.State != DownloadState.Downloading) return;
            State.State = DownloadState.Stopped;
            RaiseStopped();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IDownloadItem item in e.OldItems)
                {
                    item.Stopped -= OnItemStopped;
                    item.Stop();
                }
            }
            if (e.NewItems != null)
            {
                foreach (IDownloadItem item in e.NewItems)
                {
                    item.Stopped += OnItemStopped;
                }
            }
            StartNext();
        }

        private void OnItemStopped(IDownloadItem sender, EventArgs e)
        {
            StartNext();
        }

        private void StartNext()
        {
            lock (_lock)
            {
                if (!_running) return;
                var items = new List<IDownloadItem>(DownloadItems);
                var active = items.Count(i => i.State.State == DownloadState.Downloading);
                var started = false;
                foreach (var item in items.Where(i => i.State.State == DownloadState.Queued || i.State.State == DownloadState.Stopped))
                {
                    if (active >= MaxParallelDownloads) break;
                    item.DownloadAsync();
                    active++;
                    started = true;
                }
                if (started || active > 0)
                {
                    State.State = DownloadState.Downloading;
                    return;
                }
                if (items.Count == 0 || State.State != DownloadState.Downloading) return;
                State.State = items.All(i => i.State.State == DownloadState.LocalCopied)
                    ? DownloadState.LocalCopied
                    : DownloadState.Error;
            }
            RaiseStopped();
        }

        private void RaiseStopped()
        {
            if (_context != null)
            {
                _context.Post(_ => Stopped?.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
