using AbLog;
using AbMediaPlayer2.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;

namespace AbMediaPlayer2.Service
{
    public class FileHandlingService
    {
   
        private MediaInfoProviderService mediaProvider;

        private Timer itemTimer;
        private List<string> idleItems;
        private readonly object idleItemsLock = new object();

        public event MediaItemEvent AddMediaItemEvent;

        public FileHandlingService()
        {
            this.idleItems = new List<string>();
            // The check runs every 5 seconds. It starts on the first queued path and stops once
            // the queue is empty.
            this.itemTimer = new System.Timers.Timer(5000);
            this.itemTimer.Elapsed += CheckForPermissionToAddItemfile;

            this.mediaProvider = new MediaInfoProviderService();
        }

        /// <summary>
        /// This runs on a thread-pool thread. A locked file is kept for the next tick, and an
        /// unlocked file is parsed once and dropped whether or not it was supported. Each tick
        /// takes the queued paths for itself, so paths queued meanwhile and overlapping ticks
        /// never touch the list it walks.
        /// </summary>
        private void CheckForPermissionToAddItemfile(object sender, ElapsedEventArgs e)
        {
            List<string> notAddedYet = new List<string>();
            List<string> currentIdleItems;
            lock (idleItemsLock)
            {
                currentIdleItems = this.idleItems;
                this.idleItems = new List<string>();
            }
            if (currentIdleItems != null && currentIdleItems.Count > 0)
            {
                foreach(var currentIdleItem in currentIdleItems)
                {
                    if (!string.IsNullOrWhiteSpace(currentIdleItem))
                    {
                        FileInfo fileInfo = new FileInfo(currentIdleItem);
                        if (IsFileLocked(fileInfo))
                        {
                            if (!notAddedYet.Contains(currentIdleItem))
                            {
                                notAddedYet.Add(currentIdleItem);
                            }
                        }
                        else
                        {
                            // The parse is done outside the try, so only exceptions thrown by
                            // event handlers are caught and logged.
                            MediaItem item = mediaProvider.getMediaInfo(fileInfo);
                            try
                            {
                                if (item != null)
                                {
                                    OnRaiseMediaItemEvent(item);
                                }
                            }
                            catch(Exception exc)
                            {
                                Log.Instance.Error(exc.Message);
                            }
                        }
                    }
                }
            }
            // The locked files go back to the queue, after the paths queued meanwhile.
            lock (idleItemsLock)
            {
                this.idleItems.AddRange(notAddedYet);

                //wenn keine weitere Items mehr da sind diesen Timer beenden!
                // Otherwise it runs on, even where an overlapping tick stopped it meanwhile.
                this.itemTimer.Enabled = this.idleItems.Count > 0;
            }
        }

        /// <summary>
        /// The timer starts before the path is added. Repeated Start calls on a running timer have
        /// no further effect.
        /// </summary>
        public void AddIdleItem(string itemPath)
        {
            lock (idleItemsLock)
            {
                this.itemTimer.Start();
                this.idleItems.Add(itemPath);
            }
        }

        /// <summary>
        /// A file counts as free only if it can be opened with no sharing at all. A missing file
        /// raises an IOException and so reads as locked.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        private void OnRaiseMediaItemEvent(MediaItem item)
        {
            if (AddMediaItemEvent != null)
            {
                AddMediaItemEvent(this, item);
            }
        }

        public delegate void MediaItemEvent(object sender, MediaItem item);
    }
}
