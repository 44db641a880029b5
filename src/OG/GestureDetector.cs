/*
 * Turns mouse or touch input into press, release, swipe, drag and pinch-zoom events, optionally
 * only inside the touchOverlay rectangle. Each frame it checks the overlay bounds, handles press
 * and release, then while pressed reports either a zoom delta for two fingers or the movement
 * since the last frame. The most recently enabled instance is exposed through Instance.
 */
using UnityEngine;

namespace OG
{
    public class GestureDetector : MonoBehaviour
    {
        public delegate void SwipeDelegate(Vector2 swipeVector);
        public event SwipeDelegate onSwipe;

        public enum MouseEvent
        {
            UP,
            DOWN
        }
        public delegate void MouseDelegate(MouseEvent e, Vector2 arg);
        public event MouseDelegate onMouseEvent;
        public delegate void MoveDelegate (Vector2 swipeVector);
        public event MoveDelegate onMove;

        public delegate void ZoomDelegate(float zoomDelta);
        public event ZoomDelegate onZoom;

        private static GestureDetector instance;
        public static GestureDetector Instance { get { return instance; } }

        public RectTransform touchOverlay;
        private Vector3 prevTouchPosition;
        private bool isPressed;

        private Canvas canvas;

        void Awake()
        {
            canvas = GetComponentInParent<Canvas>();
            // Without a parent Canvas the overlay bounds check is skipped, since it needs the
            // canvas scale factor.
            if (canvas == null && touchOverlay != null)
            {
                Debug.Log ("GestureDetector have to be a child of Canvas for access to extended touch functionality.");
            }
        }

        void OnEnable()
        {
            instance = this;
        }
		
        void OnDisable()
        {
            isPressed = false;
        }

        void Update()
        {
            if (touchOverlay != null && canvas != null)
            {
                // The overlay's position is taken as its top-left corner and its size is scaled to
                // screen pixels, e.g. 100 wide at scale factor 2 spans 200 pixels.
                Vector3 topLeftCorner = touchOverlay.position;
                Rect rect = touchOverlay.rect;
                Vector3 mousePos = Input.mousePosition;

                if (mousePos.x < topLeftCorner.x || mousePos.x > topLeftCorner.x + rect.width * canvas.scaleFactor ||
                    mousePos.y > topLeftCorner.y || mousePos.y < topLeftCorner.y - rect.height * canvas.scaleFactor)
                {
                    // Leaving the overlay cancels the press without raising UP or a swipe.
                    isPressed = false;
                    return;
                }
            }

            if (Input.GetMouseButtonDown(0) && !isPressed)
            {
                isPressed = true;
                prevTouchPosition = Input.mousePosition;

                if (onMouseEvent != null)
                    onMouseEvent(MouseEvent.DOWN, Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (onSwipe != null)
                {
                    // The swipe is measured from the last tracked position, which dragging updates
                    // every frame, so after any dragging it covers only the final frame's
                    // movement.
                    onSwipe(Input.mousePosition - prevTouchPosition);
                }

                if (onMouseEvent != null)
                    onMouseEvent(MouseEvent.UP, Input.mousePosition);

                isPressed = false;
            }

            if (!isPressed) return;

            if (Input.touchCount == 2 && onZoom != null)
            {
                var touchZero = Input.GetTouch(0);
                var touchOne = Input.GetTouch(1);

                var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                var prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                var currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                // Positive when the fingers move together: a distance going from 200 to 150 gives
                // 50.
                var zoomDelta = prevMagnitude - currentMagnitude;

                onZoom(zoomDelta);
            } else
            if (onMove != null)
            {
                onMove(Input.mousePosition - prevTouchPosition);
            }

            prevTouchPosition = Input.mousePosition;
        }
    }
}
