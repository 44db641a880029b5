/*
 * Mirrors a camera's image by scaling its projection with invertVector before each cull; the
 * default (-1, 1, 1) flips it left to right. Mirroring reverses triangle winding, so culling is
 * inverted between OnPreRender and OnPostRender and restored afterwards for other cameras.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CameraInverter : MonoBehaviour
{
    public Vector3 invertVector = new Vector3(-1, 1, 1);

    private Matrix4x4 baseMat;
    private Camera cam;

	void Start ()
    {
        cam = GetComponent<Camera>();
        // The unmirrored projection is captured once; each frame scales this copy, so the flip
        // never compounds.
        baseMat = cam.projectionMatrix;
	}

    void OnPreCull()
    {
        cam.ResetWorldToCameraMatrix();
        cam.ResetProjectionMatrix();
        cam.projectionMatrix = baseMat * Matrix4x4.Scale(invertVector);
    }

    void OnPreRender()
    {
        GL.invertCulling = true;
    }

    void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
