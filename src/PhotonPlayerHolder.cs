/*
 * Wraps a PUN player's custom properties for car index, nickname and tuning state. With copies the
 * current values into private fields, and the setters change only those copies. Save writes all
 * three back in one SetCustomProperties call, so values that were not changed are written back as
 * they were.
 */
using ExitGames.Client.Photon;

public class PhotonPlayerHolder  {

	public PhotonPlayer Player{ get; internal set; }

	private int carIndex;
	private string nickname = "Blaster!";
	private string tuningState = string.Empty;

	public static PhotonPlayerHolder With(PhotonPlayer player){
		PhotonPlayerHolder holder = new PhotonPlayerHolder ();
		holder.Player = player;
		holder.carIndex = holder.Car;
		holder.nickname = holder.Nickname;
		holder.tuningState = holder.TuningState;
		return holder;
	}

	public int Car{
		get {
			// Getters always read the stored player properties, so a value set on the holder
			// appears here only once it is stored. Returns -1 when the key is absent.
			return Player.customProperties.ContainsKey(PhotonMatchmaker.PLAYER_CAR_PROPERTY) ? (int)Player.customProperties [PhotonMatchmaker.PLAYER_CAR_PROPERTY] : -1;
		}
		set {
			carIndex = value;
		}
	}

	public string Nickname{
		get {
			// Falls back to "Blaster!", the same default as the field.
			return Player.customProperties.ContainsKey(PhotonMatchmaker.PLAYER_NICKNAME_PROPERTY) ? (string)Player.customProperties [PhotonMatchmaker.PLAYER_NICKNAME_PROPERTY] : "Blaster!";
		}
		set {
			nickname = value;
		}
	}

	public string TuningState{
		get {
			return Player.customProperties.ContainsKey(PhotonMatchmaker.PLAYER_TUNING_PROPERTY) ? (string)Player.customProperties [PhotonMatchmaker.PLAYER_TUNING_PROPERTY] : string.Empty;
		}
		set {
			tuningState = value;
		}
	}

	public PhotonPlayerHolder Save(){
		PhotonPlayer player = Player;
		Hashtable data = new Hashtable ();
		data.Add (PhotonMatchmaker.PLAYER_CAR_PROPERTY, carIndex);
		data.Add (PhotonMatchmaker.PLAYER_NICKNAME_PROPERTY, nickname);
		data.Add (PhotonMatchmaker.PLAYER_TUNING_PROPERTY, tuningState);
		// Publishes the values through PUN's player properties, and returning this allows chained
		// calls.
		player.SetCustomProperties (data);
		return this;
	}

	public override string ToString ()
	{
		return string.Format ("[PhotonPlayerHolder: Player={0}, Car={1}, Nickname={2}, TuningState={3}]", Player, Car, Nickname, TuningState);
	}
}
