/*
 * Puts activeMaterial on the renderer while this component is enabled and defaultMaterial while it
 * is disabled; SwitchEnableState flips between the two.
 */
using UnityEngine;



public class DynamicMaterial : MonoBehaviour {



	public Renderer meshRenderer;



	[Space]

	public Material activeMaterial;

	public Material defaultMaterial;



	void OnEnable() {

		if (meshRenderer) {

			meshRenderer.material = activeMaterial;

		}

	}



	void OnDisable(){

		if (meshRenderer) {

			meshRenderer.material = defaultMaterial;

		}

	}



	public void SwitchEnableState() {

		enabled = !enabled;

	}

}
