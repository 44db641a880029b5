/*
 * Merges the contact state of the CollisionDetectors below it into one flag, querying them afresh
 * on each read; inactive children are skipped, since GetComponentsInChildren leaves them out by
 * default.
 */
using UnityEngine;

// Collided while any CollisionDetector in its children is.
public class ColliderGroup : MonoBehaviour
{
    public bool IsCollided
    {
        get
        {
            foreach (CollisionDetector d in GetComponentsInChildren<CollisionDetector>())
            {
                if (d.IsCollided)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
