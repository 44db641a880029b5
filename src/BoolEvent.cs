/*
 * A serializable UnityEvent that takes a bool, so such events can be set up in the Unity
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class BoolEvent : UnityEngine.Events.UnityEvent<bool>
{
    // Intentionally blank
}
