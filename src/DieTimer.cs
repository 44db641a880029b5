/*
 * Adds up frame time from Start and destroys its GameObject on the first frame the total exceeds
 * SecondsToDie.
 */
using UnityEngine;
 
// dies in specified time
 
public class DieTimer: MonoBehaviour {
	float m_fTimer;
	public float SecondsToDie = 10.0f;
 
	void Start() {
		m_fTimer = 0.0f;
	}
 
	void Update() {
		m_fTimer += Time.deltaTime;
		if ( m_fTimer > SecondsToDie ) Destroy(gameObject);
	}
}
