/*
 * Shows one player's stats in a slot, and Clear returns the slot to its empty look.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoHolder : MonoBehaviour {

	public GameObject mainPanel;
	public GameObject placeholderObject;
	[Space]
	public Image CarIcon;
	public Text NameText;
	public Image ratingStar;
	public Text levelText;
	public Text wins;
	public Text looses;
	public Text winLooseRate;
	public GameObject readyObject;

	/// <summary>
	/// The placeholder swap happens only when both panels are assigned. Every other field is
	/// null-checked, so a partly wired slot can still be cleared: texts reset to zero, the name to
	/// empty, and the ready marker is hidden.
	/// </summary>
	public void Clear(){
		if (placeholderObject != null && mainPanel != null) {
			placeholderObject.SetActive (true);
			mainPanel.SetActive (false);
		}
		if (CarIcon != null)
			CarIcon.sprite = null;
		if (NameText != null)
			NameText.text = string.Empty;
		if (levelText != null)
			levelText.text = "0";
		if (wins != null)
			wins.text = "0";
		if (looses != null)
			looses.text = "0";
		if (winLooseRate != null)
			winLooseRate.text = "0.0";
		if (readyObject)
			readyObject.SetActive (false);
	}

}
