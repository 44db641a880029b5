// Stand-in for the Unity engine API (UnityEngine audio: AudioClip, AudioSource, AudioListener): not Unity, only what the game's scripts call; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float len;

        public float length { get { return len; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, len = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, spatialBlend, dopplerLevel = 1f;
        public bool loop, bypassEffects, bypassListenerEffects, bypassReverbZones;
        bool playing, paused;
        float end;

        public bool isPlaying { get { return playing && !paused && (loop || Time.time < end); } }

        public void Play() { playing = true; paused = false; time = 0f; end = Time.time + (clip ? clip.length : 0f); }
        public void Stop() { playing = false; paused = false; time = 0f; }
        public void Pause() { paused = true; }

        /// <summary>
        /// Plays nothing and creates no object in this stub, unlike Unity, which spawns a temporary
        /// AudioSource at the position to play the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
