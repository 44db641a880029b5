/*
 * Switches between level objects and passes checkpoint messages on to the active level's
 * Checkpoints child.
 */
using UnityEngine;

public class CpController : MonoBehaviour {

	public GameObject[] levels;
	public int indexCurrentLevel;

	GameObject checkpoints;

	/// <summary>
	/// Turns on only the chosen level, hides every direct child of this object, and caches the
	/// level's child named Checkpoints. SetLevel must run before any CheckpointTriggered message
	/// arrives.
	/// </summary>
	public void  SetLevel( int _indexCurrentLevel){
		indexCurrentLevel = _indexCurrentLevel;
		foreach ( var l in levels) 
			l.SetActive(false);

		levels[indexCurrentLevel].SetActive(true);

		foreach (Transform o in transform) 
			o.gameObject.SetActive(false);

		checkpoints = levels[indexCurrentLevel].transform.FindChild("Checkpoints").gameObject;
	}

	void CheckpointTriggered()
	{
		checkpoints.SendMessage("CheckpointTriggered");
	}
}
