// Stand-in for DOTween (DG.Tweening: Tween, Tweener, ShortcutExtensions, TweenExtensions): transform tweens that interpolate over time on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal Component target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal bool active = true;
        internal bool paused;

        public void Complete()
        {
            elapsed = duration;
            apply(1f);
            active = false;
        }

        // Advances by dt with DOTween's default ease (OutQuad); false once finished.
        internal bool Step(float dt)
        {
            if (!active)
                return false;
            if (!target)
            {
                active = false;
                return false;
            }
            elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(1f - (1f - t) * (1f - t));
            if (t >= 1f)
                active = false;
            return active;
        }
    }

    public class Tweener : Tween
    {
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return TweenRunner.Add(target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.rotation;
            Quaternion end = Quaternion.Euler(endValue);
            return TweenRunner.Add(target, duration, t => target.rotation = Quaternion.Slerp(start, end, t));
        }

        // Jumps every running tween of the target to its end; returns how many were completed.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return TweenRunner.CompleteAll(target);
        }
    }

    // Pause, Play and IsPlaying of a tween; as in DOTween, a null tween is left alone and is not playing.
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.paused = true;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.paused = false;
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && !t.paused;
        }
    }

    // The hidden object (created on demand, kept across scene loads) whose Update advances the running tweens.
    public class TweenRunner : MonoBehaviour
    {
        static TweenRunner s_instance;
        readonly List<Tween> m_tweens = new List<Tween>();

        static TweenRunner Instance
        {
            get
            {
                if (!s_instance)
                {
                    GameObject go = new GameObject("[DOTween]");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<TweenRunner>();
                }
                return s_instance;
            }
        }

        internal static Tweener Add(Component target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener { target = target, duration = duration, apply = apply };
            Instance.m_tweens.Add(tween);
            return tween;
        }

        internal static int CompleteAll(Component target)
        {
            if (!s_instance)
                return 0;
            int count = 0;
            foreach (Tween tween in s_instance.m_tweens)
            {
                if (tween.active && tween.target == target)
                {
                    tween.Complete();
                    count++;
                }
            }
            s_instance.m_tweens.RemoveAll(tw => !tw.active);
            return count;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            for (int i = 0; i < m_tweens.Count; i++)
                m_tweens[i].Step(dt);
            m_tweens.RemoveAll(tw => !tw.active);
        }
    }
}
