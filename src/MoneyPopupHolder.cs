/*
 * Shows a signed money change in the attached Text, coloured by sign, and activates the object; a
 * change of zero is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class MoneyPopupHolder : MonoBehaviour
{
    private Text text;

    public Color positiveColor = Color.green;

    public Color negativeColor = Color.red;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    public void ShowPopup(int diffSum)
    {
        if (diffSum != 0)
        {
            text = GetComponent<Text>();
            text.color = diffSum > 0 ? positiveColor : negativeColor;
            // Negative numbers already carry a minus sign, so only positives get a "+" prefix: 50
            // shows "+50" and -20 shows "-20".
            text.text = diffSum < 0 ? diffSum.ToString() : string.Format("+{0}", diffSum);
            gameObject.SetActive(true);
        }
    }
}
