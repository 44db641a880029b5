/*
 * Moves a minimap image or a player marker in proportion to the target's world position, and
 * rotates the marker with the target's yaw; this happens in OnGUI, so it can run several times per
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapController : MonoBehaviour
{
    public Transform target;
    
    [Space]
    public MapType mapType;

    [Space] 
    public RectTransform minimapRect;
    public RectTransform positionRect;
    
    [Header("Editor")]
    public bool drawPath;
    public MinimapPathGraphic pathGraphic;

    [Header("Player position")]
    public Vector3 rotationOffset = Vector3.zero;
    [Header("Map")]
    public Vector3 positionOffset = Vector3.zero;

    [Range(0.0001f, 10)]
    public float scaleFactor = 0.261f;

    void Start()
    {
        Image img = minimapRect.GetComponent<Image>();
        if (img)
        {
            img.preserveAspect = true;
        }
    }

    void OnGUI()
    {
        if (target && minimapRect)
        {
            // World x and z become UI x and y after scaling and the swap below, e.g. target
            // (10,2,40) at scale 0.25 with zero offset gives (2.5,10,0.5).
            Vector3 newPos = positionOffset + target.position * scaleFactor;
            newPos = positionOffset + target.position * scaleFactor;
            float newZ = newPos.y;
            newPos.y = newPos.z;
            newPos.z = newZ;
            switch (mapType)
            {
                // DYNAMIC moves the map image and only rotates the marker; STATIC moves the marker
                // over a fixed map.
                case MapType.DYNAMIC_MAP:
                    minimapRect.localPosition = newPos;
                    positionRect.localEulerAngles = new Vector3(0, 0, -(target.rotation.eulerAngles + rotationOffset).y); 
                    break;

                case MapType.STATIC_MAP:
                    positionRect.localPosition = newPos;
                    positionRect.localEulerAngles = new Vector3(0, 0, -(target.rotation.eulerAngles + rotationOffset).y); 
                    break;
            }

            if (drawPath && pathGraphic != null)
            {
                pathGraphic.DrawPoint(newPos);
            }
        }
    }

    public enum MapType
    {
        STATIC_MAP, DYNAMIC_MAP
    }

}
