/*
 * Adds one vertex at the last point passed to DrawPoint to the mesh the base Graphic builds, then
 * forgets the point.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapPathGraphic : Graphic
{
    public Color pathColor = Color.red;

    private Vector3 pathPoint = Vector3.zero;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        base.OnPopulateMesh(vh);

        // Vector3.zero means no pending point, so a point at the origin is never added.
        if (!Vector3.zero.Equals(pathPoint))
        {
            UIVertex vert;
            vert = new UIVertex();
            vert.color = pathColor;
            vert.position = pathPoint;

            vh.AddVert(vert);

            pathPoint = Vector3.zero;
        }
    }

    public void DrawPoint(Vector3 point)
    {
        pathPoint = point;
    }
}
