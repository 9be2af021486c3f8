using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace AbCommons.Helper
{
    public static class DebugHelper
    {
        /// <summary>
        /// True while a designer (not the running program) shows the control.
        /// </summary>
        public static bool IsDesignTime()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        /// <summary>
        /// Lets the task run without awaiting it; a fault is written to the trace.
        /// </summary>
        public static void FireAndForget(Task task)
        {
            task.ContinueWith(t => Trace.TraceError(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
