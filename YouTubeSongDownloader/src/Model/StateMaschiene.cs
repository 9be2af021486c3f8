/*
 * Configures an Appccelerate state machine for the application's navigation on top of
 * BaseStateMaschiene. FsmLinkStates nests the states into a hierarchy, and FsmSetupTransitions
 * defines the events that move between them. The album search is a linear chain of views, driven
 * by the base Succeeded and Back events and ending in Downloads. Leaving Song or Album clears the
 * shared download list held by MainViewModel.Instance.
 */
using KKCore.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.Model
{
    public class StateMaschiene : BaseStateMaschiene
    {
        public enum Event
        {
            OpenOverview,
            SearchSong,
            SearchAlbum,
            SearchUrl,
            OpenDownloads,
            OpenVideoPlayer
        }

        public enum State
        {
            Search,
            Overview,
            Song,
            Album,
            AlbumResult,
            AlbumResultFull,
            AlbumResultSmall,
            AlbumDetail,
            AlbumSongs,
            AlbumSongsSmall,
            AlbumSongsFull,
            Url,
            Downloads,
            VideoPlayer
        }

        /// <summary>
        /// Nesting: WindowsOpen holds Search, Downloads and VideoPlayer. Search holds Overview,
        /// Song, Album and Url. Album holds AlbumResult, AlbumDetail and AlbumSongs, and the result
        /// and song views each have a Full and a Small substate.
        /// </summary>
        protected override void FsmLinkStates()
        {
            // Every level uses deep history, so re-entering a superstate resumes the innermost
            // state that was active when it was left, rather than its initial substate.
            Fsm.DefineHierarchyOn(BaseState.WindowsOpen)
                .WithHistoryType(Appccelerate.StateMachine.HistoryType.Deep)
                .WithInitialSubState(State.Search)
                .WithSubState(State.Downloads)
                .WithSubState(State.VideoPlayer);

            Fsm.DefineHierarchyOn(State.Search)
                .WithHistoryType(Appccelerate.StateMachine.HistoryType.Deep)
                .WithInitialSubState(State.Overview)
                .WithSubState(State.Song)
                .WithSubState(State.Album)
                .WithSubState(State.Url);

            Fsm.DefineHierarchyOn(State.Album)
                .WithHistoryType(Appccelerate.StateMachine.HistoryType.Deep)
                .WithInitialSubState(State.AlbumResult)
                .WithSubState(State.AlbumDetail)
                .WithSubState(State.AlbumSongs);

            Fsm.DefineHierarchyOn(State.AlbumResult)
                .WithHistoryType(Appccelerate.StateMachine.HistoryType.Deep)
                .WithInitialSubState(State.AlbumResultFull)
                .WithSubState(State.AlbumResultSmall);

            Fsm.DefineHierarchyOn(State.AlbumSongs)
                .WithHistoryType(Appccelerate.StateMachine.HistoryType.Deep)
                .WithInitialSubState(State.AlbumSongsSmall)
                .WithSubState(State.AlbumSongsFull);
        }

        private void ResetSelectedSongs()
        {
            MainViewModel.Instance.DownloadModel.DownloadList.Clear();
        }

        protected override void FsmSetupTransitions()
        {
            // When received in Idle, each open or search event jumps straight to its target state.
            Fsm.In(BaseState.Idle)
                .On(Event.OpenDownloads).Goto(State.Downloads)
                .On(Event.OpenOverview).Goto(State.Overview)
                .On(Event.SearchSong).Goto(State.Song)
                .On(Event.SearchUrl).Goto(State.Url)
                .On(Event.SearchAlbum).Goto(State.Album)
                .On(Event.OpenVideoPlayer).Goto(State.VideoPlayer);

            // An exit action runs whenever its state is left, also when leaving from a nested
            // substate, so moving from AlbumSongsFull to Downloads clears the list as well.
            Fsm.In(State.Album).ExecuteOnExit(ResetSelectedSongs);
            Fsm.In(State.Song).ExecuteOnExit(ResetSelectedSongs);

            // No album substate handles SearchAlbum, so raising it anywhere inside Album restarts
            // at AlbumResultFull.
            Fsm.In(State.Album)
                .On(Event.SearchAlbum).Goto(State.AlbumResultFull);

            Fsm.In(State.AlbumResultFull)
                .On(BaseEvent.Succeeded).Goto(State.AlbumResultSmall);
            Fsm.In(State.AlbumResultSmall)
                .On(BaseEvent.Back).Goto(State.AlbumResultFull)
                .On(BaseEvent.Succeeded).Goto(State.AlbumDetail);

            // Succeeded targets the AlbumSongs superstate, so deep history returns to the songs
            // view last used there; on the first visit that is AlbumSongsSmall.
            Fsm.In(State.AlbumDetail)
                .On(BaseEvent.Back).Goto(State.AlbumResultSmall)
                .On(BaseEvent.Succeeded).Goto(State.AlbumSongs);

            Fsm.In(State.AlbumSongsSmall)
                .On(BaseEvent.Back).Goto(State.AlbumDetail)
                .On(BaseEvent.Succeeded).Goto(State.AlbumSongsFull);
            // Succeeded leaves the album chain for Downloads, and Album's exit action runs on the
            // way.
            Fsm.In(State.AlbumSongsFull)
                .On(BaseEvent.Back).Goto(State.AlbumSongsSmall)
                .On(BaseEvent.Succeeded).Goto(State.Downloads);
        }
    }
}
