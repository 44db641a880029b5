/*
 * Plays an open or close clip at this object's position when OnDoorOpen or OnDoorClose is called.
 */
using UnityEngine;

public class DoorSound : MonoBehaviour
{
    public AudioClip openClip;
    public AudioClip closeClip;

    public void OnDoorOpen()
    {
        AudioSource.PlayClipAtPoint(openClip, transform.position);
    }

    public void OnDoorClose()
    {
        AudioSource.PlayClipAtPoint(closeClip, transform.position);
    }
}
