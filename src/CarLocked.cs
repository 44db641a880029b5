/*
 * Holds a car's locked flag, price and index as inspector data.
 */
using UnityEngine;

public class CarLocked : MonoBehaviour {
    public bool carLocked;
    public int carPrice;
    public int carIndex;
}
