/*
 * Number keys 1 to 4 load the scenes at build indices 0 to 3. GlobalGUI draws the shared header
 * that each sample scene's GUI script calls first.
 */
using UnityEngine;
 
public class LogicGlobal  : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
 
	}
 
	// Use this for global scene GUI
	public static void GlobalGUI()
	{
		// GUILayout works only during an OnGUI pass, so callers must run this from OnGUI.
		GUILayout.Label	("Press 1-4 to select different sample scenes");
		GUILayout.Space	(20.0f);
	}
 
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
			Application.LoadLevel(0);
		if (Input.GetKeyDown(KeyCode.Alpha2))
			Application.LoadLevel(1);
		if (Input.GetKeyDown(KeyCode.Alpha3))
			Application.LoadLevel(2);
		if (Input.GetKeyDown(KeyCode.Alpha4))
			Application.LoadLevel(3);
	}
}
