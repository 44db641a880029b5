/*
 * Accumulates the pointer's rotation around the wheel's position into an angle clamped to plus or
 * minus maxAngle, turns the UI transform to match every frame, and exposes the angle as input from
 * -1 to 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// A UI steering wheel turned by dragging around its centre; released, it returns to the centre.
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float maxAngle = 200f;
    public float releaseSpeed = 400f;

    float angle;
    float pointerAngle;
    bool pressed;

    public void OnPointerDown(PointerEventData data)
    {
        pressed = true;
        pointerAngle = PointerAngle(data.position);
    }

    public void OnDrag(PointerEventData data)
    {
        float newPointerAngle = PointerAngle(data.position);
        // DeltaAngle takes the shortest signed step, so crossing Atan2's ±180 seam goes from 170
        // to -170 as +20, and the summed steps can reach 200 degrees.
        angle = Mathf.Clamp(angle + Mathf.DeltaAngle(pointerAngle, newPointerAngle), -maxAngle, maxAngle);
        pointerAngle = newPointerAngle;
    }

    public void OnPointerUp(PointerEventData data)
    {
        pressed = false;
    }

    void Update()
    {
        if (!pressed)
        {
            // For example, from 200 degrees at 400 degrees per second the wheel is back at centre
            // in 0.5 s.
            angle = Mathf.MoveTowards(angle, 0f, releaseSpeed * Time.deltaTime);
        }
        // Negated because a positive z rotation turns counterclockwise, while the angle grows
        // clockwise.
        transform.localEulerAngles = new Vector3(0f, 0f, -angle);
    }

    // Clockwise from up, in degrees.
    float PointerAngle(Vector2 position)
    {
        Vector2 fromCentre = position - (Vector2)transform.position;
        return Mathf.Atan2(fromCentre.x, fromCentre.y) * Mathf.Rad2Deg;
    }

    public float GetInput()
    {
        // For example, an angle of 100 with maxAngle 200 gives 0.5; clockwise turns are positive.
        return angle / maxAngle;
    }

    public float GetAngle()
    {
        return angle;
    }

    public bool isPressed()
    {
        return pressed;
    }
}
