// Stand-in for Photon Chat's ChatAppSettings and the chat demo's ChatGui (Photon's chat servers are not
// available here): the settings AppSettingsExtensions fills, and a ChatGui that only records and prints
// the channel it is asked to show.
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Chat
{
    public class ChatAppSettings
    {
        public string AppIdChat, AppVersion, FixedRegion, Server;
        public ushort Port;
        public bool EnableProtocolFallback;
        public ConnectionProtocol Protocol;
        public DebugLevel NetworkLogging;
    }
}

namespace Photon.Chat.Demo
{
    public class ChatGui : MonoBehaviour
    {
        /// <summary>The channel shown last (null before any).</summary>
        public string ShownChannel;

        public void ShowChannel(string channelName)
        {
            ShownChannel = channelName;
            Debug.Log($"[chat] showing channel {channelName}");
        }
    }
}
