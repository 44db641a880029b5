/*
 * On enable, deactivates its game object when an AdsManager exists and that manager's market is
 * not in the markets list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketObject : MonoBehaviour
{
    public List<Market> markets = new List<Market> { Market.GooglePlay };
    
    void OnEnable()
    {
        if (AdsManager.Instance && !markets.Contains(AdsManager.Instance.market))
        {
            gameObject.SetActive(false);
        }
    }
}
