/*
 * When enabled, turns on the _EMISSION keyword of the renderer's material and sets each named
 * colour property to its enabled value. When disabled, it sets each property to its disabled
 * value.
 */
using UnityEngine;

using UnityEngine.UI;



public class DynamicShaderColors : MonoBehaviour {



	public Renderer renderer;



	[Space]

	public DynamicColor[] colors = new DynamicColor[0];



	void OnEnable() {

		if (renderer) {

			renderer.material.EnableKeyword ("_EMISSION");



			foreach(DynamicColor color in colors) {

				renderer.material.SetColor(color.colorName, color.enabled);

			}

		}

	}



	void OnDisable() {

		if (renderer) {

			foreach(DynamicColor color in colors) {

				renderer.material.SetColor(color.colorName, color.disabled);

			}

		}

	}



	[System.Serializable]

	public class DynamicColor {

		/// <summary>
		/// Name of the shader colour property to set, such as _EmissionColor.
		/// </summary>
		public string colorName = "_ShaderColorName";



		[Space]

		public Color disabled = Color.black;

		public Color enabled = Color.white;

	}

}
