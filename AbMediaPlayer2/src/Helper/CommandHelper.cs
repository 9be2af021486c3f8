/*
 * Holds one shared instance of each application command, created when the class is first used, for
 * views to bind to. Fully qualified type names choose between the AbMediaPlayer2 and AbDefault
 * command namespaces, since both are imported.
 */
using AbDefault.ViewModel.Commands;


using AbMediaPlayer2.ViewModel.Commands;
using AbMediaPlayer2.ViewModel.ViewModels;

namespace AbMediaPlayer2.Helper
{
    public static class CommandHelper
    {
        public static readonly AbMediaPlayer2.ViewModel.Commands.CloseApplicationCommand CloseApplication = new AbMediaPlayer2.ViewModel.Commands.CloseApplicationCommand();
        public static readonly AbDefault.ViewModel.Commands.ShowApplicationCommand ShowApplication = new AbDefault.ViewModel.Commands.ShowApplicationCommand();
        public static readonly AbMediaPlayer2.ViewModel.Commands.MinimizeApplicationCommand MinimzeApplication = new AbMediaPlayer2.ViewModel.Commands.MinimizeApplicationCommand();
        public static readonly AbMediaPlayer2.ViewModel.Commands.ToggleApplicationSizeCommand ToggleApplication = new AbMediaPlayer2.ViewModel.Commands.ToggleApplicationSizeCommand();
    }
}
