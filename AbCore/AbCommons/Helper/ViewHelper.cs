using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace AbCommons.Helper
{
    /// <summary>
    /// Runs work on the GUI thread of the WPF application and reads its resources. Without a WPF
    /// application (e.g. a test or a host without WPF) the work runs on the caller's thread and a
    /// resource key stands for its text. The WPF calls sit in methods of their own, so the other
    /// methods also run where the WPF assemblies are missing.
    /// </summary>
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the GUI thread and returns when it is done; inline if the caller is
        /// on the GUI thread.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            if (HasApplication())
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Runs the action on the GUI thread; the task completes when it is done.
        /// </summary>
        public static Task AwaitExecuteOnGuiThread(Action action)
        {
            if (HasApplication())
            {
                return InvokeAsync(action);
            }
            action();
            return Task.FromResult(true);
        }

        /// <summary>
        /// The string resource of the key from the application's resources, or the key if there
        /// is none.
        /// </summary>
        public static string GetLanguageResourceString(string key)
        {
            string text = null;
            if (HasApplication())
            {
                Invoke(() => text = FindResource(key) as string);
            }
            return text ?? key;
        }

        /// <summary>
        /// Makes the bound commands ask again whether they can execute.
        /// </summary>
        public static void InvalidateCommands()
        {
            if (HasApplication())
            {
                Invoke(RequeryCommands);
            }
        }

        private static bool HasApplication()
        {
            try
            {
                return ApplicationExists();
            }
            catch (FileNotFoundException)
            {
                // The WPF assemblies are missing: there is no application.
                return false;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplicationExists()
        {
            return Application.Current != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Invoke(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task InvokeAsync(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
                return Task.FromResult(true);
            }
            return dispatcher.InvokeAsync(action).Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RequeryCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object FindResource(string key)
        {
            return Application.Current.TryFindResource(key);
        }
    }
}
