using UnityEngine;
using System.Collections;

public class TranslatingPanel : MonoBehaviour {

    public float speed = 100.0f;
    private Vector3 start = new Vector3(0f, 60f, 0f);
    private Vector3 end = Vector3.zero;

    public bool movingImmediatly;
    public float delayBeforeHide;

    private Transform myTrans;
    private bool isMoving;

    private float startTime;
    private float journeyLength;
	// Use this for initialization
	void OnEnable ()
    {
        myTrans = transform;

        if (movingImmediatly)
        {
            Show(true);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (isMoving)
        {
            // Distance moved = time * speed.
            float distCovered = (Time.time - startTime) * speed;

            // Fraction of journey completed = current distance divided by total distance.
            float fracJourney = distCovered / journeyLength;

            // Set our position as a fraction of the distance between the markers.
            myTrans.localPosition = Vector3.Lerp(start, end, fracJourney);

            if(myTrans.localPosition == end)
            {
                isMoving = false;
            }
        }
	}

    public void Show(bool show)
    {
        if(show)
        {
            start = myTrans.localPosition;
	        startTime = Time.time;
            start = new Vector3(0f, 60f, 0f);
            end = Vector3.zero;
	        journeyLength = Vector3.Distance(start, end);
            isMoving = true;
        }
        else
        {
            StartCoroutine("HudRaceSetInactive");
        }
    }
    private IEnumerator HudRaceSetInactive()
    {
        yield return new WaitForSeconds(delayBeforeHide);

        start = myTrans.localPosition;
        startTime = Time.time;
        end = new Vector3(0f, 60f, 0f);
        start = Vector3.zero;
        journeyLength = Vector3.Distance(start, end);
        isMoving = true;
    }
 
}
