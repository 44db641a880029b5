/*
 * On clients that do not own the PhotonView, turns off the listed components once, at Start, so
 * only the owner runs them. The required PhotonView makes sure photonView exists.
 */
using PhotonHashtable =  ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using System.Collections;

[ RequireComponent( typeof( PhotonView ) ) ]
public class NetworkObject : Photon.PunBehaviour {

	public MonoBehaviour[] componentsToDisable = {};

	// Use this for initialization
	void Start () {
		if (photonView.isMine == false)
			foreach (var component in componentsToDisable) {
				component.enabled = false;
			}
	}
}
