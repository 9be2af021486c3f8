using System;

namespace YouTubeSongDownloader.Annotations
{
    /// <summary>
    /// Marks a method that raises INotifyPropertyChanged.PropertyChanged for the property whose
    /// name it is given (a hint for code analysis; it changes nothing at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
