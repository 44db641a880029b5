/*
 * Holds references to a button, its image, cost text and cost object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostButton : MonoBehaviour
{
    public GameObject cost;
    public Text costText;
    public Image image;
    public Button button;
}
