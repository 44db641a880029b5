/*
 * Runs a pick-up and drop-off mission for a girl character. Start picks a mission entry and Reset
 * moves the shared start, target and trigger transforms to that entry's points, placing the girl
 * at the start. While the player's car is in range, its GIRL_SIT_REQUEST event seats her in the
 * car and points the navigator at the end trigger. OnRequestGirlGetOut leaves her at the target,
 * saves the viewed flag and schedules a Reset after resetDuration. The sit flag keeps each step
 * from repeating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using Analytics;

public class GirlController : MonoBehaviour
{
    public bool showImmediately = false;

    public GirlMissionData[] girls = new GirlMissionData[0];
    public int firstGirlPositionIndex = 0;
    public string firstGirlPrefsTag = "girls_viewed";

    [Space]
    public GameController3 gameController;
    [Space]
    public NavigationTransform navigator;
    [Space]
    public Transform girlTransform;
    [Space]
    public Animator girlAnimator;

    [Space]
    public Transform startTransform;
    public Transform targetTransform;

    public GameObject startTrigger;
    public GameObject endTrigger;

    [Space]
    public float resetDuration = 120;

    [Space]
    public UnityEvent onMissionReset;
    [Space]
    public UnityEvent onGirlPickup;
    public UnityEvent onGirlExit;

    public const string ANIM_STAGE_TAG = "stage";
    public const int ANIM_STAGE_STAND = 0;
    public const int ANIM_STAGE_SIT = 1;

    /// <summary>
    /// Mission entry in use; Reset reads every position from it, so it must be set before Reset
    /// runs.
    /// </summary>
    private GirlMissionData current;

    /// <summary>
    /// Car subscribed in OnCarEnter; OnRequestGirlSit and OnCarExit use it, so both rely on
    /// OnCarEnter having run first.
    /// </summary>
    private CarBehaviour carBehaviour;

    /// <summary>
    /// True while the girl is in the car; it guards sitting and getting out against repeats.
    /// </summary>
    private bool sit = false;

	void Start ()
    {
        // The fixed firstGirlPositionIndex entry is used when showImmediately is set or the viewed
        // flag is not yet saved; otherwise a random entry is chosen.
        if (!showImmediately && ExtendedPrefs.GetBool (firstGirlPrefsTag, false))
        {
            SetRandomPlace();
        }
        else
        {
            current = girls[firstGirlPositionIndex];
            Reset();
        }
    }

    public void SetRandomPlace ()
    {
        if (girls.Length > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so this returns a valid
            // index into girls.
            current = girls[UnityEngine.Random.Range(0, girls.Length)];
            Reset();
        }
    }

    public void OnRequestGirlSit ()
    {
        if (sit)
        {
            return;
        }

        // Unsubscribing stops further sit requests from this car while she is seated.
        carBehaviour.onBehaviourEvent -= OnCarBehaviour_onBehaviourEvent;

        if (carBehaviour.steeringWheelIndicator)
        {
            carBehaviour.steeringWheelIndicator.SetActive(false);
        }

        SpawnPlacesHolder sp = gameController.GetPlayerCar().GetComponent<SpawnPlacesHolder>();
        // Parenting her to the car's sit place makes her move with the car.
        MoveTo(sp.girlSitPlace);
        girlAnimator.SetInteger(ANIM_STAGE_TAG, ANIM_STAGE_SIT);
        sit = true;

        onGirlPickup.Invoke();

        if (navigator)
        {
            navigator.Target = current.endTriggerPosition;
        }

        AnalyticsEventTracker.Track(FlurryEvent.GIRL_PICK_UP, true);
    }

    public void OnRequestGirlGetOut ()
    {
        if (!sit)
        {
            return;
        }

        MoveTo(targetTransform);
        girlAnimator.SetInteger(ANIM_STAGE_TAG, ANIM_STAGE_STAND);
        sit = false;

        onGirlExit.Invoke();

        // The delayed reset runs on this object, so disabling it before the delay ends stops the
        // reset.
        StartCoroutine (ResetDelayed(resetDuration));

        if (navigator)
        {
            navigator.Target = null;
        }

        // Once this flag is saved, Start picks a random mission unless showImmediately is set.
        ExtendedPrefs.SetBool(firstGirlPrefsTag, true);

        AnalyticsEventTracker.Track(FlurryEvent.GIRL_PICK_UP, true);
    }

    public void OnCarEnter ()
    {
        carBehaviour = gameController.GetPlayerCar().GetComponent<CarBehaviour>();
        carBehaviour.onBehaviourEvent += OnCarBehaviour_onBehaviourEvent;

        if (carBehaviour.steeringWheelIndicator)
        {
            carBehaviour.steeringWheelIndicator.SetActive(true);
        }
    }

    public void OnCarExit ()
    {
        carBehaviour.onBehaviourEvent -= OnCarBehaviour_onBehaviourEvent;

        if (carBehaviour.steeringWheelIndicator)
        {
            carBehaviour.steeringWheelIndicator.SetActive(false);
        }
    }

    private void OnCarBehaviour_onBehaviourEvent(BehaviourEvent e, CarBehaviour car)
    {
        // Only GIRL_SIT_REQUEST is handled; other car events are ignored.
        switch (e)
        {
            case BehaviourEvent.GIRL_SIT_REQUEST:
                {
                    OnRequestGirlSit();
                    break;
                }
        }
    }
	
    public void Reset ()
    {
        sit = false;

        // The shared start, target and trigger objects are moved to the chosen entry's points
        // rather than replaced.
        startTransform.position = current.startPosition.position;
        startTransform.rotation = current.startPosition.rotation;

        targetTransform.position = current.targetPosition.position;
        targetTransform.rotation = current.targetPosition.rotation;

        startTrigger.transform.position = current.startTriggerPosition.position;
        startTrigger.transform.rotation = current.startTriggerPosition.rotation;

        endTrigger.transform.position = current.endTriggerPosition.position;
        endTrigger.transform.rotation = current.endTriggerPosition.rotation;

        MoveTo(startTransform);

        girlAnimator.SetInteger(ANIM_STAGE_TAG, ANIM_STAGE_STAND);

        onMissionReset.Invoke();
    }

    public void MoveTo(Transform to)
    {
        // SetParent with worldPositionStays false, followed by a zero local position and rotation,
        // snaps the girl exactly onto the target transform.
        girlTransform.SetParent(to, false);
        girlTransform.localPosition = Vector3.zero;
        girlTransform.localEulerAngles = Vector3.zero;
    }

    IEnumerator ResetDelayed(float duration)
    {
        yield return new WaitForSeconds(duration);

        Reset();
    }
}
