/*
 * Plays a named clip on the required Animation component, stopping every other clip first.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationController : MonoBehaviour {
    Animation anim;

    void Awake ()
    {
        anim = GetComponent<Animation>();
    }

	public void PlayAnimation(string name)
    {
        anim.Play(name, PlayMode.StopAll);
    }
}
