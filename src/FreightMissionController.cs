/*
 * Runs a timed delivery mission. OnMissionStart arms the end trigger, shows the mission UI, points
 * the navigator at the end trigger and starts a countdown from missionTime. Update counts the
 * timer down and formats it, and calls OnMissionFail when it reaches zero. OnMissionSuccess and
 * OnMissionFail both show their result UI and then go through OnMissionEnd, which stops the timer
 * and swaps the triggers back. OnMakeMissionInactive hides everything, and a parent CoroutineHost
 * later reactivates and resets the mission after resetMissionTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Analytics;

public class FreightMissionController : MonoBehaviour
{
    [Space]
    public GameController3 gameController;

    [Space]
    public Text timerText;

    [Space]
    public NavigationTransform navigator;

    [Space]
    public GameObject startTrigger;
    public GameObject endTrigger;

    [Space]
    public GameObject missionUI;
    public GameObject successUI;
    public GameObject failUI;

    [Space]
    public UnityEvent onMissionStarted;
    public UnityEvent onMissionFinished;

    [Space]
    public UnityEvent onMissionComplete;
    public UnityEvent onMissionFail;

    public float resetMissionTime = 120;

    [Space]
    public float missionTime = 60;
    public float timerTreshold = 10;
    public Color defaultTimerColor = Color.white;
    public Color warningTimerColor = Color.red;

    /// <summary>
    /// Seconds left; set to missionTime on start and only decremented while isStarted is true.
    /// </summary>
    private float timer;

    private bool isStarted;

    private void Start ()
    {
		missionUI.SetActive(false);
		successUI.SetActive(false);
		failUI.SetActive(false);

        endTrigger.SetActive(false);
	}

    private void Update ()
    {
        if (isStarted)
        {
            if (timer > 0f)
            {
                timer -= Time.deltaTime;

                // Minutes come from integer division and seconds from the remainder. For example,
                // 75.4 shows as 1:15.
                timerText.text = string.Format("{0}:{1:00}" ,(int)(timer / 60), (int)(timer % 60));
                // The colour switches to the warning colour once the remaining time is at or below
                // timerTreshold.
                timerText.color = (timer > timerTreshold) ? defaultTimerColor : warningTimerColor;
            }
            else
            {
                // OnMissionEnd inside OnMissionFail clears isStarted, so the failure path runs
                // only once per countdown.
                OnMissionFail();
            }
        }
    }
	
    public void OnMissionStart ()
    {
        isStarted = true;
        timer = missionTime;

        endTrigger.SetActive(true);

        missionUI.SetActive(true);

        startTrigger.SetActive(false);

        onMissionStarted.Invoke();

        if (navigator)
        {
            navigator.Target = endTrigger.transform;
        }

        AnalyticsEventTracker.Track(FlurryEvent.FREIGHT_MISSION, true);
    }

    public void OnMissionSuccess()
    {
        missionUI.SetActive(false);
        successUI.SetActive(true);

        OnMissionEnd();

        onMissionComplete.Invoke();
    }

    public void OnMissionFail()
    {
        missionUI.SetActive(false);
        failUI.SetActive(true);

        OnMissionEnd();

        onMissionFail.Invoke();
    }

    public void OnMissionEnd()
    {
        isStarted = false;

        if (navigator)
        {
            navigator.Target = null;
        }

        endTrigger.SetActive(false);

        startTrigger.SetActive(true);

        onMissionFinished.Invoke();

        AnalyticsEventTracker.Track(FlurryEvent.FREIGHT_MISSION, true);
    }

    public void OnMakeMissionInactive ()
    {
        gameObject.SetActive(false);
        missionUI.SetActive(false);
        successUI.SetActive(false);
        failUI.SetActive(false);

        CoroutineHost host = GetComponentInParent<CoroutineHost>();
        if (host == null)
        {
            Debug.Log("MissionController HAVE TO BE A CHILD OF CoroutineHost!");
            return;
        }

        // The coroutine runs on the parent host because this GameObject was just deactivated, and
        // an inactive object cannot run coroutines.
        host.StartCoroutine(ResetMission());
    }

    public void Reset ()
    {
        // Re-running Start hides the mission, success and fail UI and the end trigger;
        // startTrigger is left as it is.
        Start();
    }

    IEnumerator ResetMission ()
    {
        yield return new WaitForSeconds(resetMissionTime);

        gameObject.SetActive(true);

        Reset();
    }
}
