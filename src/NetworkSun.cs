/*
 * Sends this object's rotation as Euler angles from the owner to every other client through PUN
 * view serialization. Receivers set the rotation directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PhotonHashtable =  ExitGames.Client.Photon.Hashtable;

public class NetworkSun : NetworkObject {

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if( stream.isWriting ) {
			stream.SendNext( transform.rotation.eulerAngles );
		} else {
			transform.rotation = Quaternion.Euler( (Vector3)stream.ReceiveNext() );
		}
	}
}
