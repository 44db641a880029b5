/*
 * Ties a name-tag canvas's visibility to whether this component is enabled, so enabling or
 * disabling the component shows or hides the billboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileHolder : MonoBehaviour {

	public Text nicknameText;
	public Image avatarImage;
	[Space]
	public BillboardObject billboardCanvas;

	private void OnEnable(){
		if (billboardCanvas) {
			billboardCanvas.gameObject.SetActive (true);
		}
	}

	private void OnDisable(){
		if (billboardCanvas) {
			billboardCanvas.gameObject.SetActive (false);
		}
	}
}
