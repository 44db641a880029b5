/*
 * On enable, gives every CarColorChanger among the children its own random pick from randomColors;
 * an empty array leaves them untouched.
 */
using UnityEngine;

public class CarColorRandomizer : MonoBehaviour
{
    public Color[] randomColors = new Color[0];

    void OnEnable()
    {
        if (randomColors.Length > 0)
        {
            CarColorChanger[] painters = GetComponentsInChildren<CarColorChanger>();
            foreach (CarColorChanger painter in painters)
            {
                // The integer Random.Range excludes its maximum, so indices run from 0 to
                // Length-1.
                painter.SetColor(randomColors[Random.Range(0, randomColors.Length)]);
            }
        }
    }
}
