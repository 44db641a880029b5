// Stand-in for the Unity engine API (UnityEngine audio: AudioClip, AudioSource, AudioListener): not Unity, only what the game's scripts call; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float len;
        int freq = 44100;

        public float length { get { return len; } }
        public int frequency { get { return freq; } }
        public int samples { get { return (int)(len * freq); } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, len = (float)lengthSamples / frequency, freq = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, spatialBlend, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, mute, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones;
        bool playing, paused;
        int oneShots;

        public bool isPlaying { get { return playing && !paused; } }
        public int oneShotCount { get { return oneShots; } }

        public void Play() { playing = true; paused = false; time = 0f; }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip clip) { oneShots++; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots++; }
        public void Stop() { playing = false; paused = false; time = 0f; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
