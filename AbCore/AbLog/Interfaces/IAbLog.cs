using System;

namespace AbLog.Interfaces
{
    /// <summary>
    /// A leveled log: each call writes one entry with its level.
    /// </summary>
    public interface IAbLog
    {
        void Debug(string message);

        void Info(string message);

        void Error(string message);

        void Error(string message, Exception exception);

        void Fatal(string message);
    }
}
