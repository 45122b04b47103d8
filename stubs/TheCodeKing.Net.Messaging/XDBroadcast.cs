// Stand-in for TheCodeKing.Net.Messaging (not served by NuGet). Windows messaging between processes
// can't be had here, so each message sent to a channel is delivered as one line of the file
// <channel>.txt in the stand-ins' folder (environment variable SMARTRECOVERY_STUBS, default
// <temp>/SmartRecoveryStubs), where a listener or a test reads it.
using System;
using System.IO;

namespace TheCodeKing.Net.Messaging
{
    public enum XDTransportMode
    {
        WindowsMessaging
    }

    public interface IXDBroadcast
    {
        void SendToChannel(string channelName, string message);
    }

    public class XDBroadcast : IXDBroadcast
    {
        public static IXDBroadcast CreateBroadcast(XDTransportMode mode)
        {
            return new XDBroadcast();
        }

        public void SendToChannel(string channelName, string message)
        {
            string folder = Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS")
                ?? Path.Combine(Path.GetTempPath(), "SmartRecoveryStubs");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, channelName + ".txt"), message + Environment.NewLine);
        }
    }
}
