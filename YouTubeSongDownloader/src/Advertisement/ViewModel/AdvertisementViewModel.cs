/*
 * Fetches advertisements in the background and exposes them as a list that views can bind to.
 * Refresh starts a task that awaits the advertisement API call, then assigns the result on the GUI
 * thread. The Advertisements setter then raises PropertyChanged through OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AbApi.Model.Api;
using AbApi.Model.DataTransferObjects.Responses;
using AbCommons.Helper;
using AbCommons.Models;
using KKCore.Annotations;

namespace YouTubeSongDownloader.Advertisement.ViewModel
{
    public class AdvertisementViewModel : INotifyPropertyChanged
    {
        private List<AbApi.Model.DataTransferObjects.Responses.Advertisement> _advertisements;

        public AdvertisementViewModel()
        {
            
        }

        /// <summary>
        /// Returns before the request finishes. Width, height and query default to 0, 0 and null
        /// and are passed unchanged to the API call.
        /// </summary>
        public void Refresh(AppInformation appInformation, CultureInfo cultureInfo, int width = 0, int height = 0, string query = null)
        {
            Task.Factory.StartNew(async () =>
            {
                var advertisements = await AdvertisementApi.GetAdvertisements(appInformation, cultureInfo, width, height, query);
                // The assignment runs on the GUI thread, so the property change and its
                // notification happen there rather than on the worker thread.
                ViewHelper.ExecuteOnGuiThread(() =>
                {
                    Advertisements = advertisements;
                });
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<AbApi.Model.DataTransferObjects.Responses.Advertisement> Advertisements
        {
            get { return _advertisements; }
            set
            {
                // List does not override Equals, so this compares references. Assigning the same
                // list instance raises no notification, but a new list with identical items does.
                if (Equals(value, _advertisements)) return;
                _advertisements = value;
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
