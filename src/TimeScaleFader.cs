/*
 * Moves Time.timeScale toward a target in small steps, using a coroutine that restarts itself.
 * Reset restores the scale that was in effect when the last fade began.
 */
using System.Collections;
using UnityEngine;

public class TimeScaleFader : MonoBehaviour
{
	float targetValue;
	float startValue = 1;

	public void Fade(float target)
	{
		startValue = Time.timeScale;
		targetValue = target;
		StartCoroutine(UpdateFade());
	}

	public void Reset()
	{
		Time.timeScale = startValue;
	}

	IEnumerator UpdateFade()
	{
		// The step is proportional to the total gap. Going from 1 to 0.2 subtracts 0.8 × deltaTime
		// each time, so the fade takes about one second; the last step stops on the target.
		Time.timeScale = Mathf.MoveTowards(Time.timeScale, targetValue, Mathf.Abs(targetValue - startValue) * Time.deltaTime);
		yield return new WaitForSeconds(Time.deltaTime);

		// Within 0.001 of the target, the scale snaps to it exactly.
		if (Mathf.Abs(targetValue - Time.timeScale) > 0.001f)
		{
			StartCoroutine(UpdateFade());
		}
		else
		{
			Time.timeScale = targetValue;
		}
	}
}
