// Stand-in for Photon's ExitGames.Client.Photon types (Photon's servers and libraries are not available
// here): Hashtable (a Dictionary whose indexer gives null for a missing key) and the two enums that
// AppSettings/ChatAppSettings carry.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }

    public enum ConnectionProtocol : byte { Udp, Tcp, WebSocket, WebSocketSecure }

    public enum DebugLevel : byte { OFF, ERROR, WARNING, INFO, ALL }
}

namespace Photon.Pun.UtilityScripts
{
    // StartSet imports this namespace; nothing in it is used. A type makes the namespace exist.
    internal static class UtilityScriptsNamespace { }
}
