/*
 * Sets each listed material's emission colour to its chosen colour while this component is
 * enabled, and to a stored default colour when it is disabled. Awake stores each material's
 * current emission colour as that default.
 */
using UnityEngine;



public class DynamicMaterials : MonoBehaviour {

	[Header("Dynamic materials")]

	public DynamicMaterial[] dynamicMaterials = new DynamicMaterial[0];



	void Awake() {

		foreach (DynamicMaterial dynMaterial in dynamicMaterials) {

			dynMaterial.Initialize();

		}

	}



	void OnEnable() {

		foreach (DynamicMaterial dynMaterial in dynamicMaterials) {

			dynMaterial.Apply();

		}

	}



	void OnDisable() {

		foreach (DynamicMaterial dynMaterial in dynamicMaterials) {

			dynMaterial.Revert();

		}

	}



	[System.Serializable]

	public class DynamicMaterial {
		public Material material;



		public DynamicColor emissionColor;



		public void Apply() {
			// _EmissionColor is the emission property that these methods read and write.
			material.SetColor("_EmissionColor", emissionColor.color);
		}



		public void Revert() {
			material.SetColor("_EmissionColor", emissionColor.defaultColor);
		}



		public void Initialize() {
			// Kept in the hidden defaultColor, which Revert writes back.
			emissionColor.defaultColor = material.GetColor("_EmissionColor");
		}

	}



	[System.Serializable]

	public class DynamicColor {
		public Color color;

		[HideInInspector]

		public Color defaultColor;

	}

}
