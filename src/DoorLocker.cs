/*
 * Mirrors its own enabled state onto a set of GameObjects, activating them on enable and
 * deactivating them on disable.
 */
using UnityEngine;

public class DoorLocker : MonoBehaviour
{
    public GameObject[] interactiveObjects = new GameObject[0];

    void OnEnable()
    {
        foreach (var o in interactiveObjects)
        {
            o.SetActive(true);
        }
    }

    void OnDisable()
    {
        foreach (var o in interactiveObjects)
        {
            o.SetActive(false);
        }
    }
}
