/*
 * Renders an HtmlAdvertisment entry by loading its Html string into a WebBrowser control. The
 * _loadingHtml flag separates the navigation caused by that load from any later one. The load
 * itself is let through; Navigated then runs the clean-up scripts and clears the flag. From then
 * on every navigation, such as a clicked link, is cancelled and its URI is handed to
 * InternetHelper.OpenUrl instead. The clean-up also sets the browser's Silent property through
 * COM.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using AbApi.Model.DataTransferObjects.Responses.Advertisements;
using AbCommons.Helper;

namespace YouTubeSongDownloader.Advertisement.View
{
    /// <summary>
    /// Interaction logic for HtmlAdvertisement.xaml
    /// </summary>
    public partial class HtmlAdvertisement : UserControl
    {
        /// <summary>
        /// Script text run in the loaded page. It installs a window.onerror handler that returns
        /// true for every error.
        /// </summary>
        private const string DisableScriptError = @"function noError() { return true; } window.onerror = noError;";
        private bool _loadingHtml;
        public HtmlAdvertisement()
        {
            InitializeComponent();
            WebBrowser.Navigated += WebBrowserOnNavigated;
            WebBrowser.Navigating += WebBrowserOnNavigating;
            DataContextChanged += OnDataContextChanged;
            WebBrowser.LoadCompleted += WebBrowserOnLoadCompleted;
        }

        private void WebBrowserOnLoadCompleted(object sender, NavigationEventArgs navigationEventArgs)
        {
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Any other DataContext, including null, leaves the current page loaded.
            if(!(dependencyPropertyChangedEventArgs.NewValue is HtmlAdvertisment))
                return;
            var advertisment = (HtmlAdvertisment)dependencyPropertyChangedEventArgs.NewValue;
            // Set before NavigateToString, so that the Navigating event raised by this load is not
            // cancelled.
            _loadingHtml = true;
            WebBrowser.NavigateToString(advertisment.Html);
        }

        private void WebBrowserOnNavigating(object sender, NavigatingCancelEventArgs navigatingCancelEventArgs)
        {
            if (_loadingHtml)
                return;
            // Navigation after the HTML has loaded is cancelled, so the control keeps showing the
            // advertisement while the URI goes to InternetHelper.OpenUrl.
            navigatingCancelEventArgs.Cancel = true;
            InternetHelper.OpenUrl(navigatingCancelEventArgs.Uri.ToString());
        }

        private void WebBrowserOnNavigated(object sender, NavigationEventArgs navigationEventArgs)
        {
            if (!_loadingHtml)
                return;
            // The scripts need the document that this navigation produced, so they run here rather
            // than right after NavigateToString. The flag is cleared only after they have run.
            PrettifyWebBrowser();
            _loadingHtml = false;
        }

        private void PrettifyWebBrowser()
        {
            DisableError();
            SetSilent();
            RemoveScrollbar();
            RemoveBorder();
        }

        /// <summary>
        /// Keeps script errors of the page from showing error dialogs.
        /// </summary>
        private void DisableError()
        {
            InvokeJavaScript(DisableScriptError);
        }

        private void RemoveScrollbar()
        {
            InvokeJavaScript("document.documentElement.style.overflow = 'hidden'");
            InvokeJavaScript("document.body.scroll ='no'");
        }

        private void RemoveBorder()
        {
            InvokeJavaScript("document.body.style.margin = '1px'");
        }

        /// <summary>
        /// Passes the source to the page window's execScript with JavaScript as the language. It
        /// needs a loaded document, and it is only reached from the Navigated path.
        /// </summary>
        private void InvokeJavaScript(string script)
        {
            WebBrowser.InvokeScript("execScript", new object[] { script, "JavaScript" });
        }

        /// <summary>
        /// Asks the document for a COM service identified by the two fixed GUIDs. If an object
        /// comes back, its Silent property is set to true by late binding. A document that is not
        /// an IOleServiceProvider, or a null result, makes this a no-op. The HRESULT from
        /// QueryService is not checked.
        /// </summary>
        public void SetSilent()
        {
            IOleServiceProvider isp = WebBrowser.Document as IOleServiceProvider;
            if (isp == null)
                return;
            Guid sid = new Guid("0002DF05-0000-0000-C000-000000000046");
            Guid iid = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");
            object browser;
            isp.QueryService(ref sid, ref iid, out browser);

            browser?.GetType().InvokeMember("Silent",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, browser, new object[] { true });
        }

        /// <summary>
        /// COM view of the document's service provider interface. PreserveSig hands back the
        /// HRESULT as the int result instead of throwing.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
    }
}
