/*
 * Keeps one music player across scenes that plays the musicLoop clips in order, wrapping back to
 * the first. A later scene's copy either replaces it or hands its playlist to it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class StaticSoundManager : MonoBehaviour {

    private static StaticSoundManager instance = null;

    public static StaticSoundManager Instance
    {
        get { return instance; }
    }

    public bool overrideLoop;
    public bool destroyInstance;
    public bool playOnAwake = true;
    public bool stopSound;

    [Space]
    public AudioClip[] musicLoop = new AudioClip[0];

    private int currentSoundIndex;

    [HideInInspector]
    public AudioSource Audio { get; set; }

    void Awake()
    {
        // With destroyInstance set, the newcomer removes the existing player and takes over,
        // without being kept across scene loads.
        if (instance != null && destroyInstance)
        {
            Destroy(instance.gameObject);
            instance = null;
        }

        if (instance != null && instance != this)
        {
            // The duplicate passes its playlist and settings to the surviving instance, which
            // restarts from the first clip; either way the duplicate then destroys itself.
            if (overrideLoop)
            {
                Instance.musicLoop = musicLoop;
                Instance.playOnAwake = playOnAwake;
                Instance.Reset();
                if (Instance.Audio && playOnAwake && !stopSound) Instance.PlayCurrent();
            }

            Destroy(gameObject);
            return;
        }

        instance = this;

        if (!destroyInstance)
        {
            DontDestroyOnLoad(gameObject);
        }

        if (Instance && Audio && Audio.clip)
        {
            if (stopSound) Stop();
            else Play();
        }
    }

    void Start()
    {
        Audio = GetComponent<AudioSource>();
        Audio.bypassReverbZones = Audio.bypassListenerEffects = Audio.bypassEffects = true;
        // Looping is off so each clip ends, which lets Update move on to the next one.
        Audio.loop = false;

        if (Audio.clip == null && musicLoop.Length == 0)
        {
            return;
        }

        if (playOnAwake && !stopSound)
        {
            PlayCurrent();
        }
    }

    public void Reset()
    {
        currentSoundIndex = 0;
    }

    void Update()
    {
        // A finished clip advances the playlist, and stopSound, which Stop and Pause set, keeps it
        // from moving on.
        if (!stopSound && !Audio.isPlaying && Audio.clip != null)
        {
            PlayNext();
        }
    }

    public void PlayCurrent()
    {
        // Index -1 marks an empty playlist, so the clip already on the AudioSource is played
        // again.
        if (currentSoundIndex != -1 && musicLoop.Length > 0)
        {
            Audio.clip = musicLoop[currentSoundIndex];
        }
        stopSound = false;
        Audio.Play();
    }

    public void PlayNext()
    {
        // With three clips, index 2 wraps to 0, and an empty playlist gives -1.
        currentSoundIndex = musicLoop.Length > 0 ? (currentSoundIndex + 1) % musicLoop.Length : -1;
        this.PlayCurrent();
    }

    public void Stop()
    {
        stopSound = true;
        Audio.Stop();
    }

    public void Pause()
    {
        stopSound = true;
        Audio.Pause();
    }

    public void Play()
    {
        stopSound = false;
        Audio.Play();
    }
}
