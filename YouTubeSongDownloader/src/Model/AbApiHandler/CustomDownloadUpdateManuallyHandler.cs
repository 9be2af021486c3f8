/*
 * Handles an API event that offers an update download. Prepare pulls the url and version strings
 * from the event data, and Validate accepts only an absolute http or https URL. ExecuteInternal
 * asks the user on the GUI thread and, on Yes, starts that URL. Prepare must run before the other
 * two, since they read the fields it fills.
 */
using System;
using System.Diagnostics;
using System.Windows;
using AbApi.Models;
using AbCommons.Helper;

namespace YouTubeSongDownloader.Model.AbApiHandler
{
    class CustomDownloadUpdateManuallyHandler : AbApiEventHandler
    {
        private string _url;
        private string _version;

        public override void Prepare()
        {
            var mainData = Data.Data;
            // These are direct casts, so a value that is not a string throws InvalidCastException.
            _url = (string)mainData["url"];
            _version = (string)mainData["version"];
        }

        public override bool Validate()
        {
            Uri uri;
            // A null or relative URL fails TryCreate. An ftp URL parses but is refused by the
            // scheme check.
            return Uri.TryCreate(_url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (MessageBox.Show(Application.Current.FindResource("YouTubeSongDownloader.UpdateHandler.UpdateAvailableQuestion") as string,
                        Application.Current.FindResource("YouTubeSongDownloader.UpdateHandler.UpdateAvailableTitle") as string, MessageBoxButton.YesNo,
                        MessageBoxImage.Asterisk, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes)
                {
                    Process.Start(_url);
                }
            });
        }
    }
}
