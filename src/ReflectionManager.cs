/*
 * Sets one texture property on every material of every renderer under the car, including inactive
 * ones.
 */
using UnityEngine;

// Gives a car's materials the level's reflection texture.
public class ReflectionManager : MonoBehaviour
{
    public Texture reflection;
    public string textureProperty = "_Cube";

    public void ApplyReflection(GameObject car)
    {
        foreach (Renderer r in car.GetComponentsInChildren<Renderer>(true))
        {
            // Renderer.materials returns per-renderer copies, so the shared material assets stay
            // unchanged.
            foreach (Material m in r.materials)
            {
                m.SetTexture(textureProperty, reflection);
            }
        }
    }
}
