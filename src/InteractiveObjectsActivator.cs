/*
 * Turns taps and clicks into interactions. It casts a ray from the attached camera through the
 * screen point and calls OnInteraction on an InteractiveObject whose collider is hit within
 * rayWidth units on the masked layers. Mouse presses arrive through the GestureDetector event,
 * which is subscribed in OnEnable and removed in OnDisable. Touches are polled in Update and count
 * only when they end above the bottom screen band.
 */
using UnityEngine;
using OG;

[RequireComponent(typeof(Camera))]
public class InteractiveObjectsActivator : MonoBehaviour
{
    private Camera cam;

    /// <summary>
    /// -1 sets every bit, so by default all layers can be hit.
    /// </summary>
    public LayerMask mask = -1;

    /// <summary>
    /// Passed to Physics.Raycast as the ray's maximum length, not its thickness.
    /// </summary>
    public float rayWidth = 2f;

    /// <summary>
    /// Fraction of screen height, measured from the bottom, where ending touches are ignored; 0.3
    /// on a 1000-pixel-high screen skips touches at y of 300 or less.
    /// </summary>
    [Range(0f, 1f)] [Space] public float screenHeightBottomOffset = 0.3f;

    private void OnEnable()
    {
        if (GestureDetector.Instance)
        {
            GestureDetector.Instance.onMouseEvent += OG_GestureDetector_Instance_onMouseEvent;
        }

        cam = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        if (GestureDetector.Instance)
        {
            GestureDetector.Instance.onMouseEvent -= OG_GestureDetector_Instance_onMouseEvent;
        }
    }

    private void OG_GestureDetector_Instance_onMouseEvent(GestureDetector.MouseEvent e, Vector2 arg)
    {
        switch (e)
        {
            case GestureDetector.MouseEvent.DOWN:
                var ray = cam.ScreenPointToRay(arg);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, rayWidth, mask))
                {
                    // Only the hit collider's own game object is searched, so a component on a
                    // parent is not found.
                    var holder = hitInfo.collider.GetComponent<InteractiveObject>();
                    if (holder)
                    {
                        holder.OnInteraction();
                    }
                }
                break;

            case GestureDetector.MouseEvent.UP:
                break;
        }
    }

    private void Update()
    {
        // Only the first touch is checked, and only on the frame it ends.
        if (UnityEngine.Input.touchCount > 0 && UnityEngine.Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            if (UnityEngine.Input.GetTouch(0).position.y > Screen.height * screenHeightBottomOffset)
            {
                var ray = cam.ScreenPointToRay(UnityEngine.Input.GetTouch(0).position);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, rayWidth, mask))
                {
                    var holder = hitInfo.collider.GetComponent<InteractiveObject>();
                    if (holder)
                    {
                        holder.OnInteraction();
                    }
                }
            }
        }
    }
}
