/*
 * Eases the CanvasGroup alpha from startValue toward endValue with SmoothDamp over roughly
 * durationTime seconds. It restarts at startValue on enable and resets to startValue on disable.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupShower : MonoBehaviour
{
	CanvasGroup group;

    [Space]
    public float startValue;

    /// <summary>
    /// SmoothDamp's running velocity carries across frames and is not reset on enable.
    /// </summary>
    float velocity;
    float currentValue;

    public float durationTime = 1f;
	public float endValue = 1f;

	void Update ()
	{
        currentValue = Mathf.SmoothDamp(currentValue, endValue, ref velocity, durationTime);
        UpdateGroup();
    }

	void OnEnable ()
	{
		group = GetComponent<CanvasGroup>();
        currentValue = startValue;
        UpdateGroup();
    }

	void OnDisable () 
	{
        currentValue = startValue;
        UpdateGroup();
    }

    void UpdateGroup()
    {
        group.alpha = currentValue;
    }
}
