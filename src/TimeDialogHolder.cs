/*
 * A dialog holder with a remaining-time text and a color state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeDialogHolder : DialogHolder
{
	public Text timeRemainingText;

	[HideInInspector]
	public AvailableColors.ColorState colorState;
}
