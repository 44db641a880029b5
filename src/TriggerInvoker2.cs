/*
 * Extends the tag/layer trigger with an exclusion list. When the touching collider sits on any
 * listed transform or one of its descendants, the matching Excluded event fires instead and the
 * base filter is skipped. With an empty list the class behaves exactly like TriggerInvoker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerInvoker2 : TriggerInvoker
{
    [Space]
    public UnityEvent enterExcluded;

    public UnityEvent stayExcluded;
    public UnityEvent exitExcluded;

    [Space]
    public List<Transform> excludeChildrens = new List<Transform>();

    protected override void OnTriggerEnter(Collider c)
    {
        foreach (Transform excludeTransform in excludeChildrens)
        {
            // GetComponentsInChildren<Transform> includes the listed transform itself but skips
            // inactive children, so a collider on an inactive descendant does not count as
            // excluded. The list is rebuilt on every callback.
            List<Transform> childrenTransforms = new List<Transform>(excludeTransform.GetComponentsInChildren<Transform>());

            if(childrenTransforms.Contains(c.transform))
            {
                enterExcluded.Invoke();
                return;
            }
        }

        base.OnTriggerEnter(c);
    }

    protected override void OnTriggerExit(Collider c)
    {
        foreach (Transform excludeTransform in excludeChildrens)
        {
            List<Transform> childrenTransforms = new List<Transform>(excludeTransform.GetComponentsInChildren<Transform>());

            if (childrenTransforms.Contains(c.transform))
            {
                exitExcluded.Invoke();
                return;
            }
        }

        base.OnTriggerExit(c);
    }
    protected override void OnTriggerStay(Collider c)
    {
        foreach (Transform excludeTransform in excludeChildrens)
        {
            List<Transform> childrenTransforms = new List<Transform>(excludeTransform.GetComponentsInChildren<Transform>());

            if (childrenTransforms.Contains(c.transform))
            {
                stayExcluded.Invoke();
                return;
            }
        }

        base.OnTriggerStay(c);
    }
}
