/*
 * Tints the sign image by speed: UpdateSigh maps |speed|/25, clamped to 0–1, onto colorGradient
 * and blends alpha from startAlpha to endAlpha, so both 12.5 and -12.5 give the midpoint.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignController : MonoBehaviour
{
    public Text text;
    public Image image;

    [Range(0f, 1f)] public float startAlpha;

    [Space]
    public float speedLimit = 25;

    [Space]
    public Gradient colorGradient = new Gradient();

    [Range(0f, 1f)] public float endAlpha = 1f;

    public void UpdateSigh(float speed)
    {
        float t = Mathf.Clamp01(Mathf.Abs(speed) / 25f);

        Color color = colorGradient.Evaluate(t);
        color.a = Mathf.Lerp(startAlpha, endAlpha, t);
        image.color = color;
    }
}
