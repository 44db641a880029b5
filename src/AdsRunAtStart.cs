/*
 * Requests one ad for its location when the object starts, if ads are enabled and an AdsManager
 * exists.
 */
using UnityEngine;

public class AdsRunAtStart : MonoBehaviour 
{
    public Location loc;

    void Start()
    {
        if (AdsManager.AdsEnabled && AdsManager.Instance)
        {
            AdsManager.Instance.ShowAds(loc);
        }
    }
}
