/*
 * Extends the spline mover so each new tween also writes the inherited speed into the Animator
 * float named by the inherited animationTag.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorSplineMove : SWS.splineMove {
    Animator animator;
	protected override void Start ()
	{
        base.Start();
        animator = GetComponent<Animator>();
    }

    protected override void CreateTween()
    {
        base.CreateTween();
        animator.SetFloat(animationTag, speed);
    }
}
