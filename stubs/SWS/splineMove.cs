// Stand-in for Simple Waypoint System (SWS.PathManager, SWS.splineMove): moves its object along a path of waypoints at a speed, on the player loop.
using DG.Tweening;
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints = new Transform[0];
    }

    public class splineMove : MonoBehaviour
    {
        public enum LoopType { none, loop }

        public PathManager pathContainer;
        public bool onStart = true;
        public float speed = 5f;
        public LoopType loopType = LoopType.loop;
        public bool orientToPath = true;
        public string animationTag = "Speed";
        public int currentPoint;

        // The path tween, as SWS keeps it: Pause pauses it, Resume plays it, and it stops playing at the end of a path
        // that does not loop. This stand-in makes the moves itself; the tween holds the state.
        public Tweener tween;

        Vector3[] m_points = new Vector3[0];
        float m_resumeTime;

        protected virtual void Start()
        {
            if (onStart)
                StartMove();
        }

        public void StartMove()
        {
            if (pathContainer == null || pathContainer.waypoints.Length < 2)
                return;
            currentPoint = 0;
            CreateTween();
            transform.position = m_points[0];
        }

        protected virtual void CreateTween()
        {
            Transform[] wps = pathContainer.waypoints;
            m_points = new Vector3[wps.Length];
            for (int i = 0; i < wps.Length; i++)
                m_points[i] = wps[i].position;
            tween = new Tweener();
        }

        public void Pause(float seconds = 0f)
        {
            tween.Pause();
            m_resumeTime = seconds > 0f ? Time.time + seconds : 0f;
        }

        public void Resume()
        {
            tween.Play();
        }

        void Update()
        {
            if (tween == null || !tween.active)
                return;
            if (!tween.IsPlaying())
            {
                if (m_resumeTime <= 0f || Time.time < m_resumeTime)
                    return;
                tween.Play();
            }

            float step = speed * Time.deltaTime;
            Vector3 pos = transform.position;
            for (int n = 0; step > 0f && n <= m_points.Length; n++)
            {
                int next = currentPoint + 1;
                if (next >= m_points.Length)
                {
                    if (loopType == LoopType.none)
                    {
                        tween.active = false;
                        break;
                    }
                    next = 0;
                }
                Vector3 to = m_points[next];
                float dist = Vector3.Distance(pos, to);
                if (dist > step)
                {
                    Vector3 dir = (to - pos) / dist;
                    pos += dir * step;
                    if (orientToPath)
                        transform.rotation = Quaternion.LookRotation(dir);
                    break;
                }
                pos = to;
                step -= dist;
                currentPoint = next;
            }
            transform.position = pos;
        }
    }
}
