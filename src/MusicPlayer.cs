/*
 * Plays a playlist through the attached AudioSource while the component is enabled. It moves to
 * the next clip once the current clip's length has elapsed and wraps back to the first. Enabling
 * turns the source on, optionally shuffles the list, starts the chain and raises enableEvent with
 * true; disabling turns the source off and raises it with false. SwitchEnableState toggles enabled
 * but ignores calls made within duration seconds of the last toggle.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    public AudioClip[] playlist = new AudioClip[0];

    public float duration = .5f;

    [Space] public bool randomize;

    [Space] public BoolEvent enableEvent;

    private AudioSource source;

    private int index;

    private float lastChangeTime;

    private void Awake()
    {
        // Starting at -1 makes the first increment in PlayNext select clip 0. The index is not
        // reset on later enables, so playback resumes at the following clip.
        index = -1;
        source = GetComponent<AudioSource>();
    }

    public void SwitchEnableState()
    {
        // With duration 0.5, a second call 0.3 s after a toggle is ignored; real time is used, so
        // this works even with timeScale at zero.
        if (Time.realtimeSinceStartup > lastChangeTime + duration)
        {
            enabled = !enabled;
            lastChangeTime = Time.realtimeSinceStartup;
        }
    }

    private void OnEnable()
    {
        if (source)
        {
            source.enabled = true;
        }

        if (randomize)
        {
            RandomizePlaylist();
        }

        StartCoroutine(PlayNext(0));
        enableEvent.Invoke(true);
    }

    private void OnDisable()
    {
        if (source)
        {
            source.enabled = false;
        }

        if (source.clip)
        {
            StopAllCoroutines();
        }

        enableEvent.Invoke(false);
    }

    private void RandomizePlaylist()
    {
        // Swaps each pair of distinct positions with probability one half, reordering the array in
        // place.
        for (var i = 0; i < playlist.Length; ++i)
        {
            for (var j = 0; j < playlist.Length; ++j)
            {
                if (j != i)
                {
                    if (Random.Range(0f, 1f) >= .5f)
                    {
                        var a = playlist[i];
                        playlist[i] = playlist[j];
                        playlist[j] = a;
                    }
                }
            }
        }
    }

    private System.Collections.IEnumerator PlayNext(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (playlist.Length > 0)
        {
            // Increment first, then modulo: with three clips the index runs 0, 1, 2, 0.
            index = ++index % playlist.Length;
            source.clip = playlist[index];
            source.Play();

            // The next call waits exactly this clip's length, so the following clip starts as this
            // one ends.
            StartCoroutine(PlayNext(source.clip.length));
        }
    }
}
