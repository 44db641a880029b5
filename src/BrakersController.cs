/*
 * Logs an analytics event, fires the start event, then fires the stop event after dancingTime
 * seconds. Each call starts its own timer, so overlapping calls each fire a stop.
 */
using UnityEngine;
using System.Collections;

using Analytics;

public class BrakersController : MonoBehaviour
{
    public float dancingTime;

    [Space]
    public UnityEngine.Events.UnityEvent onBrakersStartDancing;
    public UnityEngine.Events.UnityEvent onBrakersStopDancing;

    public void OnBrakersActivated()
    {
        AnalyticsEventTracker.Track(FlurryEvent.BRAKERS_HELP);
        onBrakersStartDancing.Invoke();
        StartCoroutine(DeactivateDelayed(dancingTime));
    }

    IEnumerator DeactivateDelayed(float time)
    {
        yield return new WaitForSeconds(time);
        onBrakersStopDancing.Invoke();
    }
}
