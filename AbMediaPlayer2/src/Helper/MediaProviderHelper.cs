/*
 * Turns the chosen library entries into folders, starts one background scan over them, and reports
 * the found items through OnItemsLoaded. GetMediaItemsAsync resolves each entry to a folder, skips
 * folders that don't exist, and sets isSynching so that further calls are ignored until
 * ItemsLoaded clears it and raises the event with a new ObservableCollection.
 */
using AbLog;

using AbMediaPlayer2.AsyncWorker;
using AbMediaPlayer2.Model;
using AbMediaPlayer2.Service;
using AbMediaPlayer2.ViewModel.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;


namespace AbMediaPlayer2.Helper
{
    public class MediaProviderHelper
    {
        private MediaInfoProviderService infoProvider;

        public ObservableCollection<MediaItem> MediaItems { get; set; }

        private bool isSynching;

        private List<String> _libraryDirectories;

        /// <summary>
        /// Starts with a no-op handler, so raising the event needs no null check.
        /// </summary>
        public event Action<ObservableCollection<MediaItem>> OnItemsLoaded = e => { };

        private CollectMediaItemsBackgroundworker bgworker;

        public MediaProviderHelper()
        {
            isSynching = false;
            infoProvider = new MediaInfoProviderService();
            MediaItems = new ObservableCollection<MediaItem>();
            _libraryDirectories = new List<string>();
        }
          
        public void GetMediaItemsAsync(String[] libraryDirectories)
        {
            // A new list rather than Clear, so the list an earlier worker still holds is left
            // unchanged.
            if (_libraryDirectories != null && _libraryDirectories.Count > 0)
            {
                _libraryDirectories = new List<string>();
            }


            if (isSynching)
            {
                return;
            }

            if (libraryDirectories == null || libraryDirectories.Length == 0)
            {
                Log.Instance.Error("Choose a valid library directory before loading songs.");
                return;
            }

            foreach (var directory in libraryDirectories)
            {
                String targetDicrectory = "";
                Log.Instance.Debug("Fetching songs async... Directory: " + directory);

                // An entry naming a file scans its folder: C:\Music\a.mp3 becomes C:\Music.
                if (File.Exists(directory))
                {
                    targetDicrectory = Path.GetDirectoryName(directory);
                }
                else
                {
                    targetDicrectory = directory;
                }


                if (!Directory.Exists(targetDicrectory))
                {
                    Log.Instance.Error("The directory \"" + targetDicrectory + "\" doesn't exist.");
                    continue;
                }

                _libraryDirectories.Add(targetDicrectory);
            }

            // Set even when no entry survived; the worker then finishes with an empty list and the
            // event still fires.
            isSynching = true;

            bgworker = new CollectMediaItemsBackgroundworker(_libraryDirectories, Log.Instance);
            bgworker.ScanFinished = ItemsLoaded;
            bgworker.Execute();
        }

        private void ItemsLoaded(List<MediaItem> items)
        {
            isSynching = false;

            OnItemsLoaded(new ObservableCollection<MediaItem>(items));
        }

        /// <summary>
        /// Throws FileNotFoundException for a missing file; otherwise returns whatever getMediaInfo
        /// gives, which may be null, as the worker's check allows for.
        /// </summary>
        private MediaItem getMediaItem(String filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File does not exist");
            }

            FileInfo currentFile = new FileInfo(filePath);

            return infoProvider.getMediaInfo(currentFile);
        }

    }
}
