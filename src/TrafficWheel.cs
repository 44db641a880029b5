/*
 * Spins a traffic car's wheel while its parent spline tween plays, and disables itself while off
 * screen so hidden wheels do no work.
 */
using DG.Tweening;
using UnityEngine;

public class TrafficWheel : MonoBehaviour
{
    public Vector3 wheelDirection;
    public float speed;

    public bool Stoped { get; set; }

    Transform m_transform;
    SWS.splineMove m_splineMove;

    void Start()
    {
        m_transform = transform;
        m_splineMove = GetComponentInParent<SWS.splineMove>();

        speed = (m_splineMove) ? m_splineMove.speed : speed;
    }

    void FixedUpdate()
    {
        if (m_splineMove && m_splineMove.tween.IsPlaying())
        {
            // The turn is in degrees per physics step: speed 10 at a 0.02 s step turns the wheel
            // 10 degrees.
            m_transform.Rotate(wheelDirection, Time.fixedDeltaTime * speed * 50);
        }
    }

    void OnBecameVisible()
    {
        enabled = true;
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }
}
