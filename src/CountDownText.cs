/*
 * Shows the time elapsed since the last Reset on the attached Text, and a coroutine refreshes it
 * every timerUpdateTime seconds. OnEnable fetches the Text before anything else, so StartTimer and
 * StopTimer expect the component to have been enabled first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Text))]
public class CountDownText : MonoBehaviour
{
    public string formatSeconds = "{0}s";
    public string formatMinutes = "{0}m {1}s";
    [Space]
    public float timerUpdateTime = 0.5f;
    [Space]
    public float timer;
    float startTime;
    Text text;
    Coroutine timerRoutine;

    void OnEnable()
    {
        text = GetComponent<Text>();
        Reset();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Reset()
    {
        startTime = Time.time;

        text.text = string.Empty;
    }

    public void StartTimer(bool reset)
    {
        if (reset)
            Reset();

        PauseTimer();
        timerRoutine = StartCoroutine(UpdateTimer());
    }

    void PauseTimer()
    {
        if (timerRoutine != null)
            StopCoroutine(timerRoutine);
    }

    public void StopTimer(bool reset)
    {
        if (reset)
            Reset();

        if (timerRoutine != null)
            StopCoroutine(timerRoutine);
    }

    IEnumerator UpdateTimer()
    {
        // Loops until the component is disabled, and OnDisable also stops it.
        while (enabled)
        {
            timer = Time.time - startTime;

            if (timer < 60)
            {
                text.text = string.Format(formatSeconds, (int)timer);
            }
            else
            {
                // Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as "2m 5s" with the
                // default format.
                text.text = string.Format(formatMinutes, (int)(timer / 60), (int)(timer % 60));
            }

            yield return new WaitForSeconds(timerUpdateTime);
        }
    }
}
