/*
 * Fades the CanvasGroup in each time it is enabled. Alpha restarts at 0 and rises by
 * deltaTime/fadeDuration per step until it reaches 1; disabling stops the fade.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFader : MonoBehaviour
{
	CanvasGroup group;
	public float fadeDuration = 1f;

	void Awake ()
	{
		group = GetComponent<CanvasGroup>();
	}

	void OnEnable ()
	{
		group.alpha = 0;
		StartCoroutine(UpdateFade(true));
	}

    void OnDisable ()
    {
        StopAllCoroutines();
    }

    public enum FadeType {FADE_IN, FADE_OUT}

    IEnumerator UpdateFade(bool isShowing)
	{
		yield return null;
		// When showing, the loop ends once alpha reaches 1 or the group has been destroyed.
		while (group && (group.alpha < 1 || !isShowing) && (group.alpha > 0 || isShowing))
		{
			group.alpha += Time.deltaTime / fadeDuration;
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
}
