/*
 * Applies paint to a set of renderers from an AvailableColors entry, a CarTuningController entry,
 * or a plain Color. The last two write all four mask channels on ColorMask/Standard shaders and
 * the main color on other shaders.
 */
using UnityEngine;

public class CarPainter : MonoBehaviour
{
    public bool useClone;
    [Space]
    public Renderer[] renderers = new Renderer[0];

    private Material clone;

    public void SetColor(AvailableColors.ColorState c)
	{
		foreach (Renderer rend in renderers)
		{
			Material mat = c.material;
			// Writes into the entry's material asset itself, so anything else using that material
			// changes too.
			mat.SetColor("_RedColor", c.color);
			mat.SetColor("_BlueColor", c.color);
			mat.SetColor("_GreenColor", c.color);
			mat.SetColor("_AlphaColor", c.color);
			rend.material = mat;
		}
	}

    public void SetColor(CarTuningController.ColorState c)
	{
		// With useClone each call makes a fresh copy and destroys the previous one, so at most one
		// clone is held.
		Material mat = useClone ? Instantiate(c.material) : c.material;
		if (useClone)
		{
			Destroy(clone);
			clone = mat;
		}
		if (mat.shader.name.Contains("ColorMask/Standard"))
		{
			mat.SetColor("_RedColor", c.color);
			mat.SetColor("_BlueColor", c.color);
			mat.SetColor("_GreenColor", c.color);
			mat.SetColor("_AlphaColor", c.color);
		}
		else
		{
			mat.color = c.color;
		}
		foreach (Renderer rend in renderers)
		{
			rend.material = mat;
		}
	}

	public void SetColor(Color color)
	{
		foreach (Renderer rend in renderers)
		{
			// The material property gives a per-renderer instance; sharedMaterial edits the asset
			// that every renderer using it shows.
			Material mat = useClone ? rend.material : rend.sharedMaterial;
			if (mat.shader.name.Contains("ColorMask/Standard"))
			{
				mat.SetColor("_RedColor", color);
				mat.SetColor("_BlueColor", color);
				mat.SetColor("_GreenColor", color);
				mat.SetColor("_AlphaColor", color);
			}
			else
			{
				mat.color = color;
			}
			rend.material = mat;
		}
	}
}
