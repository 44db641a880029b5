/*
 * Hides a pickup once its PrefsTag flag is saved; OnPickup saves the flag, hides it, raises
 * onPickup and logs objectName to analytics.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Analytics;

public class PickupObject : MonoBehaviour {

    public bool showImmediately;
    public UnityEvent onPickup;
    public string PrefsTag = "pickup_object";
    [Space]
    public string objectName = "name";

    // Use this for initialization
    void Awake()
    {
        // Active unless picked before and showImmediately is off.
        gameObject.SetActive(!(ExtendedPrefs.GetBool(PrefsTag) && !showImmediately));
    }

    public void OnPickup()
    {
        ExtendedPrefs.SetBool(PrefsTag, true);
        gameObject.SetActive(false);
        onPickup.Invoke();
        AnalyticsEventTracker.Track(FlurryEvent.ITEM_PICKED_UP, new KeyValuePair<string, string>("name", objectName));
    }
}
