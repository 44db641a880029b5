/*
 * Shows checkpoints one at a time, advancing on each CheckpointTriggered message and reporting
 * progress to the MAIN-tagged object.
 */
using UnityEngine;

public class Checkpoints : MonoBehaviour
{

	public Transform[] checkpoints;

	GameObject main;

	int countFindedCheckpoints = 0;

	void Start()
	{
		main = GameObject.FindGameObjectWithTag(Constants.MAIN_TAG);
		checkpoints[0].gameObject.SetActive(true);

	}

	void  CheckpointTriggered()
	{
		NextCheckpoint();
	}

	void NextCheckpoint()
	{
		// Example with three checkpoints: the count becomes 1 and then 2, each sending
		// CheckpointTriggered, then 3 reaches the length and sends FinishLineTriggered with "3".
		if (++countFindedCheckpoints < checkpoints.Length)
		{
			checkpoints[countFindedCheckpoints].gameObject.SetActive(true);
			main.SendMessage("CheckpointTriggered", countFindedCheckpoints.ToString());
		}
		else
			main.SendMessage("FinishLineTriggered", countFindedCheckpoints.ToString());
	}
}
