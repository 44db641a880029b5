/*
 * Drop-off trigger. On every physics step that a collider tagged tagName belongs to a vehicle
 * slower than speedTreshold, it asks the girl to get out.
 */
using UnityEngine;
using EVP;

public class GirlFinishController : MonoBehaviour
{
    public GirlController girl;

    public float speedTreshold = 0.1f;
    [Space]
    public string tagName = "Player";

    void OnTriggerStay (Collider c)
    {
        if (c.gameObject.CompareTag (tagName))
        {
            VehicleController vc = c.GetComponentInParent<VehicleController>();
            if (vc)
            {
                if (vc.speed < speedTreshold)
                {
                    // Repeated calls while the vehicle stays stopped do nothing, because
                    // OnRequestGirlGetOut returns once sit is false.
                    girl.OnRequestGirlGetOut();
                }
            }
        }
    }
}
