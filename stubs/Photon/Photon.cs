// Stand-in for Photon PUN classic (1.6x names). A game's server is not rebuilt: connecting and the
// lobby succeed, a random join fails and the room is created with this player alone, so matching
// waits for an opponent until the host lets one join (RaisePlayerConnected); the opponent sends
// nothing and plays no moves. Joining a named room fails. RPCs and scene-object
// instantiation for this client run locally. Callbacks reach the scripts on a later frame, as PUN
// sends them (to every active MonoBehaviour, by method name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }
}

public enum PeerState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver,
    ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver, QueuedComingFromGameserver,
    Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;
    public bool isLocal { get; internal set; }
    public bool isMasterClient => PhotonNetwork.masterClient == this;
    public ExitGames.Client.Photon.Hashtable customProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// Properties change at once and no OnPhotonPlayerPropertiesChanged callback follows, unlike
    /// PUN, which sends the change through the server and then raises that callback.
    /// </summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable props) { foreach (var p in props) customProperties[p.Key] = p.Value; }
    public override string ToString() => $"#{ID:00} '{name}'";
}

public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true, isOpen = true;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
    public string Name = "";
    public static readonly TypedLobby Default = new TypedLobby();
}

public class Room
{
    public string name { get; internal set; }
    public int maxPlayers { get; internal set; }
    public bool open = true, visible = true;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public int playerCount => players.Count;
    public ExitGames.Client.Photon.Hashtable customProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// As with players, no OnPhotonCustomRoomPropertiesChanged callback follows; PUN raises it once
    /// the server confirms the change.
    /// </summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable props) { foreach (var p in props.ToArray()) customProperties[p.Key] = p.Value; }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public double timestamp;
    public PhotonView photonView;
}

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int read;
    public PhotonStream(bool write) { isWriting = write; }
    public bool isWriting { get; }
    public bool isReading => !isWriting;
    public int Count => data.Count;
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => data[read++];
    public void Serialize<T>(ref T value) { if (isWriting) SendNext(value); else value = (T)ReceiveNext(); }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public ViewSynchronization synchronization;
    public List<Component> ObservedComponents = new List<Component>();
    public object[] instantiationData { get; internal set; }
    public PhotonPlayer owner => PhotonNetwork.room?.players.FirstOrDefault(p => p.ID == ownerId) ?? PhotonNetwork.player;
    /// <summary>Offline every view is this client's; in a room, the owner's (a scene object's is the master's).</summary>
    public bool isMine => !PhotonNetwork.inRoom || ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient);
    public static PhotonView Get(Component c) => c.GetComponent<PhotonView>();
    public static PhotonView Get(GameObject go) => go.GetComponent<PhotonView>();
    public void TransferOwnership(PhotonPlayer player) => TransferOwnership(player.ID);
    public void TransferOwnership(int playerId) => ownerId = playerId;

    /// <summary>Runs the [PunRPC] method on this client's object when the targets include it; no other client exists.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool here = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom);
        if (!here) return;
        bool found = false;
        foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
            for (var t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && x.GetCustomAttribute<PunRPC>() != null);
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                // Missing arguments get the parameter's default or null and extra ones are
                // dropped, so the method runs even on a count mismatch, where PUN logs an error
                // and calls nothing.
                var args = ps.Select((p, i) => i < parameters.Length ? parameters[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                try { var r = m.Invoke(mb, args); if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e); }
                catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
                break;
            }
        if (!found) Debug.LogError($"PhotonView with ID {viewID} has no method \"{methodName}\" marked with the [PunRPC](C#) attribute!");
    }
}

public static class GameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
}

public static class PhotonNetwork
{
    static readonly List<Action> pending = new List<Action>();
    static int nextViewId = 1000;
    public static PeerState connectionStateDetailed { get; private set; } = PeerState.PeerCreated;
    public static bool autoJoinLobby = true, automaticallySyncScene, offlineMode;
    public static int sendRate = 20, sendRateOnSerialize = 10;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer { ID = -1, isLocal = true };
    public static string playerName { get => player.name; set => player.name = value; }
    public static Room room { get; private set; }
    public static bool connected => connectionStateDetailed != PeerState.PeerCreated && connectionStateDetailed != PeerState.Disconnected;
    public static bool insideLobby => connectionStateDetailed == PeerState.JoinedLobby;
    public static bool inRoom => room != null && connectionStateDetailed == PeerState.Joined;
    public static PhotonPlayer masterClient => room?.players.FirstOrDefault();
    public static bool isMasterClient => inRoom && masterClient == player;
    public static PhotonPlayer[] playerList => room?.players.ToArray() ?? new[] { player };
    public static PhotonPlayer[] otherPlayers => room?.players.Where(p => p != player).ToArray() ?? new PhotonPlayer[0];

