/*
 * Raises inspector-assigned UnityEvents when a collider enters, stays in or leaves this object's
 * trigger. Colliders are filtered either by the other object's tag or by passing its layer to
 * IsMaskContainsLayer with the mask. The three callbacks share the same filter and are virtual, so
 * a subclass can screen colliders before it. Unity sends these messages only for trigger colliders
 * with a Rigidbody involved. Stay is sent on every physics step while the overlap lasts.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerInvoker : MonoBehaviour
{
    public enum Type
    {
        TAG,
        LAYER,
    }

    [SerializeField]
    public UnityEvent enter;

    [SerializeField]
    public UnityEvent stay;

    [SerializeField]
    public UnityEvent exit;

    [Space]
    public Type type;

    [Space]
    public string tagName = "Player";
    /// <summary>
    /// ~0 sets every bit of the mask.
    /// </summary>
    public LayerMask mask = ~0;

    protected virtual void OnTriggerEnter(Collider c)
    {
        switch (type)
        {
            case Type.TAG:
                if (c.gameObject.CompareTag(tagName))
                {
                    enter.Invoke();
                }

                break;

            case Type.LAYER:
                if (mask.IsMaskContainsLayer(c.gameObject.layer))
                {
                    enter.Invoke();
                }

                break;
        }
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        switch (type)
        {
            case Type.TAG:
                if (c.gameObject.CompareTag(tagName))
                {
                    stay.Invoke();
                }

                break;

            case Type.LAYER:
                if (mask.IsMaskContainsLayer(c.gameObject.layer))
                {
                    stay.Invoke();
                }

                break;
        }
    }

    protected virtual void OnTriggerExit(Collider c)
    {
        switch (type)
        {
            case Type.TAG:
                if (c.gameObject.CompareTag(tagName))
                {
                    exit.Invoke();
                }

                break;

            case Type.LAYER:
                if (mask.IsMaskContainsLayer(c.gameObject.layer))
                {
                    exit.Invoke();
                }

                break;
        }
    }
}
