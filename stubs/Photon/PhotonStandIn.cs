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

    // The remote player leaves: its network objects are destroyed, OnPhotonPlayerDisconnected is sent in this call.
    public static void RemoveRemotePlayer(PhotonPlayer remote)
    {
        Room room = PhotonNetwork.room;
        if (room == null || remote.isLocal || !room.players.Contains(remote))
            return;
        room.Remove(remote);
        PhotonNetwork.DestroyObjectsOf(remote.ID);
        PhotonNetwork.Send(b => b.OnPhotonPlayerDisconnected(remote));
    }

    // A remote player's PhotonNetwork.Instantiate arriving here: OnPhotonInstantiate runs with sender = owner.
    public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        return PhotonNetwork.Spawn(owner, prefabName, position, rotation);
    }

    // An RPC sent by a remote player, delivered in this call.
    public static void ReceiveRPC(PhotonView view, string methodName, PhotonPlayer sender, params object[] parameters)
    {
        PhotonNetwork.ExecuteRpc(view, methodName, sender, parameters ?? new object[0]);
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
