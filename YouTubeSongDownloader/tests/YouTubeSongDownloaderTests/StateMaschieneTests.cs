/*
 * Exercises StateMaschiene through FireEvent and IsInState, and the application's own navigation
 * through BaseCommands.FsmFireEventCommand, whose result shows in MainViewModel.Instance.AppState.
 * SetUp clears the singleton's download list and builds a fresh machine, so every test except the
 * command test starts at Overview with no ticked songs. The album tests step with Succeeded and
 * Back through a chain of album screens, check which super states count as active, and show that
 * re-entering Album resumes its last screen while the ticked songs are dropped only when Song or
 * Album is left.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AbCommons.Models;
using KKCore;
using KKCore.Model;
using KKCore.ViewModel.Commands;
using NUnit.Framework;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using static YouTubeSongDownloader.Model.StateMaschiene;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// Navigation through the application's state machine, as the navigation bar and the album
    /// screens fire it.
    /// </summary>
    [TestFixture]
    public class StateMaschieneTests
    {
        /// <summary>
        /// Rebuilt for every test; the command test does not use it and drives the application's
        /// machine instead.
        /// </summary>
        private StateMaschiene _fsm;

        [SetUp]
        public void SetUp()
        {
            AbstractApplication.Information = AbstractApplication.Information ?? new AppInformation { AppName = "YouTubeSongDownloaderTests" };
            // The view model is a singleton shared across tests, so ticked songs from earlier
            // tests would distort the list counts.
            MainViewModel.Instance.DownloadModel.DownloadList.Clear();
            _fsm = new StateMaschiene();
        }

        /// <summary>
        /// Fires one event and checks the new active leaf, naming the event in the failure message
        /// so a long chain shows which step failed; the arguments are object because State and
        /// BaseState values are mixed.
        /// </summary>
        private void Fire(object e, object expectedState)
        {
            _fsm.FireEvent((System.IComparable)e);
            Assert.AreEqual(expectedState, _fsm.CurrentState, "after " + e);
        }

        [Test]
        public void NavigationCommandReachesEveryScreenAndRaisesAppState()
        {
            var raised = new List<string>();
            // Collects the property names raised so each step can check that AppState was
            // announced.
            PropertyChangedEventHandler handler = (s, e) => raised.Add(e.PropertyName);
            MainViewModel.Instance.PropertyChanged += handler;
            try
            {
                // State and BaseState values are mixed here, hence object keys and values.
                var screens = new Dictionary<object, object>
                {
                    { Event.SearchSong, State.Song },
                    { Event.SearchUrl, State.Url },
                    { Event.OpenDownloads, State.Downloads },
                    { Event.OpenVideoPlayer, State.VideoPlayer },
                    { BaseEvent.OpenSettings, BaseState.Settings },
                    { Event.SearchAlbum, State.AlbumResultFull },
                    { Event.OpenOverview, State.Overview }
                };
                foreach (var screen in screens)
                {
                    // Cleared per screen so the check sees only this step's notifications.
                    raised.Clear();
                    BaseCommands.FsmFireEventCommand.Execute(screen.Key);
                    Assert.AreEqual(screen.Value, MainViewModel.Instance.AppState, "after " + screen.Key);
                    Assert.Contains("AppState", raised);
                }
            }
            finally
            {
                // The singleton outlives the test and would otherwise keep calling the handler and
                // holding its list.
                MainViewModel.Instance.PropertyChanged -= handler;
            }
        }

        [Test]
        public void AlbumChainStepsWithSucceededAndBack()
        {
            Assert.AreEqual(State.Overview, _fsm.CurrentState);
            Fire(Event.SearchAlbum, State.AlbumResultFull);
            // Succeeded moves one screen forward and Back one screen back along AlbumResultFull,
            // AlbumResultSmall, AlbumDetail, AlbumSongsSmall, AlbumSongsFull and finally
            // Downloads.
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);
            Fire(BaseEvent.Back, State.AlbumResultFull);
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);
            Fire(BaseEvent.Succeeded, State.AlbumDetail);
            Fire(BaseEvent.Back, State.AlbumResultSmall);
            Fire(BaseEvent.Succeeded, State.AlbumDetail);
            Fire(BaseEvent.Succeeded, State.AlbumSongsSmall);
            Fire(BaseEvent.Back, State.AlbumDetail);
            Fire(BaseEvent.Succeeded, State.AlbumSongsSmall);
            Fire(BaseEvent.Succeeded, State.AlbumSongsFull);
            Fire(BaseEvent.Back, State.AlbumSongsSmall);
            Fire(BaseEvent.Succeeded, State.AlbumSongsFull);
            Fire(BaseEvent.Succeeded, State.Downloads);
            // Events no active state handles change nothing.
            Fire(BaseEvent.Back, State.Downloads);
        }

        [Test]
        public void IsInStateHoldsForTheAncestorsOfTheActiveState()
        {
            Fire(Event.SearchAlbum, State.AlbumResultFull);
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);

            // The ancestors of AlbumResultSmall from its parent AlbumResult up to Idle; IsInState
            // walks upward from the active leaf.
            foreach (var state in new object[] { State.AlbumResult, State.Album, State.Search, BaseState.WindowsOpen, BaseState.Playback, BaseState.Main, BaseState.Idle })
            {
                Assert.IsTrue(_fsm.IsInState((System.IComparable)state), state.ToString());
            }
            // A sibling screen, a sibling branch under Album and an outside screen, none of them
            // on the active path.
            Assert.IsFalse(_fsm.IsInState(State.AlbumResultFull));
            Assert.IsFalse(_fsm.IsInState(State.AlbumSongs));
            Assert.IsFalse(_fsm.IsInState(State.Downloads));
        }

        [Test]
        public void AlbumResumesItsLastScreenButASearchInsideRestartsIt()
        {
            Fire(Event.SearchAlbum, State.AlbumResultFull);
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);
            Fire(BaseEvent.Succeeded, State.AlbumDetail);
            Fire(BaseEvent.Succeeded, State.AlbumSongsSmall);
            Fire(BaseEvent.Succeeded, State.AlbumSongsFull);

            Fire(Event.OpenDownloads, State.Downloads);
            // Coming from outside, SearchAlbum resumes Album at its last screen, AlbumSongsFull,
            // not at AlbumResultFull.
            Fire(Event.SearchAlbum, State.AlbumSongsFull);

            // Fired inside Album, the same event restarts at AlbumResultFull.
            Fire(Event.SearchAlbum, State.AlbumResultFull);
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);
            Fire(BaseEvent.Succeeded, State.AlbumDetail);
            // AlbumSongs resumes its Full view, which was active when it was left.
            Fire(BaseEvent.Succeeded, State.AlbumSongsFull);
        }

        [Test]
        public void LeavingSongOrAlbumClearsTheTickedSongs()
        {
            var list = MainViewModel.Instance.DownloadModel.DownloadList;

            Fire(Event.SearchSong, State.Song);
            // The object is not kept; ticking it is what adds it to DownloadList, as the later
            // count of 1 shows.
            new SongValueObject { IsChecked = true };
            Fire(Event.SearchUrl, State.Url);
            // Leaving Song for Url empties the list.
            Assert.IsEmpty(list);

            Fire(Event.SearchAlbum, State.AlbumResultFull);
            new SongValueObject { IsChecked = true };
            Fire(BaseEvent.Succeeded, State.AlbumResultSmall);
            // Restarting the album search stays inside Album, so the ticked song survives.
            Fire(Event.SearchAlbum, State.AlbumResultFull);
            Assert.AreEqual(1, list.Count, "moves inside Album keep the ticked songs");
            // Leaving Album for Overview empties the list.
            Fire(Event.OpenOverview, State.Overview);
            Assert.IsEmpty(list);
        }
    }
}
