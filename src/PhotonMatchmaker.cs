/*
 * Holds the property keys and builders shared by matchmaking. The same type-and-map table serves
 * as the random-join filter and as a new room's custom properties. Room and Player wrap PUN's
 * current room and local player in holders.
 */
using ExitGames.Client.Photon;

public class PhotonMatchmaker  {

	internal const string PLAYER_CAR_PROPERTY = "player_car";
	internal const string PLAYER_NICKNAME_PROPERTY = "nickname";
	internal const string PLAYER_TUNING_PROPERTY = "tuning_state";
	internal const string ROOM_TYPE_PROPERTY = "room_type";
	internal const string ROOM_MAP_PROPERTY = "room_map";
	internal const string MAP_PROPERTY_UNDEFINED = "map_undefined";
	internal const int MAX_PLAYERS_NO_LIMIT = 0;

	public static byte FREE_RIDE_PLAYERS_COUNT = 20;
	public static string FREE_RIDE_MAP = "0000.Free_Ride";

	public static Hashtable GenerateRoomProperties(RoomType roomType, string map){
		Hashtable result = new Hashtable ();
		result.Add (ROOM_TYPE_PROPERTY, roomType);
		result.Add (ROOM_MAP_PROPERTY, map);
		return result;
	}

	public static RoomOptions GenerateRoomOptions(RoomType type, string map, byte maxPlayers){
		// Both keys are listed for the lobby so random joins can filter on them; maxPlayers 0
		// means no limit.
		return new RoomOptions () {
			customRoomProperties = GenerateRoomProperties(type, map),
			customRoomPropertiesForLobby = new string[]{ROOM_TYPE_PROPERTY, ROOM_MAP_PROPERTY},
			maxPlayers = maxPlayers
		};
	}

	public static TypedLobby Lobby{
		get{
			// Builds a new AsyncRandomLobby on every read, and both joining and creating use it.
			return new TypedLobby () {
				Type = LobbyType.AsyncRandomLobby
			};
		}
	}

	public static PhotonRoomHolder Room{
		get{
			// Null when not in a room, so callers must check for it.
			return PhotonNetwork.inRoom ? PhotonRoomHolder.With (PhotonNetwork.room) : null;
		}
	}

	public static PhotonPlayerHolder Player{
		get{
			return PhotonNetwork.player != null ? PhotonPlayerHolder.With (PhotonNetwork.player) : null;
		}
	}




}
