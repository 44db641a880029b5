/*
 * Relays the component's enable and disable callbacks to two inspector-assigned events.
 */
using UnityEngine;

public class ObjectEvents : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent onEnabled, onDisabled;

    private void OnEnable()
    {
        onEnabled.Invoke();
    }

    private void OnDisable()
    {
        onDisabled.Invoke();
    }
}
