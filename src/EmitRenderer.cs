/*
 * Exposes the MeshRenderer that RequireComponent guarantees on the same GameObject, looking it up
 * on every access.
 */
using UnityEngine;

[RequireComponent (typeof(MeshRenderer))]
public class EmitRenderer : MonoBehaviour 
{
    public MeshRenderer Renderer
    {
        get
        {
            return GetComponent<MeshRenderer>();
        }
    }
}
