/*
 * Scrolls the wave offset on the renderer's shared material from elapsed time, so every object
 * using that material animates together, including in the editor. For example, speed.x 2, scale
 * 0.1 and time 60 give t = 3, so the x offset is 0.6.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	public class WaterBasic : MonoBehaviour
	{
		private void Update()
		{
			Renderer r = GetComponent<Renderer>();
			if (!r)
				return;
			Material mat = r.sharedMaterial;
			if (!mat)
				return;

			Vector4 speed = mat.GetVector("WaveSpeed");
			float scale   = mat.GetFloat("_WaveScale");
			float t       = Time.time / 20.0f;
			Vector4 offsetClamped = speed * (t * scale);

			// Wrapping each component into [0,1) stops the offset from growing without bound.
			offsetClamped = new Vector4(
				Mathf.Repeat(offsetClamped.x, 1f),
				Mathf.Repeat(offsetClamped.y, 1f),
				Mathf.Repeat(offsetClamped.z, 1f),
				Mathf.Repeat(offsetClamped.w, 1f));
			mat.SetVector("_WaveOffset", offsetClamped);
		}
	}
}
