// Replacement for the XDMessaging library (not served), written from its callers: the IOStream
// transport only. A channel is a folder under the temp folder; a broadcast is a file in it, and a
// listener polls the folders of its channels, so messages cross processes of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using XDMessaging.Entities.Listeners;

namespace XDMessaging.Entities.Listeners
{
    /// <summary>
    /// Carries messages between processes on one machine through files: SendToChannel writes each
    /// message as "&lt;19-digit UTC ticks&gt;_&lt;guid&gt;" to a .tmp file in the channel's temp
    /// folder, renames it to .msg, then deletes .msg files older than a minute. Each listener polls
    /// every 50 ms on a timer thread, skipping a tick while a poll is still running. It raises
    /// MessageReceived, in name order (which is time order, thanks to the padded ticks), for .msg
    /// files not seen before and no older than the channel's registration. A file that fails to
    /// read is retried on the next poll.
    /// </summary>
    public delegate void XDMessageHandler(object sender, XDMessageEventArgs e);
}

namespace XDMessaging
{
    /// <summary>
    /// Entry point: hands out listeners and broadcasters through RegisterWithClient.
    /// </summary>
    public class XDMessagingClient
    {
        public XDMessagingClient()
        {
            Listeners = new Listeners();
            Broadcasters = new Broadcasters();
        }

        public Listeners Listeners { get; private set; }

        public Broadcasters Broadcasters { get; private set; }
    }

    public class Listeners
    {
    }

    public class Broadcasters
    {
    }

    public static class RegisterWithClient
    {
        public static IXDListener GetIoStreamListener(this Listeners listeners)
        {
            return new IoStreamListener();
        }

        public static IXDBroadcaster GetIoStreamBroadcaster(this Broadcasters broadcasters)
        {
            return new IoStreamBroadcaster();
        }
    }

    public interface IXDListener
    {
        event XDMessageHandler MessageReceived;

        void RegisterChannel(string channelName);
    }

    public interface IXDBroadcaster
    {
        void SendToChannel(string channelName, string message);
    }

    public class DataGram
    {
        public DataGram(string channel, string message)
        {
            Channel = channel;
            Message = message;
        }

        public string Channel { get; private set; }

        public string Message { get; private set; }
    }

    public class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram dataGram)
        {
            DataGram = dataGram;
        }

        public DataGram DataGram { get; private set; }
    }

    /// <summary>
    /// The folders the channels use; a message file is named "&lt;UTC ticks&gt;_&lt;guid&gt;.msg".
    /// </summary>
    internal static class IoStreamChannels
    {
        internal const string Extension = ".msg";

        internal static string GetFolder(string channelName)
        {
            string folder = Path.Combine(Path.GetTempPath(), "XDMessaging", channelName);
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static long GetTicks(string file)
        {
            long ticks;
            return long.TryParse(Path.GetFileName(file).Split('_')[0], out ticks) ? ticks : 0;
        }
    }

    internal class IoStreamBroadcaster : IXDBroadcaster
    {
        private static readonly TimeSpan MessageLifetime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Writes the message under a temporary name and then renames it, so a listener never
        /// reads half a message; messages older than a minute are removed.
        /// </summary>
        public void SendToChannel(string channelName, string message)
        {
            string folder = IoStreamChannels.GetFolder(channelName);
            string name = DateTime.UtcNow.Ticks.ToString("D19") + "_" + Guid.NewGuid().ToString("N");
            string temporary = Path.Combine(folder, name + ".tmp");
            File.WriteAllText(temporary, message, Encoding.UTF8);
            File.Move(temporary, Path.Combine(folder, name + IoStreamChannels.Extension));

            long expired = (DateTime.UtcNow - MessageLifetime).Ticks;
            foreach (string file in Directory.GetFiles(folder, "*" + IoStreamChannels.Extension).Where(f => IoStreamChannels.GetTicks(f) < expired))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    internal class IoStreamListener : IXDListener
    {
        private const int PollMilliseconds = 50;
        private readonly Dictionary<string, long> _channels = new Dictionary<string, long>();
        private readonly HashSet<string> _received = new HashSet<string>();
        private readonly Timer _timer;

        public IoStreamListener()
        {
            _timer = new Timer(Poll, null, PollMilliseconds, PollMilliseconds);
        }

        public event XDMessageHandler MessageReceived;

        /// <summary>
        /// From now on, messages sent on the channel are received; earlier ones are not.
        /// </summary>
        public void RegisterChannel(string channelName)
        {
            lock (_channels)
            {
                if (!_channels.ContainsKey(channelName))
                {
                    IoStreamChannels.GetFolder(channelName);
                    _channels[channelName] = DateTime.UtcNow.Ticks;
                }
            }
        }

        private void Poll(object state)
        {
            if (!Monitor.TryEnter(_received))
            {
                return;
            }

            try
            {
                KeyValuePair<string, long>[] channels;
                lock (_channels)
                {
                    channels = _channels.ToArray();
                }

                foreach (KeyValuePair<string, long> channel in channels)
                {
                    string[] files = Directory.GetFiles(IoStreamChannels.GetFolder(channel.Key), "*" + IoStreamChannels.Extension);
                    foreach (string file in files.Where(f => IoStreamChannels.GetTicks(f) >= channel.Value && !_received.Contains(f)).OrderBy(f => f))
                    {
                        string message;
                        try
                        {
                            message = File.ReadAllText(file, Encoding.UTF8);
                        }
                        catch (IOException)
                        {
                            continue;
                        }

                        _received.Add(file);
                        MessageReceived?.Invoke(this, new XDMessageEventArgs(new DataGram(channel.Key, message)));
                    }
                }
            }
            finally
            {
                Monitor.Exit(_received);
            }
        }
    }
}
