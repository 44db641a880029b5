/*
 * Drives a street encounter. While the player is in range it listens to the FPS player's events,
 * showing the hit button when a weapon is held and a help image otherwise. A HOMELESS_HIT event
 * fires onHit, hides the button and fires onMissionReset after resetTime seconds; onMissionReset
 * also fires at Start. OnGiveMoney and OnGetMoney log analytics and raise their events.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Collections;
using Analytics;

public class HomelessGuyController : MonoBehaviour
{
    public GameController3 gameController;
    public GuiController3 guiController;

    [Space]
    Transform homelessGuyTransform;

    [Space]
    public GameObject hitButton;
    public Sprite helpImage;

    [Space]
    public float resetTime = 0f;

    public UnityEvent onMissionReset;

    [Space]
    public UnityEvent onHit;

    public UnityEvent onGiveMoney;
    public UnityEvent onGetMoney;

    void Start ()
    {
        onMissionReset.Invoke();
	}

    public void OnPlayerEnter ()
    {
        gameController.fpsPlayer.onFPSEvent += GameController_fpsPlayer_onFPSEvent;

        if (gameController.fpsPlayer.Weapon != -1)
        {
            hitButton.SetActive(true);
        }
        else
        {
            hitButton.SetActive(false);
            guiController.ShowHelpImage(helpImage);
        }
    }

    public void OnPlayerExit ()
    {
        // Unsubscribing on exit keeps hits made elsewhere from triggering this encounter.
        gameController.fpsPlayer.onFPSEvent -= GameController_fpsPlayer_onFPSEvent;

        hitButton.SetActive(false);
    }

    private void GameController_fpsPlayer_onFPSEvent(FPSController.FPSEvent e, FPSController controller)
    {
        switch (e)
        {
            case FPSController.FPSEvent.HOMELESS_HIT:
                {
                    onHit.Invoke();

                    // Even with resetTime 0, WaitForSeconds delays the reset until at least the
                    // next frame.
                    StartCoroutine(Reset(resetTime));

                    hitButton.SetActive(false);

                    break;
                }
        }
    }

    public void OnGiveMoney ()
    {
        AnalyticsEventTracker.Track(FlurryEvent.HOMELESS_GUY_HELP);

        onGiveMoney.Invoke();
    }

    public void OnGetMoney()
    {
        AnalyticsEventTracker.Track(FlurryEvent.HOMELESS_GUY_GANGED);

        onGetMoney.Invoke();
    }

    IEnumerator Reset(float delay)
    {
        yield return new WaitForSeconds(delay);

        onMissionReset.Invoke();
    }
}