    static PhotonNetwork()
    {
        Player.Tick += Dispatch;
        Player.Cleared += () => { pending.Clear(); room = null; connectionStateDetailed = PeerState.PeerCreated; player = new PhotonPlayer { ID = -1, isLocal = true }; };
    }

    static void Later(Action a) => pending.Add(a);
    static void Dispatch()
    {
        var now = pending.ToArray();
        pending.Clear();
        foreach (var a in now) a();
    }

    /// <summary>Sends a PUN callback to every active MonoBehaviour that has a method of that name.</summary>
    static void Callback(string name, params object[] args)
    {
        Debug.Log("Photon: " + name);
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            var seen = new List<MethodInfo>();
            for (var t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name))
                {
                    if (seen.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                    seen.Add(m);
                    var ps = m.GetParameters();
                    try { m.Invoke(mb, ps.Length == 0 ? null : args.Take(ps.Length).ToArray()); }
                    catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
                }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connectionStateDetailed = PeerState.ConnectingToMasterserver;
        Later(() =>
        {
            connectionStateDetailed = PeerState.ConnectedToMaster;
            // OnConnectedToMaster is sent even with autoJoinLobby set, whereas PUN sends it only
            // with autoJoinLobby off and otherwise goes straight on to OnJoinedLobby;
            // OnConnectedToPhoton is never sent here.
            Callback("OnConnectedToMaster");
            if (autoJoinLobby) JoinLobby();
        });
        return true;
    }
    public static bool JoinLobby()
    {
        Later(() => { connectionStateDetailed = PeerState.JoinedLobby; Callback("OnJoinedLobby"); });
        return true;
    }
    public static bool LeaveLobby()
    {
        if (connectionStateDetailed == PeerState.JoinedLobby) { connectionStateDetailed = PeerState.ConnectedToMaster; Later(() => Callback("OnLeftLobby")); }
        return true;
    }
    /// <summary>No other player has a room open: a random join always fails.</summary>
    public static bool JoinRandomRoom()
    {
        Later(() => Callback("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } }));
        return true;
    }
    public static bool JoinRoom(string roomName)
    {
        Later(() => Callback("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32758, "Game does not exist" } }));
        return true;
    }
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        // There is no connection check, so the room is created from any state, even before
        // ConnectUsingSettings; PUN returns false there instead.
        connectionStateDetailed = PeerState.Joining;
        Later(() =>
        {
            player.ID = 1;
            room = new Room { name = roomName ?? Guid.NewGuid().ToString(), maxPlayers = options?.maxPlayers ?? 0 };
            if (options?.customRoomProperties != null) room.SetCustomProperties(options.customRoomProperties);
            room.players.Add(player);
            connectionStateDetailed = PeerState.Joined;
            Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
        });
        return true;
    }
    /// <summary>What the server does when another device joins the open room: a player with the name (and a
    /// "user_id", as that device's RandomMatchingScene sets one) enters, and OnPhotonPlayerConnected follows.</summary>
    public static void RaisePlayerConnected(string name)
    {
        if (!inRoom || room.maxPlayers != 0 && room.playerCount >= room.maxPlayers) return;
        var other = new PhotonPlayer { ID = room.players.Max(p => p.ID) + 1, name = name };
        other.customProperties["user_id"] = other.ID;
        room.players.Add(other);
        Later(() => Callback("OnPhotonPlayerConnected", other));
    }
    public static bool LeaveRoom()
    {
        if (room == null) return false;
        room = null;
        connectionStateDetailed = PeerState.ConnectedToMaster;
        Later(() => Callback("OnLeftRoom"));
        return true;
    }
    public static void Disconnect()
    {
        if (connectionStateDetailed == PeerState.PeerCreated) return;
        bool wasInRoom = room != null;
        room = null;
        player.ID = -1;
        connectionStateDetailed = PeerState.PeerCreated;
        Later(() => { if (wasInRoom) Callback("OnLeftRoom"); Callback("OnDisconnectedFromPhoton"); });
    }
    public static void SetPlayerCustomProperties(ExitGames.Client.Photon.Hashtable props) => player.SetCustomProperties(props);
    public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

    /// <summary>Instantiates a Resources prefab for this client, with a PhotonView carrying the data.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        // This runs in or out of a room and for any client, while PUN returns null unless the
        // client is in a room and, for scene objects, is the master client.
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName); return null; }
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        var view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
        // View IDs come from one counter for all objects, whereas PUN gives each player its own
        // block of IDs, with scene objects in block 0.
        view.viewID = nextViewId++;
        view.instantiationData = data;
        return go;
    }
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        var go = InstantiateSceneObject(prefabName, position, rotation, group, data);
        if (go != null) go.GetComponent<PhotonView>().ownerId = player.ID;
        return go;
    }
    public static void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);
    public static void Destroy(PhotonView view) => UnityEngine.Object.Destroy(view.gameObject);
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => PhotonView.Get(this);
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
    }
}
