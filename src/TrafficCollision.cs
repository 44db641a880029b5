using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrafficCollision : MonoBehaviour
{
    [Space]
    public LayerMask collisionMask = 0; // You can manualy select which layers you want to detect
    public TrafficWheel[] trafficWheels;

    private SWS.splineMove splineMove;
    private bool isCollided = false;
    private Coroutine goFurther;

    void Start()
    {
        splineMove = transform.parent.GetComponent<SWS.splineMove>();
    }

    void OnTriggerStay(Collider c)
    {
        if (Utilities.IsMaskContainsLayer(collisionMask, c.gameObject.layer))  //Check if the triger is your car taht has physics
        {
            splineMove.Pause(0);
            foreach(var tw in trafficWheels)
            {
                tw.Stoped = true;
            }

            if (goFurther != null)
            {
                StopCoroutine(goFurther);
                goFurther = null;
            }
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (Utilities.IsMaskContainsLayer(collisionMask, c.gameObject.layer))  //Check if the triger is your car taht has physics
        {
            isCollided = false;
            if (goFurther != null)
            {
                StopCoroutine(goFurther);
            }
            goFurther = StartCoroutine(GoFurther());
        }
    }

    IEnumerator GoFurther()
    {
        yield return new WaitForSeconds(2.1f);
        splineMove.Resume();
        foreach (var tw in trafficWheels)
        {
            tw.Stoped = false;
        }
    }
}
