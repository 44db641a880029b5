/*
 * Scrolls the renderer's main texture vertically at scrollSpeed while the renderer is enabled. The
 * offset comes from total game time, so 4 s at 0.5 gives -2.
 */
using UnityEngine;

public class MovingTexture : MonoBehaviour {

private Renderer rend;
public float scrollSpeed = 0.5f;
 
	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if (rend.enabled) {
			float offset = Time.time * scrollSpeed;
			rend.material.SetTextureOffset ("_MainTex", new Vector2 (0, -offset));
		}
	}
}
