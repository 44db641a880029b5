/*
 * Moves itself to a random spawn point on start and, once the player touches it, hides and reports
 * the pickup to the main GameController3.
 */
using UnityEngine;

public class SirenSphere : MonoBehaviour
{
    void Start()
    {
        transform.position = FindObjectOfType<SirenSpherePlace>().GetRandomPlace();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(Constants.PLAYER_TAG))
        {
            this.gameObject.SetActive(false);
            GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().SirenTaked(0f);
        }
    }

}
