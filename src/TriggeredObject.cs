/*
 * While an object with the given tag is inside this trigger, activates triggeredObjects and
 * deactivates triggeredObjectsToDisable. On exit, and in Start and OnDisable, it restores the
 * resting state: the first set off and the second set on.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class TriggeredObject : MonoBehaviour
{
    public GameObject[] triggeredObjects = { };
    public GameObject[] triggeredObjectsToDisable = { };

    [Space]
    public string tagName = "Player";

    private void Start()
    {
        foreach (GameObject obj in triggeredObjects)
        {
            obj.SetActive(false);
        }
        foreach (GameObject trObj in triggeredObjectsToDisable)
        {
            trObj.SetActive(true);
        }
    }

    private void OnDisable()
    {
        foreach (GameObject obj in triggeredObjects)
        {
            obj.SetActive(false);
        }
        foreach (GameObject trObj in triggeredObjectsToDisable)
        {
            trObj.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.CompareTag(tagName))
        {
            foreach (GameObject obj in triggeredObjects)
            {
                obj.SetActive(true);
            }
            foreach (GameObject trObj in triggeredObjectsToDisable)
            {
                trObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Entries are not counted. With two tagged colliders inside, the first one to leave restores
    /// the resting state even though the other is still inside.
    /// </summary>
    private void OnTriggerExit(Collider c)
    {
        if (c.gameObject.CompareTag(tagName))
        {
            foreach (GameObject obj in triggeredObjects)
            {
                obj.SetActive(false);
            }
            foreach (GameObject trObj in triggeredObjectsToDisable)
            {
                trObj.SetActive(true);
            }
        }
    }
}
