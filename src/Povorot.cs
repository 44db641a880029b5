/*
 * Blinks the target object by flipping its active state every speed seconds. Enabling the
 * component restarts the cycle with the target shown; with speed 0.5 it is visible for 0.5 s, then
 * hidden for 0.5 s.
 */
using UnityEngine;

public class Povorot : MonoBehaviour
{
    public bool anotherDirection;
    public GameObject target;
    public float speed = 0.5f;
    private float timer;
    
    void Start()
    {
        timer = speed;
    }
    
    void Update ()
	{
	    if (target == null)
	    {
	        return;
	    }
	    timer -= Time.deltaTime;
        if (timer <= 0)
        {
            timer = speed;
            SetLightsEnabled(!isLightsEnabled());
        }
	}
    void OnEnable()
    {
        timer = speed;
        SetLightsEnabled(true);
    }

    void SetLightsEnabled(bool value)
    {
        if (target != null)
        {
            target.SetActive(value);
        }
    }

    public bool isLightsEnabled()
    {
        return target != null && target.activeSelf;
    }
}
