// Stand-in for Photon PUN classic: host-only controls of the in-process "server" (remote players, rooms, connection
// loss), for the example and the tests. Not part of PUN.
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonStandIn
{
    // A remote player joins the current room; OnPhotonPlayerConnected is sent in this call. Null if the room is closed or full.
    public static PhotonPlayer AddRemotePlayer(string nickName, Hashtable properties = null)
    {
        Room room = PhotonNetwork.room;
        if (room == null || !room.open || (room.maxPlayers > 0 && room.playerCount >= room.maxPlayers))
        {
            Debug.LogWarning("PhotonStandIn: " + nickName + " found no open room to join");
            return null;
        }
        PhotonPlayer remote = PhotonNetwork.NewRemotePlayer(nickName, properties);
        room.players.Add(remote);
        PhotonNetwork.Send(b => b.OnPhotonPlayerConnected(remote));
        return remote;
    }

    // The remote player leaves: its network objects are destroyed, OnPhotonPlayerDisconnected (and
    // OnMasterClientSwitched if it was the master) are sent in this call.
    public static void RemoveRemotePlayer(PhotonPlayer remote)
    {
        Room room = PhotonNetwork.room;
        if (room == null || remote.isLocal || !room.players.Contains(remote))
            return;
        bool wasMaster = remote.isMasterClient;
        room.Remove(remote);
        PhotonNetwork.DestroyObjectsOf(remote.ID);
        PhotonNetwork.Send(b => b.OnPhotonPlayerDisconnected(remote));
        if (wasMaster)
        {
            PhotonPlayer master = PhotonNetwork.FindPlayer(room.masterClientId);
            PhotonNetwork.Send(b => b.OnMasterClientSwitched(master));
        }
    }

    // A room made by other players (the first one is its master), which JoinRandomRoom can find.
    public static Room AddRoom(string roomName, RoomOptions options, TypedLobby lobby, params string[] playerNickNames)
    {
        Room room = new Room(roomName, options, lobby);
        foreach (string nickName in playerNickNames)
            room.players.Add(PhotonNetwork.NewRemotePlayer(nickName, null));
        room.masterClientId = room.players.Count > 0 ? room.players[0].ID : 0;
        PhotonNetwork.rooms.Add(room);
        return room;
    }

    // A remote player's PhotonNetwork.Instantiate arriving here: OnPhotonInstantiate runs with sender = owner.
    public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
    {
        return PhotonNetwork.Spawn(owner, prefabName, position, rotation, data);
    }

    // An RPC sent by a remote player, delivered in this call.
    public static void ReceiveRPC(PhotonView view, string methodName, PhotonPlayer sender, params object[] parameters)
    {
        PhotonNetwork.ExecuteRpc(view, methodName, sender, parameters ?? new object[0]);
    }

    // The writing side of the view's OnPhotonSerializeView, as the local owner sends it; returns the values sent.
    public static object[] Serialize(PhotonView view)
    {
        return PhotonNetwork.Serialize(view, new PhotonStream(true, null), PhotonNetwork.player);
    }

    // The reading side: the view's OnPhotonSerializeView reads these values, sent by the remote owner.
    public static void ReceiveSerialized(PhotonView view, PhotonPlayer sender, params object[] values)
    {
        PhotonNetwork.Serialize(view, new PhotonStream(false, values), sender);
    }

    // The connection drops: OnLeftRoom (if in a room), OnConnectionFail(cause), OnDisconnectedFromPhoton on the next frame.
    public static void DropConnection(DisconnectCause cause)
    {
        PhotonNetwork.Drop(cause);
    }

    // Disconnected, no rooms, pending answers dropped, a fresh local player (ID 1); for tests.
    public static void Reset()
    {
        PhotonNetwork.ResetAll();
    }
}
