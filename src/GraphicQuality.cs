/*
 * When isShown is set, writes the current quality level index into the attached Text on enable;
 * otherwise it clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]
public class GraphicQuality : MonoBehaviour
{
    public bool isShown = false;

    void OnEnable ()
    {
        GetComponent<Text>().text = isShown ? "Quality level : " + QualitySettings.GetQualityLevel().ToString() : string.Empty;
    }
}
