/*
 * Keeps one counter of enters minus exits across both trigger and collision callbacks, and raises
 * onCollide on every enter.
 */
using UnityEngine;

// Reports contacts with colliders; IsCollided holds while any is touching.
public class CollisionDetector : MonoBehaviour
{
    public delegate void CollideDelegate(Collider c);
    public event CollideDelegate onCollide;

    int contacts;

    public bool IsCollided
    {
        get { return contacts > 0; }
    }

    void OnDisable()
    {
        // Disabling resets the count, so a re-enabled detector starts out not collided.
        contacts = 0;
    }

    void OnTriggerEnter(Collider c)
    {
        Enter(c);
    }

    void OnTriggerExit(Collider c)
    {
        Exit(c);
    }

    void OnCollisionEnter(Collision c)
    {
        Enter(c.collider);
    }

    void OnCollisionExit(Collision c)
    {
        Exit(c.collider);
    }

    void Enter(Collider c)
    {
        contacts++;
        if (onCollide != null)
        {
            onCollide(c);
        }
    }

    void Exit(Collider c)
    {
        // The guard keeps the count from going negative when an exit has no matching enter, for
        // example after a reset.
        if (contacts > 0)
        {
            contacts--;
        }
    }
}
