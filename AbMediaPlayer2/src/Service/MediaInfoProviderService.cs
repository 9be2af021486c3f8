/*
 * Reads a media file with TagLib and turns it into an AudioItem or VideoItem, or into null.
 * getMediaInfo opens the file, picks the item type by MIME string, fills length, MIME type, path
 * and size, then hands off to HarmonizeMedia. HarmonizeMedia copies the tag's title, performers
 * and album, and uses the file name when there is no title. Any exception while opening the file
 * is logged and yields null.
 */
using AbLog;
using AbMediaPlayer2.Model;
using System;
using System.IO;
using System.Linq;
using TagLib;
using File = TagLib.File;
using Path = System.IO.Path;

namespace AbMediaPlayer2.Service
{
    class MediaInfoProviderService
    {
        internal AbMediaPlayer2.Model.MediaItem getMediaInfo(FileInfo fileInfo)
        {
            File file = null;

            try
            {
                file = File.Create(fileInfo.FullName);
            }
            catch (UnsupportedFormatException format)
            {
                Log.Instance.Error(format.Message);
                return null;
            }
            catch (IOException ex)
            {
                Log.Instance.Error(ex.Message);
            }
            catch (CorruptFileException cfex)
            {
                Log.Instance.Info(fileInfo.FullName + " couldn´t be added to the list");
                Log.Instance.Error(cfex.Message);
            }
            catch(Exception e)
            {
                Log.Instance.Fatal(e.Message);
            }

            // Every caught failure except the unsupported format reaches here with file still
            // null.
            if (file == null)
            {
                return null;
            }

            AbMediaPlayer2.Model.MediaItem item;

            // Contains is an exact, case-sensitive match, so a readable file whose MIME type is in
            // neither list still gives null.
            if (AbMimeTypes.YTSD_AUDIO_FORMATS.Contains(file.MimeType))
            {
                item = new AudioItem();
            }
            else if(AbMimeTypes.YTSD_VIDEO_FORMATS.Contains(file.MimeType))
            {
                item = new VideoItem();
            }
            else
            {
                return null;
            }

            // The cast drops fractional seconds: 125.9 seconds gives 125, which is 2 minutes and 5
            // seconds, padded to "2:05". Minutes aren't wrapped into hours, so 3725 seconds gives
            // "62:05".
            var totalSeconds = (int)file.Properties.Duration.TotalSeconds;
            var minutes = totalSeconds / 60;
            var seconds = totalSeconds % 60;
            string secondsString = seconds.ToString();

            if (seconds < 10)
            {
                secondsString = "0" + secondsString;
            }

            item.MediaLength = minutes.ToString() + ":" + secondsString;
            item.MimeType = file.MimeType;
            item.Path = fileInfo.FullName;
            item.size = fileInfo.Length;

            return HarmonizeMedia(file, item);
        }

        private MediaItem HarmonizeMedia(File file, MediaItem item)
        {
            Tag tag = file.Tag;

            // GetType equality matches only the exact types, which are the only two that
            // getMediaInfo creates.
            if (item.GetType() == typeof(AudioItem))
            {
                if (tag.Performers != null && tag.Performers.Length>0)
                {
                    ((AudioItem)item).Artist = this.ExtractArtists(tag.Performers);
                }

                // Whitespace-only tag titles are ignored, so the file-name fallback below covers
                // them.
                if (!string.IsNullOrWhiteSpace(tag.Title))
                {
                    ((AudioItem)item).Title = tag.Title;
                }

                if (!string.IsNullOrWhiteSpace(tag.Album))
                {
                    ((AudioItem)item).Album = tag.Album;
                }

                // The file name without its extension is used only when the tag has no title.
                if (string.IsNullOrWhiteSpace(((AudioItem)item).Title))
                {
                    ((AudioItem)item).Title = Path.GetFileNameWithoutExtension(item.Path);
                }

                // Artist and Album are never left null; a missing or whitespace-only tag value
                // ends up as an empty string or unchanged blank text.
                if (string.IsNullOrEmpty(((AudioItem)item).Artist))
                {
                    ((AudioItem)item).Artist = "";
                }

                if (string.IsNullOrEmpty(((AudioItem)item).Album))
                {
                    ((AudioItem)item).Album = "";
                }

            }
            else if (item.GetType() == typeof(VideoItem))
            {
                // Videos take only a title, from the tag or else from the file name without its
                // extension.
                if (!string.IsNullOrWhiteSpace(tag.Title))
                {
                    ((VideoItem)item).Title = tag.Title;
                }
                else
                {
                    ((VideoItem)item).Title = Path.GetFileNameWithoutExtension(item.Path);
                }
            }

            return item;
        }

        /// <summary>
        /// Joins performers in order with ", "; for example A, B and C give "A, B, C". A null entry
        /// adds nothing but still gets a separator.
        /// </summary>
        private string ExtractArtists(string[] performers)
        {
            string value = "";
            for (int i = 0; i < performers.Length; i++)
            {
                value += performers[i];
                if (i + 1 < performers.Length)
                {
                    value += ", ";
                }
            }
            return value;
        }
    }
}
