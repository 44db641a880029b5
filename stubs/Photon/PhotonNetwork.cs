// Stand-in for Photon PUN classic (PhotonNetwork): in-process, no network. Rooms live in a list in this process,
// the local client is the only real client; server answers and "via server" RPCs arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    private enum State { Disconnected, Connecting, ConnectedToMaster, Joining, Joined, Leaving }

    private static State state;
    private static Room currentRoom;
    private static List<Action> pending = new List<Action>();
    private static int epoch;
    private static PhotonHandler handler;
    private static readonly List<KeyValuePair<GameObject, int>> spawned = new List<KeyValuePair<GameObject, int>>();
    internal static readonly List<Room> rooms = new List<Room>();
    internal static int lastSceneViewId, lastInstantiatedId, lastPlayerId = 1, lastRoomNumber;

    public static string gameVersion { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, 1, "");

    public static bool connected { get { return state >= State.ConnectedToMaster; } }
    public static bool connecting { get { return state == State.Connecting; } }
    public static bool connectedAndReady { get { return state == State.ConnectedToMaster || state == State.Joined; } }
    public static bool inRoom { get { return state == State.Joined; } }
    public static Room room { get { return inRoom ? currentRoom : null; } }
    public static bool isMasterClient { get { return inRoom && currentRoom.masterClientId == player.ID; } }

    /// <summary>
    /// The game version is stored but never compared, so any client sees every room, whereas PUN
    /// keeps clients with different game versions apart; no server settings are read and no network
    /// connection is made.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != State.Disconnected)
        {
            Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already " + state);
            return false;
        }
        PhotonNetwork.gameVersion = gameVersion;
        state = State.Connecting;
        Queue(ReachMaster);
        return true;
    }

    public static void Disconnect()
    {
        if (state != State.Disconnected)
            Drop(null);
    }

    /// <summary>
    /// matchingType, sqlLobbyFilter and expectedUsers are ignored here; the first fitting room in
    /// creation order is joined.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!ReadyFor("JoinRandomRoom"))
            return false;
        state = State.Joining;
        Queue(() =>
        {
            Room found = rooms.Find(r => r.Matches(expectedCustomRoomProperties, expectedMaxPlayers, typedLobby));
            if (found != null)
            {
                Join(found);
                return;
            }
            state = State.ConnectedToMaster;
            Send(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" }));
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!ReadyFor("CreateRoom"))
            return false;
        state = State.Joining;
        Queue(() =>
        {
            string name = string.IsNullOrEmpty(roomName) ? "room-" + ++lastRoomNumber : roomName;
            if (rooms.Exists(r => r.name == name))
            {
                state = State.ConnectedToMaster;
                Send(b => b.OnPhotonCreateRoomFailed(new object[] { (short)32766, "A room named " + name + " exists" }));
                return;
            }
            Room created = new Room(name, roomOptions, typedLobby);
            rooms.Add(created);
            Join(created);
        });
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom: not in a room");
            return false;
        }
        state = State.Leaving;
        Queue(() =>
        {
            LeaveCurrentRoom();
            Send(b => b.OnLeftRoom());
            Queue(ReachMaster);
        });
        return true;
    }

    /// <summary>
    /// group and data are ignored, so spawned objects get no instantiation data, which PUN would
    /// hand them through their PhotonView.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        if (!inRoom)
        {
            Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": the client is not in a room");
            return null;
        }
        return Spawn(player, prefabName, position, rotation);
    }

    public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
    {
        if (!inRoom)
        {
            Debug.LogError("RPC " + methodName + " not sent: the client is not in a room");
            return;
        }
        object[] args = parameters ?? new object[0];
        // Others and OthersBuffered do nothing, as no other real client exists; MasterClient runs
        // only when this client is master and is otherwise dropped rather than sent; buffered RPCs
        // are not kept for players who join later.
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(view, methodName, player, args);
                break;
            case PhotonTargets.MasterClient:
                if (isMasterClient)
                    ExecuteRpc(view, methodName, player, args);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                Queue(() => ExecuteRpc(view, methodName, player, args));
                break;
        }
    }

    internal static PhotonPlayer NewRemotePlayer(string nickName, Hashtable properties)
    {
        PhotonPlayer remote = new PhotonPlayer(false, ++lastPlayerId, nickName);
        remote.SetCustomProperties(properties);
        return remote;
    }

    internal static void Send(Action<Photon.PunBehaviour> callback)
    {
        // Only active PunBehaviour components get callbacks here, whereas PUN by default also
        // calls methods of the same name on other MonoBehaviours.
        foreach (Photon.PunBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            if (behaviour == null)
                continue;
            try
            {
                callback(behaviour);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    internal static void Drop(DisconnectCause? cause)
    {
        bool wasInRoom = currentRoom != null;
        LeaveCurrentRoom();
        state = State.Disconnected;
        epoch++;
        Queue(() =>
        {
            if (wasInRoom)
                Send(b => b.OnLeftRoom());
            if (cause.HasValue)
                Send(b => b.OnConnectionFail(cause.Value));
            Send(b => b.OnDisconnectedFromPhoton());
        });
    }

    internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources");
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView view in views)
        {
            view.ownerId = owner.ID;
            view.viewID = owner.ID * 1000 + ++lastInstantiatedId;
        }
        spawned.Add(new KeyValuePair<GameObject, int>(go, owner.ID));
        PhotonMessageInfo info = new PhotonMessageInfo(owner, views.Length > 0 ? views[0] : null);
        foreach (UnityEngine.MonoBehaviour behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = FindMethod(behaviour.GetType(), "OnPhotonInstantiate", m => HasParameters(m, typeof(PhotonMessageInfo)));
            if (method != null)
                Invoke(method, behaviour, new object[] { info });
        }
        return go;
    }

    // Destroys the objects PhotonNetwork.Instantiate made for a player (all of them for ownerId 0), as PUN's cleanup does.
    internal static void DestroyObjectsOf(int ownerId)
    {
        foreach (var pair in spawned.Where(p => ownerId == 0 || p.Value == ownerId).ToList())
        {
            if (pair.Key != null)
                UnityEngine.Object.Destroy(pair.Key);
            spawned.Remove(pair);
        }
    }

    internal static void ExecuteRpc(PhotonView view, string methodName, PhotonPlayer sender, object[] args)
    {
        if (view == null)
            return;
        PhotonMessageInfo info = new PhotonMessageInfo(sender, view);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            object[] callArgs = null;
            MethodInfo method = FindMethod(behaviour.GetType(), methodName,
                m => m.IsDefined(typeof(PunRPC), true) && (callArgs = FitArguments(m.GetParameters(), args, info)) != null);
            if (method == null)
                continue;
            found = true;
            Invoke(method, behaviour, callArgs);
        }
        if (!found)
            Debug.LogError("PhotonView " + view.viewID + " has no [PunRPC] method " + methodName + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
    }

    internal static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
    {
        PhotonMessageInfo info = new PhotonMessageInfo(sender, view);
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = FindMethod(behaviour.GetType(), "OnPhotonSerializeView", m => HasParameters(m, typeof(PhotonStream), typeof(PhotonMessageInfo)));
            if (method != null)
                Invoke(method, behaviour, new object[] { stream, info });
        }
    }

    internal static void Dispatch()
    {
        List<Action> now = pending;
        pending = new List<Action>();
        foreach (Action action in now)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        if (!inRoom)
            return;
        // Owned views are serialized every frame rather than at PUN's send rate, into a stream
        // that is then dropped, so nothing written in OnPhotonSerializeView reaches anyone.
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.enabled && view.isMine)
                Serialize(view, new PhotonStream(true, null), player);
        }
    }

    internal static void ResetAll()
    {
        epoch++;
        pending.Clear();
        rooms.Clear();
        spawned.Clear();
        currentRoom = null;
        state = State.Disconnected;
        gameVersion = null;
        lastSceneViewId = lastInstantiatedId = lastRoomNumber = 0;
        lastPlayerId = 1;
        player = new PhotonPlayer(true, 1, "");
    }

    private static bool ReadyFor(string operation)
    {
        if (state == State.ConnectedToMaster)
            return true;
        Debug.LogError("PhotonNetwork." + operation + " needs a connection to the master server; the client is " + state);
        return false;
    }

    private static void ReachMaster()
    {
        // This game's server has no automatic lobby, so PUN answers a connect with OnConnectedToMaster.
        state = State.ConnectedToMaster;
        Send(b => b.OnConnectedToMaster());
    }

    private static void Join(Room target)
    {
        target.players.Add(player);
        if (target.players.Count == 1)
            target.masterClientId = player.ID;
        currentRoom = target;
        state = State.Joined;
        Send(b => b.OnJoinedRoom());
    }

    private static void LeaveCurrentRoom()
    {
        if (currentRoom == null)
            return;
        currentRoom.Remove(player);
        if (currentRoom.playerCount == 0)
            rooms.Remove(currentRoom);
        DestroyObjectsOf(0);
        currentRoom = null;
    }

    private static void Queue(Action action)
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
        int at = epoch;
        pending.Add(() =>
        {
            if (at == epoch)
                action();
        });
    }

    private static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> accept)
    {
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && accept(m))
                    return m;
            }
        }
        return null;
    }

    private static bool HasParameters(MethodInfo method, params Type[] types)
    {
        return method.GetParameters().Select(p => p.ParameterType).SequenceEqual(types);
    }

    private static object[] FitArguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
    {
        bool withInfo = parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo);
        if (parameters.Length != args.Length && !withInfo)
            return null;
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
                return null;
        }
        if (!withInfo)
            return args;
        object[] result = new object[parameters.Length];
        args.CopyTo(result, 0);
        result[args.Length] = info;
        return result;
    }

    private static void Invoke(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}

// PUN's hidden per-frame driver: delivers server answers and "via server" RPCs, then serializes the views this client owns.
internal class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.Dispatch();
    }
}
