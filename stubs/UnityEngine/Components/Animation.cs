// Stand-in for the Unity engine API (UnityEngine animation: Animator, Animation): not Unity, only what the game's scripts call; parameters and play state are kept, nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopAll = 4 }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly HashSet<int> triggers = new HashSet<int>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(StringToHash(name), out int v) ? v : 0; }
        public void SetTrigger(int id) { triggers.Add(id); }
    }

    public class Animation : Behaviour
    {
        public bool Play(string name, PlayMode mode) { return true; }
    }
}
