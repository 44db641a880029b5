using System;
using UnityEngine;

// The items and weapons a car carries; PickupItem/PickupWeapon are called by the pickup buttons.
public class PickupHolder : MonoBehaviour
{
    public GameObject[] weapons = new GameObject[0];

    public event Action<int> onItemPickup;
    public event Action<int> onWeaponPickup;

    bool weaponsPickable;

    public void SetWeaponsPickable(bool value)
    {
        weaponsPickable = value;
    }

    public void PickupItem(int id)
    {
        if (onItemPickup != null)
        {
            onItemPickup(id);
        }
    }

    public void PickupWeapon(int id)
    {
        if (weaponsPickable && onWeaponPickup != null)
        {
            onWeaponPickup(id);
        }
    }
}
