/*
 * Lets UI events show or hide this object by toggling its activity.
 */
using UnityEngine;

public class GUIGroup : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
