/*
 * Keeps this component enabled by turning it back on whenever it gets disabled.
 */
using UnityEngine;

public class CoroutineHost : MonoBehaviour
{
    void OnDisable()
    {
        enabled = true;
    }
}
