/*
 * Loads the top-ten song list from the API in the background and exposes it as TopDownloads for
 * binding. FetchModel starts GetSongs on a task. GetSongs requests and deserializes the list,
 * downloads each cover in turn, and assigns the finished list on the GUI thread; any failure is
 * reported to the shared error model instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using AbCommons.Helper;
using PrideTia.Model.DataTransferObjects;
using Newtonsoft.Json;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ValueObjects.TopSongsJsonTypes;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    public class ApiModel : INotifyPropertyChanged
    {
        private List<SongValueObject> _topDownloads;

        public void FetchModel()
        {
            // Returns at once; results arrive later through the TopDownloads change notification.
            Task.Factory.StartNew(GetSongs);
        }

        public List<SongValueObject> TopDownloads
        {
            get
            {
                return _topDownloads;
            }
            set
            {
                if (Equals(value, _topDownloads))
                {
                    return;
                }

                _topDownloads = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Declared async void, so no caller can observe its errors; the catch below is the only
        /// place failures are handled.
        /// </summary>
        private async void GetSongs()
        {
            List<SongValueObject> topDownloads = new List<SongValueObject>();

            try
            {
                TopSongs songs = await GetTopSongs();

                foreach (TopTenSong song in songs.TopTenSongs)
                {
                    // Entries are marked shallow and hold only the video URL; covers are awaited
                    // one by one, so each download finishes before the next song starts.
                    topDownloads.Add(new SongValueObject
                    {
                        Result = new Result
                        {
                            IsShallow = true,
                            WebpageUrl = song.Video
                        },
                        Title = song.Title,
                        Thumbnail = new ThumbnailValueObject
                        {
                            Image = await FetchBitmap(new Uri(song.CoverArt))
                        },
                    });
                }

                // The list is published only after every cover is loaded, and on the GUI thread so
                // bound views get PropertyChanged there; a failure anywhere leaves TopDownloads
                // unchanged.
                ViewHelper.ExecuteOnGuiThread(() =>
                {
                    TopDownloads = topDownloads;
                });
            }

            catch (Exception)
            {
                MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
                    ErrorValueReason.InernetConnectionIssue));
            }
        }

        private async Task<TopSongs> GetTopSongs()
        {
            Dictionary<string, string> parameter = new Dictionary<string, string>
                {
                    { "method", "youtubeSongDownloaderTop10" },
                };

            // Adds the standard parameters for the running application alongside the method name
            // before the GET request, which gets 15000 as its last argument.
            AbApi.Model.Api.AbApi.AddStandartParamter(ref parameter, KKCore.AbstractApplication.Information);
            string response = await InternetHelper.GetRequest(
                AbSettings.G.S.AbApiUrl, parameter, 15000);

            return JsonConvert.DeserializeObject<TopSongs>(response);
        }

        private static async Task<BitmapImage> FetchBitmap(Uri uri)
        {
            return await Task.Factory.StartNew(() =>
            {
                string tempImageLocation = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        // A failed download is swallowed here; the image then depends only on
                        // whether the temp file exists.
                        wc.DownloadFile(uri, tempImageLocation);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                BitmapImage bitmapImage = File.Exists(tempImageLocation) ? new BitmapImage(new Uri(tempImageLocation)) : new BitmapImage();

                // Freezing lets the image, built on a worker thread, be used from the GUI thread.
                bitmapImage.Freeze();
                return bitmapImage;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
