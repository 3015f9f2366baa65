// Stand-in for Photon PUN's PhotonNetwork (Photon's servers are not available here): one local client
// against a stand-in server in this process. A request changes the server's rooms at once; the answer
// (callbacks, RPCs sent AllViaServer) reaches the client on a later frame, dispatched by a FrameLoop
// tick, as over a network. OfflineMode is PUN's: a local room, joined at once, always master.
// Simulate*/ResetStandIn are stand-in-only, for the host and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        static bool offline;
        static Room room;

        public static ServerSettings PhotonServerSettings { get; private set; } = new ServerSettings();
        public static Player LocalPlayer { get; private set; } = new Player("", true);
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsConnected { get; private set; }
        public static Room CurrentRoom => room;
        public static Player[] PlayerList => room == null ? new Player[0] : room.players.OrderBy(p => p.ActorNumber).ToArray();
        public static Player MasterClient => offline ? LocalPlayer : room?.players.FirstOrDefault(p => p.ActorNumber == room.masterActor);
        public static bool IsMasterClient => offline || (room != null && room.masterActor == LocalPlayer.ActorNumber);
        /// <summary>Milliseconds of the game clock (Time.time).</summary>
        public static int ServerTimestamp => (int)Math.Round(Time.time * 1000.0);

        /// <summary>true: connected offline at once, OnConnectedToMaster on a later frame. false: leaves it.</summary>
        public static bool OfflineMode
        {
            get => offline;
            set
            {
                if (value == offline) return;
                if (value && IsConnected) { Debug.LogError("[photon] can't start offline mode while connected"); return; }
                offline = value;
                room = null;
                IsConnected = value;
                if (value) Later(c => c.OnConnectedToMaster());
            }
        }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) { Debug.LogWarning("[photon] ConnectUsingSettings: already connected"); return false; }
            IsConnected = true;
            Later(c => c.OnConnectedToMaster());
            return true;
        }

        /// <summary>Joins an open room with space, the expected properties and MaxPlayers (unless 0).</summary>
        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            if (!CanJoin(nameof(JoinRandomRoom))) return false;
            if (offline) { Join(new Room("offline room", expectedMaxPlayers, expectedCustomRoomProperties)); return true; }
            var found = StandInServer.Rooms.FirstOrDefault(r => r.IsOpen && r.HasSpace
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(kv => Equals(r.CustomProperties[kv.Key], kv.Value))));
            if (found != null) Join(found);
            else Later(c => c.OnJoinRandomFailed(32760, "No match found"));
            return true;
        }

        /// <summary>A new room (name null: a generated one) with the local player as actor 1 and master.</summary>
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!CanJoin(nameof(CreateRoom))) return false;
            roomOptions ??= new RoomOptions();
            var r = new Room(roomName ?? Guid.NewGuid().ToString("N"), roomOptions.MaxPlayers, roomOptions.CustomRoomProperties);
            if (!offline)
            {
                if (StandInServer.Rooms.Any(x => x.Name == r.Name)) { Debug.LogError($"[photon] CreateRoom: room '{r.Name}' exists"); return false; }
                StandInServer.Rooms.Add(r);
            }
            Join(r);
            return true;
        }

        /// <summary>Leaves the room and the connection (or offline mode); OnDisconnected on a later frame.</summary>
        public static void Disconnect() => Drop(DisconnectCause.DisconnectByClientLogic);

        static void Later(Action<MonoBehaviourPunCallbacks> call) => StandInServer.Send(() => StandInServer.Callback(call));

        static bool CanJoin(string op)
        {
            if (!IsConnected) { Debug.LogError($"[photon] {op}: not connected"); return false; }
            if (room != null) { Debug.LogError($"[photon] {op}: already in a room"); return false; }
            return true;
        }

        static void Join(Room r)
        {
            LocalPlayer.ActorNumber = ++r.lastActor;
            r.players.Add(LocalPlayer);
            if (r.masterActor == 0) r.masterActor = LocalPlayer.ActorNumber;
            room = r;
            if (offline) StandInServer.Callback(c => c.OnJoinedRoom());
            else Later(c => c.OnJoinedRoom());
        }

        static void Drop(DisconnectCause cause)
        {
            if (!IsConnected) return;
            if (room != null && !offline)
            {
                room.players.Remove(LocalPlayer);
                if (room.players.Count == 0) StandInServer.Rooms.Remove(room);
                else if (room.masterActor == LocalPlayer.ActorNumber) room.masterActor = room.players.Min(p => p.ActorNumber);
            }
            room = null;
            offline = false;
            IsConnected = false;
            StandInServer.ClearQueue(); // nothing more arrives from the server
            Later(c => c.OnDisconnected(cause));
        }

        // ---- stand-in only: for the host and tests ----

        /// <summary>Stand-in only: another player enters the online room (next actor number);
        /// OnPlayerEnteredRoom on a later frame. Null if the room is closed or full.</summary>
        public static Player SimulateRemotePlayerJoin(string nickName)
        {
            if (room == null || offline) { Debug.LogWarning($"[photon] {nickName} can't join: no online room"); return null; }
            if (!room.IsOpen || !room.HasSpace) { Debug.LogWarning($"[photon] {nickName} can't join: room closed or full"); return null; }
            var p = new Player(nickName, false) { ActorNumber = ++room.lastActor };
            room.players.Add(p);
            Later(c => c.OnPlayerEnteredRoom(p));
            return p;
        }

        /// <summary>Stand-in only: the connection drops; OnDisconnected(ServerTimeout) on a later frame.</summary>
        public static void SimulateConnectionDrop()
        {
            if (offline) { Debug.LogWarning("[photon] offline mode has no connection to drop"); return; }
            Drop(DisconnectCause.ServerTimeout);
        }

        /// <summary>Stand-in only: forgets rooms, messages, settings, nickname. Call with FrameLoop.Reset.</summary>
        public static void ResetStandIn()
        {
            offline = false;
            room = null;
            IsConnected = false;
            LocalPlayer = new Player("", true);
            PhotonServerSettings = new ServerSettings();
            StandInServer.Reset();
        }
    }

    /// <summary>The server's rooms and its queue to the client: sent in frame N, handled from N+1, in order.</summary>
    internal static class StandInServer
    {
        internal static readonly List<Room> Rooms = new List<Room>();
        static readonly List<(int frame, Action handle)> queue = new List<(int, Action)>();
        static bool ticking;
        static int generation;

        internal static void Send(Action handle)
        {
            queue.Add((Time.frameCount, handle));
            if (ticking) return;
            ticking = true;
            int gen = ++generation;
            FrameLoop.AddTick(() => Tick(gen));
        }

        static bool Tick(int gen)
        {
            if (gen != generation) return false;
            while (queue.Count > 0 && queue[0].frame < Time.frameCount && gen == generation)
            {
                var handle = queue[0].handle;
                queue.RemoveAt(0);
                try { handle(); } catch (Exception e) { FrameLoop.Report(e); }
            }
            if (gen != generation) return false;
            if (queue.Count == 0) ticking = false;
            return ticking;
        }

        internal static void ClearQueue() => queue.Clear();

        internal static void Reset()
        {
            Rooms.Clear();
            queue.Clear();
            ticking = false;
            generation++;
        }

        /// <summary>Every live enabled MonoBehaviourPunCallbacks, creation order; a throw doesn't stop the rest.</summary>
        internal static void Callback(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (c != null && c.isActiveAndEnabled)
                    try { call(c); } catch (Exception e) { FrameLoop.Report(e); }
        }
    }
}
