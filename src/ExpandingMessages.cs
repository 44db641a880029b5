/*
 * Animates a UI text that grows and fades, then destroys itself after lifeTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class ExpandingMessages : MonoBehaviour {

    public float speed = 100;
    public float lifeTime = 2;
    public Color color;

    RectTransform myRectTransform;
    Text myText;
    float alpha = 1;

    IEnumerator Start()
    {
        myRectTransform = GetComponent<RectTransform>();
        myText = GetComponent<Text>();
        // The text starts at its parent's origin.
        myRectTransform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }

    void Update()
    {
        // Each scale axis grows by speed units per second.
        myRectTransform.localScale = new Vector3(myRectTransform.localScale.x + Time.deltaTime * speed, myRectTransform.localScale.y + Time.deltaTime * speed, myRectTransform.localScale.z + Time.deltaTime * speed);
        // With the default lifeTime of 2, alpha reaches 0 just as the object is destroyed.
        alpha -= Time.deltaTime * 0.5f;
        myText.color = new Color(color.r, color.g, color.b, alpha);
    }
}
