/*
 * Shared names for scenes, PlayerPrefs keys and object tags, plus a timing value.
 */
using UnityEngine;

public static class Constants 
{
	public const string SHADOWS_PREF = "Shadows";
	public const string HANDS_PREF = "HandsVisible";

	/// <summary>
	/// These are static fields rather than const, so they can be reassigned at run time.
	/// </summary>
	public static string INIT_SCENE = "Init",
						MENU_SCENE = "Menu",
						LOAD_SCENE = "Preview",
						SCENE_TO_LOAD_PREF = "Level",
						VERSION_CODE_PREF = "VersionCode",
						CAR_COLOR_PREF = "CarColor",
						COLOR_STATE_PREF = "ColorState_",
						CAR_DAMAGE_PREF = "CarDamage",
						TRANSMISSION_PREF = "Transmission",
						CONTROL_TYPE_PREF = "ControlType";

	public static string PLAYER_TAG = "Player",
						PLAYER_CAR_TAG = "Car",
						MAIN_TAG = "MAIN";

    public static float FREEZE_TIME = 0.000000001f;
}
