/*
 * On its first collision with the player-tagged object it adds a Rigidbody so physics takes over,
 * and triggered stops a second one from being added.
 */
using UnityEngine;

public class svetofor : MonoBehaviour
{
    private bool triggered;

    void Start()
    {

    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == Constants.PLAYER_TAG && !triggered)
        {
            triggered = true;
            this.gameObject.AddComponent<Rigidbody>();
        }
    }
}
