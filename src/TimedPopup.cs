/*
 * Fades a CanvasGroup pop-up in over fadeTime, holds it for durationSeconds, fades it out and
 * deactivates it. Each enable restarts this sequence from the beginning, and disabling stops it
 * midway.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class TimedPopup : MonoBehaviour
{
    [Range(0.1f,60)] public float durationSeconds = 60;

    [Space, Range(0.1f, 60)] public float fadeTime = 1f;

    private float timer;

    private CanvasGroup group;

    private void OnEnable()
    {
        group = GetComponent<CanvasGroup>();
        group.alpha = 0;

        StartCoroutine(ProcessPopup());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator ProcessPopup()
    {
        yield return null;

        timer = 0;

        // Timer grows by fixedDeltaTime per physics step. With fadeTime 1 and a 0.02 step, alpha
        // reaches 1 after about 50 steps.
        while (timer <= fadeTime)
        {
            timer += Time.fixedDeltaTime;

            group.alpha = Mathf.Lerp(0, 1, timer / fadeTime);

            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(durationSeconds);

        while (timer >= 0)
        {
            timer -= Time.fixedDeltaTime;

            group.alpha = Mathf.Lerp(0, 1, timer / fadeTime);

            yield return new WaitForFixedUpdate();
        }

        gameObject.SetActive(false);

    }
}
