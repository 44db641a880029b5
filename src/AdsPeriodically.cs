/*
 * Asks AdsManager for an ad at one location on a repeating timer, whenever ads are enabled.
 */
using UnityEngine;


public class AdsPeriodically : MonoBehaviour
{
    public float timeToShowAds;
    public Location loc;

    private float timer;

    void Start()
    {
        // The first request comes after half the period. Example: timeToShowAds 60 requests at 30,
        // 90 and 150 seconds.
        timer = timeToShowAds / 2;
    }

    void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            if (AdsManager.AdsEnabled && AdsManager.Instance)
            {
                AdsManager.Instance.ShowAds(loc);
            }

            timer = timeToShowAds;
        }
    }
}
