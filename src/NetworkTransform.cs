/*
 * Sends position and rotation from the owner's copy to other clients, which set both directly with
 * no smoothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PhotonHashtable =  ExitGames.Client.Photon.Hashtable;

public class NetworkTransform : NetworkObject {

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if( stream.isWriting ) {
			stream.SendNext( transform.position );
			stream.SendNext( transform.rotation.eulerAngles );
		} else {
			// Values must be read in the order they were sent: position first, then rotation.
			transform.position = (Vector3)stream.ReceiveNext();
			transform.rotation = Quaternion.Euler( (Vector3)stream.ReceiveNext() );
		}
	}
}
