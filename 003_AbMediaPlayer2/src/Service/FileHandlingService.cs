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
        /// unlocked file is parsed once and dropped whether or not it was supported.
        /// </summary>
        private void CheckForPermissionToAddItemfile(object sender, ElapsedEventArgs e)
        {
            List<string> notAddedYet = new List<string>();
            if (this.idleItems != null && this.idleItems.Count > 0)
            {
                foreach(var currentIdleItem in idleItems)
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
            // The list is replaced instead of edited so that the foreach above never sees its own
            // collection change.
            this.idleItems = notAddedYet;

            //wenn keine weitere Items mehr da sind diesen Timer beenden!
            if (this.idleItems.Count == 0)
            {
                this.itemTimer.Stop();
            }
        }

        /// <summary>
        /// The timer starts before the path is added. Repeated Start calls on a running timer have
        /// no further effect.
        /// </summary>
        public void AddIdleItem(string itemPath)
        {
            this.itemTimer.Start();
            this.idleItems.Add(itemPath);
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
