/*
 * Wraps the global AudioListener volume in an instance property that all instances share.
 */
using UnityEngine;

public class BuildAudioListener : MonoBehaviour
{
	public float Volume
	{
		get
		{
			return AudioListener.volume;
		}
		set
		{
			AudioListener.volume = value;
		}
	}
}
