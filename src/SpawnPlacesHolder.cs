/*
 * Holds scene positions for a seated character and the player's first-person view.
 */
using UnityEngine;

public class SpawnPlacesHolder : MonoBehaviour
{
	public Transform girlSitPlace;
	public Transform playerFPSPlace;
}
