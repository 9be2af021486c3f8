namespace KKCore.Model
{
    /// <summary>
    /// The states every application has. BaseStateMaschiene nests them as
    /// Idle { Main { Playback { WindowsOpen, Settings } }, TipScreen, Error, RegistrationScreen,
    /// RegistrationLoggedIn }; the application puts its own screens below WindowsOpen.
    /// </summary>
    public enum BaseState
    {
        /// <summary>The root state; the application's navigation transitions are defined on it.</summary>
        Idle,

        /// <summary>The main window with its screens.</summary>
        Main,

        /// <summary>The screens during which a started video keeps playing.</summary>
        Playback,

        /// <summary>The application's own screens.</summary>
        WindowsOpen,

        Settings,
        TipScreen,
        Error,
        RegistrationScreen,
        RegistrationLoggedIn
    }
}
