/*
 * Exception that carries a YoutubeDlError code; the message-only constructor records UnknownError,
 * and the code-only constructor keeps the base class's default message.
 */
using System;
namespace PrideTia.Model
{
    public class YoutubeDlException : Exception
    {
        public YouTubeDlWrapper.YoutubeDlError Error { get; private set; }

        public YoutubeDlException(YouTubeDlWrapper.YoutubeDlError error)
        {
            Error = error;
        }

        public YoutubeDlException(string msg): base(msg)
        {
            Error = YouTubeDlWrapper.YoutubeDlError.UnknownError;
        }
    }
}
