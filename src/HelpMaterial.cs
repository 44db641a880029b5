/*
 * Pulses a material's colour back and forth between minColor and maxColor, taking duration seconds
 * each way. Disabling the component leaves the colour at minColor.
 */
using UnityEngine;

public class HelpMaterial : MonoBehaviour
{
    public Material material;
    [Space]
    public float duration = 5.0f;

    [Space]
    public Color minColor = Color.black;
    public Color maxColor = Color.grey;

    private float timer;

    bool up = true;

    void OnEnable ()
    {
        up = true;
        timer = 0f;
    }

    void OnDisable()
    {
        material.color = minColor;
    }

	void Update ()
    {
        if (up)
        {
            if (timer < duration)
            {
                timer += Time.deltaTime;
            }
            else
            {
                up = false;
            }
        }
        else
        {
            if (timer >= 0.0f)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                up = true;
            }
        }

        // The ratio can overshoot 0..1 by one frame's delta, but Color.Lerp clamps it. For
        // example, a timer of 5.02 with a duration of 5 gives maxColor.
        material.color = Color.Lerp(minColor, maxColor, timer / duration);
    }
}
