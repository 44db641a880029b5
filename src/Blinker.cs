/*
 * Drives a flashing light with a looping siren. While enabled, it swaps the renderer between the
 * on and off materials and toggles the light every interval seconds. It starts stopped and is
 * turned on through OnOff or SetActive. Stop, which also runs on disable, silences the sound and
 * leaves the light dark. Each time the object is enabled, it moves to one of two mount points
 * chosen at random.
 */
using UnityEngine;

public class Blinker : MonoBehaviour 
{
    public Material 	blinkOn;
	public Material 	blinkOff;
	public Light	    light;
	public AudioClip    sirenClip;
	public float        interval;
    public float        lightIntensity;
	public Transform    flasherPlace1;
	public Transform    flasherPlace2;

	private float		time;
	private bool		blink;
	private bool		enable;
	private Renderer	rend;
    private AudioSource audioSource;

    void Awake()
    {
        rend = GetComponent<Renderer>();
    }


	void Start () 
	{
		time = interval;

        Stop ();
	}

    void OnEnable()
    {
        // Range over ints excludes the upper bound, so r is 0 or 1.
        int r = Random.Range(0, 2);
        Transform t = (r == 0) ? flasherPlace1 : flasherPlace2;

        transform.position = t.position;
        transform.rotation = t.rotation;
    }
	
	void Update () 
	{
        if (enable)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                time = interval;
                blink = !blink;

                // Example: with interval 0.5 the light is on for 0.5 s and off for 0.5 s, a 1 s
                // cycle.
                rend.material = (blink) ? blinkOn : blinkOff;

                light.intensity = (blink) ? lightIntensity : 0;
            }
        }
	}

    public void OnOff()
    {
        enable = !enable;
        if (enable)
            Play();
        else
            Stop();
    }

    void OnDisable()
    {
        Stop();
    }

	/// <summary>
	/// Controls blinking and the siren, not the GameObject's active state.
	/// </summary>
	public void SetActive(bool enabled)
	{
        enable = enabled;
        if (enable)
			Play ();
		else
			Stop ();
	}

    void Play()
    {
        // The AudioSource is added on first use and reused afterwards.
        if(!audioSource)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = sirenClip;
        audioSource.loop = true;

        audioSource.Play();
    }

    /// <summary>
    /// Also clears enable, so OnOff after Stop turns blinking back on.
    /// </summary>
    public void Stop()
    {
        enable = false;

        if (!audioSource)
            audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.Stop();

        rend.material = blinkOff;
        light.intensity = 0;
    }
}
