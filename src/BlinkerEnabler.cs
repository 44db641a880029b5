/*
 * A trigger zone that turns on a car's left or right indicator when a collider on a masked layer
 * enters, and turns both indicators off when it leaves.
 */
using UnityEngine;

public class BlinkerEnabler : MonoBehaviour
{
    public LayerMask collisionMask;
    public BlinkerDirection direction;

    void OnTriggerEnter(Collider c)
    {
        // The layer passes when OR-ing its bit into the mask leaves the mask unchanged; layer 8
        // passes a mask with bit 256 set.
        if (collisionMask.value == (collisionMask.value | (1 << c.gameObject.layer)))
        {
            CarBehaviour carB = c.GetComponentInParent<CarBehaviour>();
            if (carB)
            {
                if (direction == BlinkerDirection.LEFT)
                {
                    carB.LeftLight(true);
                }
                else
                {
                    carB.RightLight(true);
                }
            }
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (collisionMask.value == (collisionMask.value | (1 << c.gameObject.layer)))
        {
            CarBehaviour carB = c.GetComponentInParent<CarBehaviour>();
            if (carB)
            {
                // Both sides go off whatever the zone's direction, so a car leaving any zone loses
                // both indicators.
                carB.LeftLight(false); carB.RightLight(false);
            }
        }
    }
}
