/*
 * Makes a lamp flicker by switching all its child objects. Each cycle gives two quick off-on
 * flashes with waits of up to 0.2 seconds, then a steady on period of 1 to 5 seconds, and repeats
 * forever.
 */
using UnityEngine;
using System.Collections;

public class BrokenLamp : MonoBehaviour
{
	void Start ()
    {
        // Started by name, so StopCoroutine("Blinking") can stop it.
        StartCoroutine("Blinking");
	}

    void Update()
    {
    }

    IEnumerator Blinking()
    {
        while (true)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(Random.Range(0, 0.2f));

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(Random.Range(0, 0.2f));

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(Random.Range(0, 0.2f));

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }

            // The long wait ends each cycle with the children active, so the lamp is lit most of
            // the time.
            yield return new WaitForSeconds(Random.Range(1.0f, 5.0f));
        }
    }
}
