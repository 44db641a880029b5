/*
 * Shows the place object while a collider tagged Player is inside this trigger and hides it when
 * that collider leaves.
 */
using UnityEngine;

public class GasStationTrigger : MonoBehaviour
{
    public GameObject place;

    private void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            place.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            place.SetActive(false);
        }
    }
}
