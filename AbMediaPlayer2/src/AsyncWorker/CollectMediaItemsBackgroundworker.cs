/*
 * Scans a list of folders on a background thread and hands the combined media items to a callback.
 * Execute starts the BackgroundWorker. ScanLibraryOperation reads each folder through
 * MediaInfoProviderService, keeps the files it recognises and drops repeated paths.
 * WorkerCompleted then logs and passes the result to ScanFinished, which must be assigned before
 * Execute because it is invoked without a null check.
 */
using AbLog.Interfaces;

using AbMediaPlayer2.Model;
using AbMediaPlayer2.Service;
using AbMediaPlayer2.ViewModel.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;

namespace AbMediaPlayer2.AsyncWorker
{
    public class CollectMediaItemsBackgroundworker
    {
        private IAbLog log;
        public delegate void ScanFinishedEvent(List<MediaItem> items);
        public ScanFinishedEvent ScanFinished;

        private BackgroundWorker worker;
        private MediaInfoProviderService infoProvider;

        /// <summary>
        /// Gathers results from every folder in one run; it belongs to the object, so items from an
        /// earlier run are still in it when Execute is called again.
        /// </summary>
        private List<MediaItem> mediaItems;
        private List<string> libraries;

        public CollectMediaItemsBackgroundworker(List<string> libraries, IAbLog log)
        {
            this.log = log;
            this.libraries = libraries;

            infoProvider = new MediaInfoProviderService();
            mediaItems = new List<MediaItem>();

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = false;
            worker.DoWork += ScanLibraryOperation;
            worker.RunWorkerCompleted += WorkerCompleted;
        }

        /// <summary>
        /// BackgroundWorker raises this after DoWork ends, on the synchronization context that was
        /// current when the worker started, if there was one, so a caller on the UI thread gets the
        /// list there.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            log.Info("LibraryScan Finished");

            ScanFinished((List<MediaItem>)e.Result);
        }

        private void ScanLibraryOperation(object sender, DoWorkEventArgs e)
        {
            log.Debug("Fetching songs");

            foreach (var library in libraries)
            {
                mediaItems.AddRange(getMediaItems(library));
            }


            if (mediaItems != null && mediaItems.Count > 0)
            {
                // Keeps the first item for each Path, in order: if the same folder is listed
                // twice, each of its files is found twice and only one copy remains.
                mediaItems = mediaItems.GroupBy(x => x.Path).Select(g => g.First()).ToList();
            }

            e.Result = mediaItems;
        }

        private List<MediaItem> getMediaItems(String folderPath)
        {
            // A folder deleted or unavailable since it was chosen is logged and skipped, so the
            // other folders are still scanned.
            if (!Directory.Exists(folderPath))
            {
                log.Error("Directory not found: " + folderPath);
                return new List<MediaItem>();
            }

            List<MediaItem> items = new List<MediaItem>();

            DirectoryInfo dir = new DirectoryInfo(folderPath);
            FileInfo[] files = dir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                var info = infoProvider.getMediaInfo(files[i]);

                if (info != null)
                {
                    items.Add(info);
                }
            }

            return items;
        }

        internal void Execute()
        {
            worker.RunWorkerAsync();
        }
    }
}
