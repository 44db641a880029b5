/*
 * Sets up each networked vehicle as PUN creates it on a client. Copies owned by other players lose
 * the listed objects, move to targetLayer and get opponent materials, while only the owner's copy
 * keeps input. The owner's nickname and tuning come from their player properties, and
 * onPlayerInstantiated then tells listeners that the object is ready.
 */
using ExitGames.Client.Photon;
using System;
using UnityEngine;

public class MultiplayerSpawnController : Photon.PunBehaviour {

	[Space]
	public int targetLayer;
	public GameObject[] objectsToDisable = new GameObject[0];
	public GameObject[] objectsToChangeLayer = new GameObject[0];
	[Space]
	public OpponentMaterial[] renderersToChangeMaterial = new OpponentMaterial[0];
	[Space]
	public ProfileHolder profile;

	public delegate void PhotonInstantiateDelegate(GameObject gameObject, PhotonMessageInfo info);

	public static event PhotonInstantiateDelegate onPlayerInstantiated;

	public override void OnPhotonInstantiate (PhotonMessageInfo info)
	{
		Debug.Log("Instantiate "+gameObject.name);
		EVP.VehicleCameraController carCameraController = FindObjectOfType<EVP.VehicleCameraController> ();
		if (info.sender.isLocal == false) {
			foreach(var toDisable in objectsToDisable){
				toDisable.SetActive (false);
			}

			foreach(var toChangeLayer in objectsToChangeLayer){
				toChangeLayer.layer = targetLayer;
			}

			foreach(var toChangeMaterial in renderersToChangeMaterial){
				toChangeMaterial.renderer.material = toChangeMaterial.material;	
			}
		}
		PhotonPlayerHolder player = PhotonPlayerHolder.With (info.sender);
		if (profile) {
			// The name tag shows only on other players' cars, because ProfileHolder turns its
			// billboard on and off with this enabled flag.
			profile.enabled = !info.sender.isLocal;
			profile.nicknameText.text = player.Nickname;
			if (carCameraController) {
				profile.billboardCanvas.lookTransform = carCameraController.transform;
			}else{
				Debug.Log(gameObject.name+" : Cannot find VehicleCameraController!");
			}
		}
		// Input is on only for the local player's own car, so a client never drives another
		// player's vehicle.
		GetComponent<EVP.VehicleStandardInput> ().enabled = info.sender.isLocal;
		GetComponent<CarTuningController> ().DeserrializeTuningState (player.TuningState);
		GetComponent<CarTuningController> ().saveInPrefs = false;
		
		// Raised last so listeners get a fully set-up object. The null check covers the case with
		// no subscribers.
		if (onPlayerInstantiated != null) {
			onPlayerInstantiated (gameObject, info);
		}
	}

	[Serializable]
	public class OpponentMaterial{
		public Renderer renderer;
		public Material material;
	}

}
