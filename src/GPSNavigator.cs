/*
 * Draws the player marker, an optional target marker and the map image on a UI minimap by mapping
 * world XZ positions into map coordinates. OnEnable measures the world and map spans between three
 * reference points, and CalculateScreenPosition uses them to convert any world point. FixedUpdate
 * then places and scales the map each physics step, either centring the player (DYNAMIC) or
 * applying a pan offset (STATIC). Gestures, ZoomIn/ZoomOut and the UpdateZoom coroutine all change
 * the zoom through ZoomFactor.
 */
using OG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GPSNavigator : MonoBehaviour
{
    public MapType type;
    public Transform target;
    [Header("Navigation points")]
    public GPSPoint bottomLeft;
    public GPSPoint bottomRight;
    public GPSPoint topRight;
    [Header("UI")]
    public RectTransform minimapRect;
    public RectTransform positionRect;
    [Header("Player position")]
    public Vector3 rotationOffset = Vector3.zero;
    [Header("Controls")]
    public Vector2 offset;
    [Space]
    public GestureDetector gesture;
    [Space]
    public RectTransform[] legendIcons = new RectTransform[0];
    [Range(1, 30)]
    public float maxZoomFactor = 10f;
    [Space]
    public float zoomSpeed = 1f;
    public float moveSpeed = 1f;
    public float maxOffset = 200;
    [Space]
    public float zoomTime = 0.2f;
    [Header("Target")]
    public RectTransform targetTransform;

    private float zoomFactor = 1f;
    private float legendZoomFactor = 1f;

    private Vector3 mapScale = Vector3.zero;
    private Vector3 legendScale = Vector3.zero;

    /// <summary>
    /// Goal of the button zoom animation; gesture zooming does not change it.
    /// </summary>
    private float targetZoom = 1f;

    private float xDistance3d;
    private float xDistance2d;
    private float yDistance3d;
    private float yDistance2d;

    private Vector3 bottomRightPointPosition;

    private Vector3 targetScreenPosition;
    private bool moveToPlayerPosition;

    public float ZoomFactor
    {
        get { return zoomFactor; }
        // Clamps to 1..maxZoomFactor and gives legend icons the reciprocal, e.g. zoom 4 yields map
        // scale 4 and legend scale 0.25.
        set
        {
            zoomFactor = Mathf.Clamp(value, 1, maxZoomFactor);
            legendZoomFactor = 1f / zoomFactor;
            mapScale.x = zoomFactor;
            mapScale.y = zoomFactor;
            mapScale.z = zoomFactor;

            legendScale.x = legendZoomFactor;
            legendScale.y = legendZoomFactor;
            legendScale.z = legendZoomFactor;
        }
    }

    void OnEnable()
    {
        // bottomLeft and bottomRight must differ in x, and bottomRight and topRight in z, because
        // these spans are divisors in CalculateScreenPosition.
        xDistance3d = Mathf.Abs(bottomRight.pos3d.position.x - bottomLeft.pos3d.position.x);
        yDistance3d = Mathf.Abs(topRight.pos3d.position.z - bottomRight.pos3d.position.z);

        xDistance2d = Mathf.Abs(bottomRight.pos2d.x - bottomLeft.pos2d.x);
        yDistance2d = Mathf.Abs(topRight.pos2d.y - bottomRight.pos2d.y);

        bottomRightPointPosition = 
            new Vector3(bottomRight.pos3d.position.x, 0, bottomRight.pos3d.position.z);

        // Starts fully zoomed in; the flag makes the first FixedUpdate centre the pan offset on
        // the player.
        ZoomFactor = maxZoomFactor;
        targetZoom = maxZoomFactor;
        offset = Vector2.zero;

        if (gesture)
        {
            gesture.onMove += Gesture_onMove;
            gesture.onZoom += Gesture_onZoom;
        }

        moveToPlayerPosition = true;

        if (targetTransform)
        {
            targetTransform.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();

        if (gesture)
        {
            gesture.onMove -= Gesture_onMove;
            gesture.onZoom -= Gesture_onZoom;
        }
    }

    void Gesture_onZoom(float zoomDelta)
    {
        ZoomFactor += zoomDelta * zoomSpeed;
    }

    void Gesture_onMove(Vector2 swipeVector)
    {
        // Dividing by the zoom cancels the zoom applied in FixedUpdate, so a swipe moves the map
        // the same screen distance at any zoom; the offset stays within radius maxOffset, e.g.
        // (150,0) plus a swipe of (200,0) at zoom 2 gives (250,0), which is clamped to (200,0).
        offset = Vector2.ClampMagnitude(offset + swipeVector * moveSpeed * 1 / ZoomFactor, maxOffset);
    }

    void FixedUpdate()
    {
        if (minimapRect && target)
        {
            Vector3 playerScreenPos = CalculateScreenPosition(target.position);
            if (moveToPlayerPosition)
            {
                offset = -playerScreenPos;
                moveToPlayerPosition = false;
            }

            minimapRect.localScale = mapScale;

            switch (type)
            {
                case MapType.DYNAMIC:
                    // Shifting the scaled map by the player's scaled point keeps the player at the
                    // parent's origin.
                    minimapRect.localPosition = -playerScreenPos * zoomFactor;
                    positionRect.localPosition = playerScreenPos;
                    // UI z rotation turns the opposite way to world yaw, hence the negated angle.
                    positionRect.localEulerAngles = new Vector3(0, 0, -(target.rotation.eulerAngles + rotationOffset).y);
                    break;

                case MapType.STATIC:
                    minimapRect.localPosition = offset * zoomFactor;
                    positionRect.localPosition = playerScreenPos;
                    positionRect.localEulerAngles = new Vector3(0, 0, -(target.rotation.eulerAngles + rotationOffset).y);
                    break;
            }

            foreach (RectTransform tr in legendIcons)
            {
                tr.localScale = legendScale;
            }
        }
    }

    public void ZoomIn()
    {
        targetZoom = Mathf.Clamp(targetZoom + 1, 1, maxZoomFactor);
        // Cancels a running animation, and any other coroutine on this component, so only one
        // animation writes ZoomFactor.
        StopAllCoroutines();
        StartCoroutine(UpdateZoom());
    }

    public void ZoomOut()
    {
        targetZoom = Mathf.Clamp(targetZoom - 1, 1, maxZoomFactor);
        StopAllCoroutines();
        StartCoroutine(UpdateZoom());
    }

    /// <summary>
    /// Takes the vector from the point to bottomRight on the XZ plane; its sine and cosine against
    /// Vector3.back give the unsigned x distance and the z distance from bottomRight, which become
    /// fractions of the world spans and are laid off from bottomRight's map point. Example: world
    /// spans 100 (x) and 200 (z), map spans 100 and 100, bottomRight at world (100,0,0) and map
    /// (50,-50); the point (75,5,50) gives distances 25 and 50, fractions 0.25 and 0.25, result
    /// (25,-25).
    /// </summary>
    public Vector3 CalculateScreenPosition(Vector3 position3d)
    {
        position3d.y = 0;

        float lenF = (bottomRightPointPosition - position3d).magnitude;
        float angleF = Vector3.Angle(Vector3.back, bottomRightPointPosition - position3d);

        float hotF = lenF * Mathf.Sin(angleF * Mathf.Deg2Rad);
        float katF = lenF * Mathf.Sin((90 - angleF) * Mathf.Deg2Rad);

        float hotProcF = hotF / xDistance3d;
        float katProcF = katF / yDistance3d;

        return new Vector3(bottomRight.pos2d.x - xDistance2d * hotProcF, bottomRight.pos2d.y + yDistance2d * katProcF);
    }

    public void SetTarget(Transform target3dTransform)
    {
        if (targetTransform)
        {
            targetTransform.gameObject.SetActive(target3dTransform != null);

            if (target3dTransform == null)
            {
                return;
            }

            Canvas parentCanvas = GetComponentInParent<Canvas>();
            float scaleFactor = parentCanvas ? parentCanvas.scaleFactor : 1;

            targetScreenPosition = CalculateScreenPosition(target3dTransform.position);
            targetTransform.localPosition = targetScreenPosition;
        }
    }

    /// <summary>
    /// Waits one frame, then steps at fixed-delta intervals for zoomTime seconds; the lerp weight
    /// timer/zoomTime falls from 1 toward 0, so ZoomFactor moves from its starting value toward
    /// targetZoom.
    /// </summary>
    IEnumerator UpdateZoom()
    {
        yield return null;

        float timer = zoomTime;
        float startZoomValue = ZoomFactor;

        while (timer >= 0)
        {
            ZoomFactor = Mathf.Lerp(targetZoom, startZoomValue, Mathf.Clamp01(timer / zoomTime));
            yield return new WaitForSeconds(Time.fixedDeltaTime);
            timer -= Time.fixedDeltaTime;
        }
    }

    [System.Serializable]
    public class GPSPoint
    {
        public Transform pos3d;
        public Vector3 pos2d;
    }

    public enum MapType
    {
        STATIC, DYNAMIC
    }
}
