/*
 * Turns its direct children into hidden spawn points and returns the position of one picked at
 * random.
 */
using UnityEngine;
using System.Collections.Generic;

public class SirenSpherePlace : MonoBehaviour
{

    public List<Transform> places = new List<Transform>();

    void Awake()
    {
        foreach (Transform child in transform)
        {
            places.Add(child);
            child.gameObject.SetActive(false);
        }
    }

    public Vector3 GetRandomPlace()
    {
        // Integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be picked.
        int placeIndex = Random.Range(0, places.Count);
        var place = places[placeIndex];
        return place.position;
    }
}
