/*
 * Exposes an inspector-configured event that OnInteraction fires, then logs the game object's
 * name.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    [System.Serializable]
    public class Interaction : UnityEngine.Events.UnityEvent
    {
    }

    [SerializeField] public Interaction interaction;

    public void OnInteraction()
    {
        interaction.Invoke();
        Debug.Log(gameObject.name + ": interacted");
    }
}
