/*
 * Marks itself as triggered when a Player-tagged collider enters, hides itself, and notifies its
 * parent.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{

	public bool isTriggered;

	void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.tag == Constants.PLAYER_TAG)
        {
            isTriggered = true;
            gameObject.SetActive(false);
            transform.parent.SendMessage("CheckpointTriggered");
        }
	}
}
