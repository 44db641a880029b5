/*
 * Runs a timed chase in which the player must hold the intruder vehicle almost still, within
 * distanceToCapture, until a capture countdown runs out. OnMissionStart arms the mission timer and
 * the capture countdown, then starts a coroutine that restarts itself to redraw the timer and
 * progress text. OnMissionUpdate decides each mission frame whether a capture is under way, and
 * counts down either the capture or the mission time, never both. OnMissionEnd shows the result
 * panel and brakes the intruder, and OnMissionReset puts it back at the pose cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StopIntruderMission : Mission {
	public float availableMinutes = 2;
	[Space]
	public float warningTimerTreshold = 10;
	public Color defaultTimerColor = Color.white;
	public Color warningTimerColor = Color.red;
	public float distanceToCapture = 50;
	public float speedTreshold = 0.005f;
	public float captureTime = 5;

	[Header("Objectives")]
	public EVPSmartAICarController intruder;

	[Header("GUI")]
	public GameObject objctivesGUI;
	public GameObject finishGUI;
	[Space]
	public GameObject successGUI;
	public GameObject failureGUI;
	[Space]
	public Text finalTimeText;
	[Space]
	public GameObject progressBar;
	public RectTransform progress;
	public Text progressText;

	/// <summary>
	/// Seconds left in the mission. It only drops on frames without a capture, so time spent
	/// capturing does not count against the player.
	/// </summary>
	private float timer;
	private Transform intruderTransform;
	private Vector3 intruderStartPos;
	private Quaternion intruderStartRotation;
	[Space]
	public Text timerText;
	public bool capturing;
	float captureTimer;
	Vector2 defaultProgress;
	// Use this for initialization
	protected override void Awake () {
		base.Awake ();
		intruderTransform = intruder.transform;
		intruderStartPos = intruderTransform.position;
		intruderStartRotation = intruderTransform.rotation;

		// Full-bar size, cached before any scaling so the bar can be rescaled from it every frame.
		defaultProgress = progress.offsetMax;

	}

	protected override void OnMissionStart () {
		base.OnMissionStart ();
		// Minutes become seconds, so 2 minutes gives 120.
		timer = availableMinutes * 60;

		intruderTransform = intruder.transform;

		if (objctivesGUI) {
			objctivesGUI.SetActive (true);
		}
		if(finishGUI){
			finishGUI.SetActive (false);
		}
		StartCoroutine (UpdateTimers ());

		captureTimer = captureTime;
		GameController3 gameController = FindObjectOfType<GameController3>();
		gameController.SirenTaked (availableMinutes*60);
	}

	protected override void OnMissionEnd (MissionResult result)
	{
		base.OnMissionEnd (result);
		objctivesGUI.SetActive (false);
		finishGUI.SetActive (true);
		successGUI.SetActive (result == MissionResult.SUCCES);
		failureGUI.SetActive (result == MissionResult.FAILURE);
		// Shows the time left, not the time used: 37.44 seconds remaining prints "37.4 seconds".
		finalTimeText.text = string.Format ("{0:0.0} seconds", timer);
		intruder.enabled = false;
		intruder.controller.brakeInput = 1;		
		intruder.controller.throttleInput = 0;
	}

	protected override void OnMissionUpdate ()
	{
		base.OnMissionUpdate ();
		float dist =   Mathf.Abs((intruderTransform.position - playerTransform.position).magnitude);
		bool wasCapturing = capturing;
		capturing = Mathf.Abs(intruder.speed) < speedTreshold && dist < distanceToCapture;
		// The countdown restarts from captureTime unless both this frame and the previous one were
		// capturing, so even a one-frame break starts the capture over.
		if (capturing == false || wasCapturing != true) {
			captureTimer = captureTime;
		}
		progressBar.SetActive (capturing);
		if (capturing) {
			// The bar shrinks as the capture goes on: captureTime 5 and captureTimer 2 give 0.4 of
			// the full offset.
			progress.offsetMax = defaultProgress * (captureTimer/captureTime);
			if (captureTimer > 0) {
				captureTimer -= Time.deltaTime;
			} else {
				OnMissionEnd (MissionResult.SUCCES);
			}
		} else {
			// The mission clock only runs while no capture is in progress.
			if (timer > 0) {
				timer -= Time.deltaTime;
			} else {
				OnMissionEnd (MissionResult.FAILURE);
			}
		}

	}

	protected override void OnMissionReset () {
		base.OnMissionReset ();
		intruderTransform.position = intruderStartPos;
		intruderTransform.rotation = intruderStartRotation;
		intruder.controller.ResetVehicle ();
		intruder.Reset ();
		// Re-enabling the AI undoes the stop applied in OnMissionEnd.
		intruder.enabled = true;
	}

	protected override void OnMissionPauseStateChanged (bool isPaused)
	{
		base.OnMissionPauseStateChanged (isPaused);
		if (timerText) {
			timerText.enabled = !isPaused;
		}
	}

	IEnumerator UpdateTimers(){

		if (IsActive) {
			if (timerText) {
				// Switches to the warning colour once timer is at or below warningTimerTreshold,
				// which is 10 seconds by default.
				timerText.color = timer > warningTimerTreshold ? defaultTimerColor : warningTimerColor;
				timerText.text = string.Format ("{0:0.00}", timer);
			}
			if (capturing && progressText) {
				// Shows whole seconds, rounded, so 3.6 shows "4".
				progressText.text = string.Format ("{0:0}", captureTimer);
			}
		}

		// Each pass waits about 0.01 s, at most once per frame, and then starts a fresh copy of
		// itself. The chain ends once the mission is inactive or finished.
		yield return new WaitForSeconds (0.01f);

		if (IsActive && !isFinished) {
			StartCoroutine (UpdateTimers ());
		}
	}

}
