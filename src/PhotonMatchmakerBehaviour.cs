/*
 * Base class for matchmaking code. It wraps PUN's connect, join and create calls and turns PUN
 * callbacks into MatchmakerEventType events, which subclasses receive through OnMatchmakerEvent. A
 * request is kept in the temp fields; if the client is already in a room it leaves first, and
 * OnConnectedToMaster replays the request once PUN is back on the master server. A random join
 * that finds no match falls back to creating a room with the same type, map and size.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonMatchmakerBehaviour : Photon.PunBehaviour {

	private RoomType tempRoomType;
	private string tempRoomMap;
	private byte tempMaxPlayers;

	/// <summary>
	/// Hook for subclasses. arg carries the callback data, such as the disconnect cause or the
	/// player, or null.
	/// </summary>
	protected virtual void OnMatchmakerEvent<T>(MatchmakerEventType e, T arg){}

	protected void OnMatchmakerEvent(MatchmakerEventType e){
		OnMatchmakerEvent<object>(e, null);
	}

	protected void Connect(string version = "1.0"){
		// The version string is passed as PUN's game version, which keeps clients with different
		// versions apart.
		PhotonNetwork.ConnectUsingSettings(version);
	}

	protected void Disconnect(){
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Joins a free-ride room sized for FREE_RIDE_PLAYERS_COUNT players, 20 by default.
	/// </summary>
	protected virtual void JoinFreeRide(string mapId = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED){
		JoinRace (RoomType.FREE_RIDE, mapId, PhotonMatchmaker.FREE_RIDE_PLAYERS_COUNT);
	}

	protected virtual void JoinRace(RoomType type, string mapId = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED, byte maxPlayers = PhotonMatchmaker.MAX_PLAYERS_NO_LIMIT){
		Debug.Log ("Joining race " + type + " map " + mapId);
		tempRoomType = type;
		tempRoomMap = mapId;
		tempMaxPlayers = maxPlayers;
		// Leaves first; the request finishes in OnConnectedToMaster after PUN returns to the
		// master server.
		if (PhotonNetwork.inRoom) {
			OnMatchmakerEvent (MatchmakerEventType.SWITCH_ROOM_STARTED);
			PhotonNetwork.LeaveRoom (true);
		} else {
			// Only rooms whose lobby-listed type and map match qualify. A maxPlayers of 0 accepts
			// any size.
			PhotonNetwork.JoinRandomRoom (PhotonMatchmaker.GenerateRoomProperties (type, mapId), maxPlayers, MatchmakingMode.RandomMatching, PhotonMatchmaker.Lobby, null);
		}
	}

	protected virtual void CreateRace(RoomType type, string mapId = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED, byte maxPlayers = PhotonMatchmaker.MAX_PLAYERS_NO_LIMIT){
		Debug.Log ("Creating race " + type + " map " + mapId);
		tempRoomType = type;
		tempRoomMap = mapId;
		tempMaxPlayers = maxPlayers;
		PhotonNetwork.CreateRoom (null, PhotonMatchmaker.GenerateRoomOptions(type, mapId, maxPlayers), PhotonMatchmaker.Lobby);
	}


	public override void OnJoinedRoom(){
		Debug.Log ("Room joined");
		tempRoomType = RoomType.UNDEFINED;
		tempRoomMap = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED;
		tempMaxPlayers = 0;
		OnMatchmakerEvent (MatchmakerEventType.ROOM_JOINED);
	}

	public override void OnLeftRoom(){
		Debug.Log ("Left room");
	}

	public override void OnConnectedToMaster(){
		Debug.Log ("Connected to master");
		RoomType pending = tempRoomType;
		tempRoomType = RoomType.UNDEFINED;
		OnMatchmakerEvent (MatchmakerEventType.CONNECTED);
		// A request made by a CONNECTED handler is not sent twice. Otherwise a pending room switch
		// or request is retried, and a connect with nothing pending is reported as FAIL_TO_JOIN_ROOM.
		if (tempRoomType != RoomType.UNDEFINED) {
			return;
		}
		if (pending != RoomType.UNDEFINED) {
			JoinRace (pending, tempRoomMap, tempMaxPlayers);
		}else{
			Debug.Log ("Failed to join room. Empty temp state! Exit matchmaker.");
			tempRoomType = RoomType.UNDEFINED;
			tempRoomMap = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED;
			tempMaxPlayers = 0;
			OnMatchmakerEvent (MatchmakerEventType.FAIL_TO_JOIN_ROOM);
		}
	}

	public override void OnConnectionFail (DisconnectCause cause)
	{
		base.OnConnectionFail (cause);
		OnMatchmakerEvent (MatchmakerEventType.CONNECTION_LOST, cause);
		Debug.Log ("Connection fail");
	}

	public override void OnDisconnectedFromPhoton ()
	{
		base.OnDisconnectedFromPhoton ();
		Debug.Log ("Disconnected");
		OnMatchmakerEvent (MatchmakerEventType.DISCONNECTED);
	}

	public override void OnPhotonRandomJoinFailed (object[] codeAndMsg)
	{
		if (tempRoomType != RoomType.UNDEFINED) {
			Debug.Log ("Failed to join room. " + tempRoomType + " map " + tempRoomMap);

			CreateRace (tempRoomType, tempRoomMap, tempMaxPlayers);

		}else{
			Debug.Log ("Failed to join room. Empty temp state! Exit matchmaker.");
			OnMatchmakerEvent (MatchmakerEventType.FAIL_TO_JOIN_ROOM);
		}
		// Cleared after CreateRace has read the values, so a later reconnect does not replay this
		// request.
		tempRoomType = RoomType.UNDEFINED;
		tempRoomMap = PhotonMatchmaker.MAP_PROPERTY_UNDEFINED;
		tempMaxPlayers = 0;
	}

	public override void OnPhotonCreateRoomFailed (object[] codeAndMsg)
	{
		Debug.Log ("Failed to create room. Exit matchmaker.");
		OnMatchmakerEvent (MatchmakerEventType.FAIL_TO_CREATE_ROOM);
	}

	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
	{
		Debug.Log ("Player connected "+newPlayer.name);
		OnMatchmakerEvent (MatchmakerEventType.PLAYER_CONNECTED, newPlayer);
	}

	public override void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
	{
		Debug.Log ("Player disconnected "+otherPlayer.name);
		OnMatchmakerEvent (MatchmakerEventType.PLAYER_DISCONNECTED, otherPlayer);
	}

}
