/*
 * Holds the level's HUD objects so other components can drive them. The setters only toggle the
 * lit-state objects of the light, emergency and lock buttons and the pause panel. Help images hide
 * themselves after a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuiController3 : MonoBehaviour
{
    public GameObject mainCanvas, mainControlsGUI, carControlsGUI, controlsGUI, exitCarGUI, enterCarGUI;
    public GameObject resetBtn, helpBtn, sirenBtn;
    public GameObject freeCoinsDialog, noConnectionDialog, noVideoDialog;
    public Button refuelByVideoButton, gearUpButton, gearDownButton, enterServiceButton;

    [Space]
    public Transform gasIndicator;
    public Gradient gasolineColor = new Gradient();
    /// <summary>
    /// Declared as Graphic, which Scenes.Fill turns into Image children.
    /// </summary>
    public Graphic gasLevelIndicator, gasLevel;
    public Behaviour helpMat;

    [Header("Button states")]
    public GameObject leftLightActive;
    public GameObject rightLightActive, emergencyActive, frontLightActive, lockActive;

    [Header("Panels")]
    public GameObject pausePanel;
    public GameObject helpPanel;
    public Image helpImage;
    public float helpImageSeconds = 3f;

    public void SetLeftLightActive(bool value)
    {
        leftLightActive.SetActive(value);
    }

    public void SetRightLightActive(bool value)
    {
        rightLightActive.SetActive(value);
    }

    public void SetEmergencyActive(bool value)
    {
        emergencyActive.SetActive(value);
    }

    public void SetFrontLightActive(bool value)
    {
        frontLightActive.SetActive(value);
    }

    public void SetLockButtonActive(bool value)
    {
        lockActive.SetActive(value);
    }

    public void Pause(bool paused)
    {
        pausePanel.SetActive(paused);
    }

    public void ShowHelpImage(Sprite sprite)
    {
        helpImage.sprite = sprite;
        helpPanel.SetActive(true);
        // Stopping the running timer restarts it, so an image shown during another's delay stays
        // up for the full time instead of being hidden by the earlier timer.
        StopAllCoroutines();
        StartCoroutine(HideHelpImage());
    }

    IEnumerator HideHelpImage()
    {
        // WaitForSeconds counts scaled time, so while Time.timeScale is zero the panel stays open.
        yield return new WaitForSeconds(helpImageSeconds);
        helpPanel.SetActive(false);
    }
}
