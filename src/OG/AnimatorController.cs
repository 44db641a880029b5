/*
 * Wraps the required Animator. SetStage writes an integer parameter named by animationTag, and
 * InvokeTrigger fires a trigger after hashing its name.
 */
using UnityEngine;

namespace OG
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorController : MonoBehaviour
    {
	    Animator animator;
	    public string animationTag = "stage";

	    void Awake ()
	    {
		    animator = GetComponent<Animator>();
	    }

	    public void SetStage(int number)
	    {
		    animator.SetInteger(animationTag, number);
	    }

	    public void InvokeTrigger(string name)
	    {
		    animator.SetTrigger(Animator.StringToHash(name));
	    }
    }
}
