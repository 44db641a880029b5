/*
 * Drives a vehicle's light visuals and the UI buttons that match them. Turn signals and hazards
 * blink in Update, while rear, stop and front lights switch when their public methods are called.
 * Turning a lamp on swaps its Renderer's material and activates optional sprite objects; turning
 * it off swaps in the off material and hides them. The left, right and hazard handlers share the
 * flags leftLightOn and rightLightOn plus one countdown, time, which Update reads to time the
 * blink, so hazards are both flags set with one shared phase. Buttons show state through a tint
 * colour and an alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarLights : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of one full turn-signal blink cycle; the lamps are lit during the second
    /// half of each countdown.
    /// </summary>
    public float delay;
    public Material lightOnMaterial;
    public Material lightOnMaterialPovorot;
    public Material lightStopMaterial;
    public Material lightOffMaterial;
    public GameObject backLeftLightSprite;
    public GameObject backRightLightSprite;
    public GameObject frontLeftLightSprite;
    public GameObject frontRightLightSprite;
    /// <summary>
    /// Optional sprite objects switched by StopMove; null entries are skipped.
    /// </summary>
    public GameObject[] stopLightSprite;
    /// <summary>
    /// Optional sprite objects switched by RearMove; null entries are skipped.
    /// </summary>
    public GameObject[] rearLightSprite;
    public GameObject backLeftLight;
    public GameObject backRightLight;
    public GameObject frontLeftLight;
    public GameObject frontRightLight;
    public GameObject rearLight;
    public GameObject stopLight;
    public GameObject frontLight;
    public GameObject spotlight1;
    public GameObject spotlight2;
    public AudioClip horn;

    public Image btnLeftLight;
    public Image btnRightLight;
    public Image btnEmergencyLight;
    public Image btnFrontLight;
    public Color leftLightColor;
    public Color rightLightColor;
    public Color emergencyLightColor;
    public Color frontLightColor;
    /// <summary>
    /// Alpha written to a button Image when its light is off; alphaBtnOn is used when it is on.
    /// </summary>
    public float alphaBtnOff;
    public float alphaBtnOn;

    bool leftLightOn;
    bool rightLightOn;
    bool stopLightOn;
    bool rearLightOn;
    bool frontLightOn;
    bool emergencyLightOn;
    /// <summary>
    /// Blink countdown shared by both turn signals. It drops every frame and is reset to delay by
    /// Update and by each turn-signal or hazard press.
    /// </summary>
    float time;

    /// <summary>
    /// These fields are given the same Material references as the inspector fields once in Start,
    /// and every material swap in this class uses them.
    /// </summary>
    Material lightOnMaterialInst;
    Material lightStopMaterialInst;
    Material lightOnMaterialPovorotInst;
    Material lightOffMaterialInst;

    AudioSource audioS;

    void Start()
    {
        lightOnMaterialInst = lightOnMaterial;
        lightOffMaterialInst = lightOffMaterial;
        lightStopMaterialInst = lightStopMaterial;
        lightOnMaterialPovorotInst = lightOnMaterialPovorot;

        // Adds an AudioSource at runtime and gives it the horn clip so Horn has a sound to play.
        audioS = gameObject.AddComponent<AudioSource>();
        audioS.clip = horn;

        // Each colour is set before its alpha because assigning Color.white also sets alpha back
        // to 1.
        btnLeftLight.color = Color.white;
        SetBtnAlpha(btnLeftLight, alphaBtnOff);
        btnRightLight.color = Color.white;
        SetBtnAlpha(btnRightLight, alphaBtnOff);
        btnEmergencyLight.color = Color.white;
        SetBtnAlpha(btnEmergencyLight, alphaBtnOff);
        btnFrontLight.color = Color.white;
        SetBtnAlpha(btnFrontLight, alphaBtnOff);
    }

    void Update()
    {
        time -= Time.deltaTime;
        if (leftLightOn)
        {
            // With delay 1, time runs from 1 to 0.5 with the lamps off and from 0.5 to 0 with them
            // lit, then drops below zero and is reset to 1. On the reset frame this side's
            // materials are left as they were.
            if (time < 0)
            {
                time = delay;
            }
            else if (time < delay * 0.5f)
            {
                backLeftLight.GetComponent<Renderer>().material = lightOnMaterialPovorotInst;
                frontLeftLight.GetComponent<Renderer>().material = lightOnMaterialPovorotInst;
                if (backLeftLightSprite)
                {
                    backLeftLightSprite.SetActive(true);
                }
                if (frontLeftLightSprite)
                {
                    frontLeftLightSprite.SetActive(true);
                }
                btnLeftLight.color = leftLightColor;
                SetBtnAlpha(btnLeftLight, alphaBtnOn);
            }
            else
            {
                backLeftLight.GetComponent<Renderer>().material = lightOffMaterialInst;
                frontLeftLight.GetComponent<Renderer>().material = lightOffMaterialInst;
                if (backLeftLightSprite)
                {
                    backLeftLightSprite.SetActive(false);
                }
                if (frontLeftLightSprite)
                {
                    frontLeftLightSprite.SetActive(false);
                }
                btnLeftLight.color = Color.white;
                SetBtnAlpha(btnLeftLight, alphaBtnOff);

            }
        }
        // Reads the same countdown as the left side, so with hazards on both sides blink in phase.
        // If the left block has just reset time to delay, this block sees the full value and takes
        // the off branch in the same frame.
        if (rightLightOn)
        {
            if (time < 0)
            {
                time = delay;
            }
            else if (time < delay * 0.5f)
            {
                backRightLight.GetComponent<Renderer>().material = lightOnMaterialPovorotInst;
                frontRightLight.GetComponent<Renderer>().material = lightOnMaterialPovorotInst;
                if (backRightLightSprite)
                {
                    backRightLightSprite.SetActive(true);
                }
                if (frontRightLightSprite)
                {
                    frontRightLightSprite.SetActive(true);
                }
                btnRightLight.color = rightLightColor;
                SetBtnAlpha(btnRightLight, alphaBtnOn);
            }
            else
            {
                backRightLight.GetComponent<Renderer>().material = lightOffMaterialInst;
                frontRightLight.GetComponent<Renderer>().material = lightOffMaterialInst;
                if (backRightLightSprite)
                {
                    backRightLightSprite.SetActive(false);
                }
                if (frontRightLightSprite)
                {
                    frontRightLightSprite.SetActive(false);
                }
                btnRightLight.color = Color.white;
                SetBtnAlpha(btnRightLight, alphaBtnOff);
            }
        }


    }

    public void OnLeftLight()
    {
        OffLeftRightLight();
        // Pressing left while hazards are on ends the hazards. Clearing leftLightOn first makes
        // the toggle below turn left on, so the press switches from hazards to left-only.
        if (emergencyLightOn)
        {
            emergencyLightOn = false;
            leftLightOn = false;
            btnEmergencyLight.color = Color.white;
            SetBtnAlpha(btnEmergencyLight, alphaBtnOff);
        }
        rightLightOn = false;
        leftLightOn = !leftLightOn;
        // Restarting the countdown makes the new blink begin with its off half.
        time = delay;
    }

    public void OnRightLight()
    {
        OffLeftRightLight();
        if (emergencyLightOn)
        {
            emergencyLightOn = false;
            rightLightOn = false;
            btnEmergencyLight.color = Color.white;
            SetBtnAlpha(btnEmergencyLight, alphaBtnOff);
        }

        leftLightOn = false;
        rightLightOn = !rightLightOn;
        // Restarting the countdown makes the new blink begin with its off half.
        time = delay;
    }

    /// <summary>
    /// Clears every turn-signal visual and both direction buttons but leaves the flags alone, so
    /// callers set the flags themselves before or after calling it.
    /// </summary>
    public void OffLeftRightLight()
    {
        if (backLeftLightSprite)
        {
            backLeftLightSprite.SetActive(false);
        }
        if (backRightLightSprite)
        {
            backRightLightSprite.SetActive(false);
        }
        if (frontLeftLightSprite)
        {
            frontLeftLightSprite.SetActive(false);
        }
        if (frontRightLightSprite)
        {
            frontRightLightSprite.SetActive(false);
        }
        backLeftLight.GetComponent<Renderer>().material = lightOffMaterialInst;
        frontLeftLight.GetComponent<Renderer>().material = lightOffMaterialInst;
        backRightLight.GetComponent<Renderer>().material = lightOffMaterialInst;
        frontRightLight.GetComponent<Renderer>().material = lightOffMaterialInst;
        btnLeftLight.color = Color.white;
        SetBtnAlpha(btnLeftLight, alphaBtnOff);
        btnRightLight.color = Color.white;
        SetBtnAlpha(btnRightLight, alphaBtnOff);
    }

    /// <summary>
    /// Both direction flags follow the hazard flag. The visuals are cleared and the countdown
    /// restarted so Update repaints both sides from the same phase.
    /// </summary>
    public void EmergencyLight()
    {
        emergencyLightOn = !emergencyLightOn;
        OffLeftRightLight();
        time = delay;
        if (emergencyLightOn)
        {
            rightLightOn = true;
            leftLightOn = true;
            btnEmergencyLight.color = emergencyLightColor;
            SetBtnAlpha(btnEmergencyLight, alphaBtnOn);
        }
        else
        {
            rightLightOn = false;
            leftLightOn = false;
            btnEmergencyLight.color = Color.white;
            SetBtnAlpha(btnEmergencyLight, alphaBtnOff);
        }
    }

    /// <summary>
    /// Touches no button. The on flag selects the material and the visibility of every non-null
    /// rear sprite.
    /// </summary>
    public void RearMove(bool on)
    {
        if (rearLight)
        {
            rearLight.GetComponent<Renderer>().material = on ? lightOnMaterialInst : lightOffMaterialInst;
        }
        if (on)
        {
            foreach (GameObject sprite in rearLightSprite)
            {
                if (sprite)
                {
                    sprite.SetActive(true);
                }
            }
        }
        else
        {
            foreach (GameObject sprite in rearLightSprite)
            {
                if (sprite)
                {
                    sprite.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Works like RearMove, but uses the stop material for the lit state.
    /// </summary>
    public void StopMove(bool on)
    {
        if (stopLight)
        {
            stopLight.GetComponent<Renderer>().material = on ? lightStopMaterialInst : lightOffMaterialInst;
        }
        if (on)
        {
            foreach (GameObject stopLight in stopLightSprite)
            {
                if (stopLight)
                {
                    stopLight.SetActive(true);
                }
            }
        }
        else
        {
            foreach (GameObject stopLight in stopLightSprite)
            {
                if (stopLight)
                {
                    stopLight.SetActive(false);
                }
            }
        }
    }

    public void FrontLight()
    {
        // Toggles the front lamp material, both spotlights and the front button together.
        frontLightOn = !frontLightOn;
        if (frontLightOn)
        {
            frontLight.GetComponent<Renderer>().material = lightOnMaterialInst;
            spotlight1.SetActive(true);
            spotlight2.SetActive(true);
            btnFrontLight.color = frontLightColor;
            SetBtnAlpha(btnFrontLight, alphaBtnOn);
        }
        else
        {
            frontLight.GetComponent<Renderer>().material = lightOffMaterialInst;
            spotlight1.SetActive(false);
            spotlight2.SetActive(false);
            btnFrontLight.color = Color.white;
            SetBtnAlpha(btnFrontLight, alphaBtnOff);
        }
    }

    /// <summary>
    /// Color is a struct, so the colour is copied, its alpha changed, and the copy written back.
    /// The RGB stays whatever was set last.
    /// </summary>
    void SetBtnAlpha(Image img, float alphaBtn)
    {
        var c = img.color;
        c.a = alphaBtn;
        img.color = c;
    }

    public void Horn()
    {
        // Plays the first AudioSource found on this GameObject; Start adds one that carries the
        // horn clip.
        GetComponent<AudioSource>().Play();
    }
}
