// Stand-in for Photon PUN's PhotonView, RpcTarget, [PunRPC] and MonoBehaviourPunCallbacks (Photon's
// servers are not available here). RPC calls the [PunRPC] method of that name on the view's object, on
// this one client: All at once, AllViaServer through the stand-in server on a later frame (offline: at
// once). Callbacks are raised by the stand-in server (PhotonNetwork.cs) on every live instance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All, AllViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public class PhotonView : MonoBehaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> rpcs = new Dictionary<(Type, string), MethodInfo[]>();

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            parameters ??= new object[0];
            if (target == RpcTarget.All || PhotonNetwork.OfflineMode) { Execute(methodName, parameters); return; }
            if (PhotonNetwork.CurrentRoom == null) { Debug.LogWarning($"[photon] RPC {methodName} outside a room: not sent"); return; }
            // Sent as data: arrays are copied, so later changes by the sender don't reach the receiver.
            var args = parameters.Select(a => a is Array arr ? arr.Clone() : a).ToArray();
            StandInServer.Send(() =>
            {
                if (this != null) Execute(methodName, args);
                else Debug.LogWarning($"[photon] RPC {methodName} for a destroyed view: dropped");
            });
        }

        void Execute(string methodName, object[] args)
        {
            bool found = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = RpcMethods(mb.GetType(), methodName).FirstOrDefault(x => Fits(x, args));
                if (m == null) continue;
                found = true;
                try { m.Invoke(mb, args); } catch (Exception e) { FrameLoop.Report(e); }
            }
            if (!found)
                FrameLoop.Report(new MissingMethodException($"[photon] no [PunRPC] {methodName}({string.Join(", ", args.Select(a => a?.GetType().Name ?? "null"))}) on '{name}'"));
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        // [PunRPC] methods of that name, any access level, most derived class first.
        static MethodInfo[] RpcMethods(Type t, string methodName)
        {
            if (rpcs.TryGetValue((t, methodName), out var ms)) return ms;
            var list = new List<MethodInfo>();
            for (var c = t; c != null && c != typeof(MonoBehaviour); c = c.BaseType)
                list.AddRange(c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true)));
            return rpcs[(t, methodName)] = list.ToArray();
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        PhotonView view;

        /// <summary>The PhotonView on this object, looked up on first use.</summary>
        public PhotonView photonView => view != null ? view : (view = GetComponent<PhotonView>());

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
