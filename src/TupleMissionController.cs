/*
 * Runs an escort mission for a column of AI cars and the player. Awake records each car's starting
 * pose, and Start (also re-run by Reset) hides the UI, parks the cars with their AI off and hooks
 * their collision detectors. After OnMissionStart, FixedUpdate tracks convoy-zone contact and a
 * stop in the end zone, Update counts down while the player is outside, and OnGUI drives the
 * distance text and indicators. Success, a convoy crash or running out of time all finish through
 * OnMissionEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TupleMissionController : MonoBehaviour
{
    public enum FailReason
    {
        BY_TIME,
        CRASHED,
    }

    [Space]
    public GameController3 gameController;

    [Space]
    public GameObject distanceGUI;
    public Text distanceText;

    [Space]
    public GameObject targetIndicator;
    public GameObject targetIndicatorGUI;
    public Text outOfCortageText;

    [Space]
    public GameObject startTrigger;
    public GameObject endTrigger;
    public ColliderGroup colliderGroup;

    [Space]
    public GameObject missionUI;
    public GameObject successUI;
    public GameObject failUI;

    public Text failReasonText;

    public float resetMissionTime = 120;

    [Space]
    public float outOfCortageMaxTime = 15;

    /// <summary>
    /// Switch point between the two distance formats. For example, 432.7 shows as "432 m"
    /// (truncated) and 1340 shows as "1.3 km".
    /// </summary>
    public float distanceTreshold = 500;

    [Space]
    public CarBehaviour[] cars = { };

    Vector3[] startPositions;
    Quaternion[] startRotations;

    [Space]
    public string failedByTimeText = "You've lost cortage";
    public string failedByCrashText = "You've crashed";

    float timer;

    bool isStarted;
    bool outOfCortage;

    Renderer indicatorRenderer;

    Transform playerCar;

    CollisionDetector endDetector;

    EVP.VehicleController playerController;

    void Awake()
    {
        // Poses are captured here, before Start moves anything, so every reset returns the cars to
        // the scene's initial layout. The arrays are indexed in parallel with cars.
        if (startPositions == null || startPositions.Length != cars.Length)
        {
            startPositions = new Vector3[cars.Length];
            startRotations = new Quaternion[cars.Length];

            int i = 0;

            foreach (CarBehaviour car in cars)
            {
                startPositions[i] = car.gameObject.transform.position;
                startRotations[i] = car.transform.rotation;

                i++;
            }  
        }
    }

    void Start()
    {
        missionUI.SetActive(false);
        successUI.SetActive(false);
        failUI.SetActive(false);

        distanceGUI.SetActive(false);

        endTrigger.SetActive(false);

        targetIndicator.SetActive(false);
        targetIndicatorGUI.SetActive(false);

        colliderGroup.gameObject.SetActive(false);

        foreach (CarBehaviour car in cars)
        {
            // Convoy cars wait with their AI disabled and reset until the mission starts.
            var aiController = car.GetComponent<EVPSmartAICarController>();

            if (aiController)
            {
                aiController.enabled = false;

                aiController.Reset();

                aiController.controller.ResetVehicle();
            }

            car.Emergency(true);

            CollisionDetector carCollisionDetector = car.GetComponentInChildren<CollisionDetector>();

            if (carCollisionDetector)
            {
                // A hit reported by any convoy car's detector can fail the mission, but
                // OnCortegeCarCollided ignores it unless a mission is running.
                carCollisionDetector.onCollide -= OnCortegeCarCollided;
                carCollisionDetector.onCollide += OnCortegeCarCollided;
            }
        }

        MoveCarsToStartPositions();

        indicatorRenderer = colliderGroup.GetComponent<Renderer>();

        endDetector = endTrigger.GetComponent<CollisionDetector>();
    }

    void MoveCarsToStartPositions()
    {
        int i = 0;

        foreach (CarBehaviour car in cars)
        {
            car.transform.position = startPositions[i];
            car.transform.rotation = startRotations[i];

            i++;
        }
    }

    void OnGUI()
    {
        if(isStarted)
        {
            float distance = (endTrigger.transform.position - playerCar.position).magnitude;

            if (distance < distanceTreshold) 
            {
                distanceText.text = string.Format("{0} m", (int)distance);
            }
            else
            {
                distanceText.text = string.Format("{0:0.0} km", distance/1000f);
            }

            // This block runs whenever the player is inside the convoy zone, or once right after
            // leaving while the indicator is still hidden. Because of that, timer is refilled to
            // outOfCortageMaxTime only on departure, and Update can then count it down. Coming
            // back hides the indicator, shows the distance and reactivates the end trigger.
            if (!targetIndicator.activeSelf || !outOfCortage)
            {
                targetIndicator.SetActive(outOfCortage);

                targetIndicatorGUI.SetActive(outOfCortage);

                distanceGUI.SetActive(!outOfCortage);

                indicatorRenderer.enabled = outOfCortage;

                endTrigger.SetActive(!outOfCortage);

                if (outOfCortage)
                {
                    timer = outOfCortageMaxTime;
                }
            }

            if (outOfCortage)
            {
                outOfCortageText.text = string.Format("{0} s", (int)timer);
            }
        }
    }

    void OnCortegeCarCollided(Collider c)
    {
        if(isStarted)
        {
            playerCar.GetComponent<EVP.VehicleController>().brakeInput = 1;

            OnMissionFail(FailReason.CRASHED);
        }
    }

    void Update()
    {
        if (isStarted && outOfCortage)
        {
            // OnMissionEnd clears isStarted, so this failure fires once rather than every frame.
            if(timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                OnMissionFail(FailReason.BY_TIME);
            }
        }
    }


    void FixedUpdate()
    {
        if (isStarted)
        {
            // Recomputed on each physics step from colliderGroup.IsCollided; OnGUI and Update read
            // the result.
            outOfCortage = !colliderGroup.IsCollided;

            // Success needs the end detector to report contact and the player's speed to be below
            // 0.01, so driving through the end zone without stopping does not count.
            if (endDetector.IsCollided && playerController && playerController.speed < .01f)
            {
                OnMissionSuccess();
            }
        }
    }

    public void OnMissionStart()
    {
        isStarted = true;

        timer = outOfCortageMaxTime;

        endTrigger.SetActive(true);

        missionUI.SetActive(true);
        distanceGUI.SetActive(true);

        startTrigger.SetActive(false);

        colliderGroup.gameObject.SetActive(true);

        playerCar = gameController.GetPlayerCar();

        playerController = playerCar.GetComponent<EVP.VehicleController>();

        foreach (CarBehaviour car in cars)
        {
            // Releases the convoy: physics on, AI and its vehicle controller on and reset,
            // emergency mode off, and afterwards every car snaps back to its recorded pose.
            car.GetComponent<Rigidbody>().isKinematic = false;

            var aiController = car.GetComponent<EVPSmartAICarController>();

            if (aiController)
            {
                aiController.enabled = true;

                aiController.controller.enabled = true;

                aiController.Reset();

                aiController.controller.ResetVehicle();
            }

            car.Emergency(false);
        }

        MoveCarsToStartPositions();

        var billboard = targetIndicator.GetComponentInChildren<BillboardObject>();

        if (billboard)
        {
            // Points the indicator's billboard at the convoy zone so the player can find it again.
            billboard.lookTransform = colliderGroup.transform;
        }
    }

    public void OnMissionSuccess()
    {
        missionUI.SetActive(false);
        successUI.SetActive(true);

        OnMissionEnd();

        gameController.OnFreightMissionComplete();

        // Halts the convoy after success by disabling each car's AI and applying full brake.
        foreach (CarBehaviour car in cars)
        {
            var aiController = car.GetComponent<EVPSmartAICarController>();

            if (aiController)
            {
                aiController.enabled = false;
            }

            var controller = car.GetComponent<EVP.VehicleController>();

            controller.brakeInput = 1;
        }
    }

    public void OnMissionFail(FailReason reason)
    {
        switch(reason)
        {
            case FailReason.BY_TIME:
                failReasonText.text = failedByTimeText;
                break;

            case FailReason.CRASHED:
                failReasonText.text = failedByCrashText;
                break;

            default:
                failReasonText.text = string.Empty;
                break;
        }

        missionUI.SetActive(false);

        failUI.SetActive(true);
        OnMissionEnd();
    }

    public void OnMissionEnd()
    {
        isStarted = false;

        targetIndicator.SetActive(false);

        endTrigger.SetActive(false);
        startTrigger.SetActive(true);

        distanceGUI.SetActive(false);

        colliderGroup.gameObject.SetActive(false);
    }

    public void OnMakeMissionInactive()
    {
        gameObject.SetActive(false);

        missionUI.SetActive(false);
        successUI.SetActive(false);
        failUI.SetActive(false);

        // The reset coroutine runs on a parent CoroutineHost because this object is now inactive
        // and cannot run coroutines of its own. Without a host, the mission stays disabled.
        CoroutineHost host = GetComponentInParent<CoroutineHost>();

        if(host == null)
        {
            Debug.Log("MissionController HAVE TO BE A CHILD OF CoroutineHost!");
            return;
        }

        host.StartCoroutine(ResetMission());
    }

    /// <summary>
    /// Re-runs Start's setup, because Unity calls Start only once per component and reactivation in
    /// ResetMission would not repeat it. Unity also calls a method with this name in the editor
    /// when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        Start();
    }

    IEnumerator ResetMission()
    {
        yield return new WaitForSeconds(resetMissionTime);

        gameObject.SetActive(true);

        Reset();
    }
}
