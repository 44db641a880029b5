/*
 * Applies the same pattern to a room's type and map: With takes a snapshot of them, the setters
 * stage new values, and Save writes both through GenerateRoomProperties.
 */
using System;

public class PhotonRoomHolder  {

	public Room PhotonRoom{ get; internal set; }

	private RoomType type;
	private string map;


	public static PhotonRoomHolder With(Room room){
		PhotonRoomHolder holder = new PhotonRoomHolder ();
		holder.PhotonRoom = room;
		holder.type = holder.Type;
		holder.map = holder.Map;
		return holder;
	}

	public RoomType Type{
		get {
			// A missing type reads as RoomType value 0.
			return (RoomType)(PhotonRoom.customProperties.ContainsKey(PhotonMatchmaker.ROOM_TYPE_PROPERTY) ? (int)PhotonRoom.customProperties [PhotonMatchmaker.ROOM_TYPE_PROPERTY] : 0);
		}
		set {
			type = value;
		}
	}

	public string Map{
		get {
			return PhotonRoom.customProperties.ContainsKey(PhotonMatchmaker.ROOM_MAP_PROPERTY) ? (string)PhotonRoom.customProperties [PhotonMatchmaker.ROOM_MAP_PROPERTY] : PhotonMatchmaker.MAP_PROPERTY_UNDEFINED;
		}
		set {
			map = value;
		}
	}

	public PhotonRoomHolder Save(){
		PhotonRoom.SetCustomProperties (PhotonMatchmaker.GenerateRoomProperties (type, map));
		return this;
	}


	public bool Full{
		get {
			// True when the player count equals maxPlayers. With maxPlayers 0, meaning no limit,
			// it stays false while anyone is inside, and a null room gives false.
			return PhotonRoom != null ? PhotonRoom.maxPlayers == PhotonRoom.playerCount : false;
		}
	}

	public override string ToString ()
	{
		return string.Format ("PhotonRoom={0}, Type={1}, Map={2}", PhotonRoom, Type, Map);
	}
}
