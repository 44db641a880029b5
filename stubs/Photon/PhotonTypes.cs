// Stand-in for Photon PUN classic (Hashtable, Room, RoomOptions, TypedLobby, PhotonPlayer, PhotonStream, ...): in-process, no network.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable other)
        {
            if (other == null)
                return;
            foreach (var pair in other)
            {
                if (pair.Value == null)
                    Remove(pair.Key);
                else
                    base[pair.Key] = pair.Value;
            }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

public enum DisconnectCause
{
    DisconnectByServer
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby()
    {
        Name = string.Empty;
    }

    internal bool Same(TypedLobby other)
    {
        other = other ?? Default;
        return (Name ?? string.Empty) == (other.Name ?? string.Empty) && Type == other.Type;
    }
}

public class RoomOptions
{
    public bool isVisible = true;
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class Room
{
    public string name { get; internal set; }
    public int maxPlayers { get; set; }
    public bool open { get; set; }
    public bool visible { get; set; }
    public Hashtable customProperties { get; private set; }
    public int masterClientId { get; internal set; }
    public int playerCount { get { return players.Count; } }

    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly TypedLobby lobby;
    internal readonly string[] propertiesListedInLobby;

    internal Room(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        options = options ?? new RoomOptions();
        name = roomName;
        maxPlayers = options.maxPlayers;
        open = true;
        visible = options.isVisible;
        customProperties = new Hashtable();
        customProperties.Merge(options.customRoomProperties);
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
        lobby = typedLobby ?? TypedLobby.Default;
    }

    /// <summary>
    /// Changes apply at once and no OnPhotonCustomRoomPropertiesChanged callback is sent, unlike
    /// PUN.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
    }

    internal bool Matches(Hashtable expected, byte expectedMaxPlayers, TypedLobby typedLobby)
    {
        if (!open || !visible || (maxPlayers > 0 && playerCount >= maxPlayers) || !lobby.Same(typedLobby))
            return false;
        if (expectedMaxPlayers > 0 && maxPlayers != expectedMaxPlayers)
            return false;
        if (expected != null)
        {
            foreach (var pair in expected)
            {
                if (Array.IndexOf(propertiesListedInLobby, pair.Key as string) < 0 || !Equals(customProperties[pair.Key], pair.Value))
                    return false;
            }
        }
        return true;
    }

    internal void Remove(PhotonPlayer player)
    {
        players.Remove(player);
        if (masterClientId == player.ID)
            masterClientId = players.Count > 0 ? players[0].ID : 0;
    }

    public override string ToString()
    {
        return string.Format("Room '{0}' {1}/{2} players{3}", name, playerCount, maxPlayers, open ? "" : " (closed)");
    }
}

public class PhotonPlayer
{
    public int ID { get; private set; }
    public bool isLocal { get; private set; }
    public string NickName { get; set; }
    public string name { get { return NickName; } set { NickName = value; } }
    public Hashtable customProperties { get; private set; }

    public bool isMasterClient
    {
        get
        {
            Room room = PhotonNetwork.room;
            return room != null && room.masterClientId == ID;
        }
    }

    public PhotonPlayer(bool isLocal, int actorID, string nickName)
    {
        this.isLocal = isLocal;
        ID = actorID;
        NickName = nickName ?? string.Empty;
        customProperties = new Hashtable();
    }

    /// <summary>
    /// No OnPhotonPlayerPropertiesChanged callback is sent, unlike PUN.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
    }

    public override string ToString()
    {
        return "#" + ID + " '" + NickName + "'" + (isLocal ? " (local)" : "");
    }
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
    {
        this.sender = sender;
        photonView = view;
    }
}

public class PhotonStream
{
    private readonly List<object> data = new List<object>();
    private int readIndex;

    public bool isWriting { get; private set; }

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        if (incomingData != null)
            data.AddRange(incomingData);
    }

    public void SendNext(object obj)
    {
        // Reading a writing stream or writing a reading one throws here, whereas PUN logs an error
        // and skips the call, returning null from ReceiveNext.
        if (!isWriting)
            throw new InvalidOperationException("PhotonStream: SendNext on a reading stream");
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
            throw new InvalidOperationException("PhotonStream: ReceiveNext on a writing stream");
        return data[readIndex++];
    }
}
