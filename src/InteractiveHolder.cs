/*
 * Forwards ForceTranslate to each listed InteractiveTransform, sending all of them toward their
 * default or their target pose.
 */
using UnityEngine;

public class InteractiveHolder : MonoBehaviour
{
    public InteractiveTransform[] interactiveTransforms = new InteractiveTransform[0];

    public void ForceTranslate(bool toDefault)
    {
        foreach (var trans in interactiveTransforms)
        {
            trans.ForceTranslate(toDefault);
        }
    }
}
