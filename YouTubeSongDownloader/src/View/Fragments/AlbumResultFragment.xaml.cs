/*
 * Code-behind that slides in the album result container the first time the bound search view
 * model's Releases collection changes while non-empty, and advances the app's state machine when a
 * release is selected. On each data context change, it hides the container and detaches from the
 * old model's Releases, then attaches to the new model's Releases. The collection handler detaches
 * itself before animating, so the slide-in plays once per attached model. The handler does not run
 * again until a new data context is set.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using KKCore.Model;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Fragments
{
    public partial class AlbumResultFragment
    {
        /// <summary>
        /// Holds the most recent non-null data context; a later change to null does not clear it.
        /// </summary>
        private AlbumSearchViewModel _model;

        public AlbumResultFragment()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var oldValue = dependencyPropertyChangedEventArgs.OldValue;

            if (oldValue != null)
            {
                // Hiding here means a fragment reused for a new search starts with the container
                // hidden.
                AlbumResultSlideInTabView.HideContent(AlbumResultContainer);
                ((AlbumSearchViewModel)oldValue).Releases.CollectionChanged -= ReleasesOnCollectionChanged;
            }

            var newValue = dependencyPropertyChangedEventArgs.NewValue;

            if (newValue != null)
            {
                _model = (AlbumSearchViewModel)newValue;
                _model.Releases.CollectionChanged += ReleasesOnCollectionChanged;
            }
        }

        private void ReleasesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            var releases = (ObservableCollection<AlbumSearchReleaseViewModel>)sender;

            // An event that leaves the collection empty, such as a clear, is ignored and the
            // subscription is kept, so a later add can still trigger the reveal.
            if (releases.Count == 0)
            {
                return;
            }

            // Detaching first stops later additions from replaying the slide-in animation.
            releases.CollectionChanged -= ReleasesOnCollectionChanged;

            ViewHelper.ExecuteOnGuiThread(() =>
            {
                AlbumResultSlideInTabView.ShowContent(AlbumResultContainer, 0.3);
            });
        }

        /// <summary>
        /// Any selection while in AlbumResultFull moves the state machine on to AlbumResultSmall,
        /// which shows the release's tracks; in other states nothing happens.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(Model.StateMaschiene.State.AlbumResultFull))
            {
                MainViewModel.Instance.FiniteStateMaschiene.FireEvent(BaseEvent.Succeeded);
            }
        }
    }
}
