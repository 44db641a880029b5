/*
 * On every physics step that a collider tagged tagName stays inside this trigger, the speed of its
 * parent VehicleController is sent to sign, which recolours it; other colliders are ignored.
 */
using UnityEngine;
using EVP;

public class SignUpdater : MonoBehaviour
{
    [Space]
    public string tagName = "Player";

    public SignController sign;

    private void OnTriggerStay(Collider c)
    {
        if(c.gameObject.CompareTag(tagName))
        {
            VehicleController controller = c.GetComponentInParent<VehicleController>();

            if (controller && sign)
            {
                sign.UpdateSigh(controller.speed);
            }
        }
    }
}
