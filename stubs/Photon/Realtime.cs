// Stand-in for Photon Realtime's Player, Room, RoomOptions, DisconnectCause and AppSettings (Photon's
// servers are not available here). Rooms live in the in-process stand-in server (PhotonNetwork.cs);
// the one local client shares the Room objects with it.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        internal Player(string nickName, bool isLocal) { NickName = nickName; IsLocal = isLocal; }
        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; internal set; }
        public bool IsLocal { get; }
        public bool IsMasterClient => PhotonNetwork.MasterClient == this;
    }

    public class Room
    {
        internal readonly List<Player> players = new List<Player>();
        internal int lastActor, masterActor;

        internal Room(string name, byte maxPlayers, Hashtable props)
        {
            Name = name;
            MaxPlayers = maxPlayers;
            if (props != null) SetCustomProperties(props);
        }

        public string Name { get; }
        public bool IsOpen { get; set; } = true;
        /// <summary>0 means no limit.</summary>
        public byte MaxPlayers { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        internal bool HasSpace => MaxPlayers == 0 || players.Count < MaxPlayers;

        /// <summary>Merges into the room's properties (a null value removes the key); visible at once.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var kv in propertiesToSet)
                if (kv.Value == null) CustomProperties.Remove(kv.Key);
                else CustomProperties[kv.Key] = kv.Value;
            return true;
        }
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public enum DisconnectCause { DisconnectByClientLogic, ServerTimeout }

    public class AppSettings
    {
        public string AppIdChat, AppVersion, FixedRegion, Server;
        public int Port;
        public bool EnableProtocolFallback = true;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;
        public bool IsBestRegion => string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => string.IsNullOrEmpty(Server);
    }
}
