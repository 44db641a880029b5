/*
 * Animates a transform's local position and Euler angles between the pose captured on first enable
 * and a target pose. A timer running from 0 to transactionDuration holds the progress. A
 * self-restarting coroutine moves the timer by one fixed time step per wait and lerps the pose by
 * timer/transactionDuration. Interact reverses direction and fires the matching event, and
 * ForceTranslate drives toward a chosen end after stopping running coroutines; inProgress makes
 * Interact return early while a motion runs.
 */
using System.Collections;
using UnityEngine;

public class InteractiveTransform : MonoBehaviour
{
    private Transform self;

    [Space] public Vector3 targetPosition;

    public Vector3 targetRotation;

    public float transactionDuration = 0.5f;

    [Space] public UnityEngine.Events.UnityEvent interactInDefault;

    public UnityEngine.Events.UnityEvent interactInTarget;

    private bool inProgress, initialized;

    private Vector3 defaultPosition, defaultRotation;

    private float timer;

    /// <summary>
    /// True only while the timer is at zero or below, so a partial motion counts as away from the
    /// default.
    /// </summary>
    public bool IsInDefaultPosition
    {
        get { return timer <= 0; }
    }

    private void OnEnable()
    {
        // The default pose is captured once, on the first enable, so later enables keep that pose
        // even if the object has moved since.
        if (!initialized)
        {
            self = transform;
            defaultPosition = self.localPosition;
            defaultRotation = self.localEulerAngles;
            interactInTarget.Invoke();
            initialized = true;
        }
    }

    private void OnDisable()
    {
        inProgress = false;
    }

    public void Interact()
    {
        if (inProgress) return;

        var dotStep = 0f;

        // From the default the timer counts up from 0 toward the target; otherwise it is set to
        // transactionDuration and counts down.
        if (IsInDefaultPosition)
        {
            interactInDefault.Invoke();
            timer = 0;
            dotStep = Time.fixedDeltaTime;
        }
        else
        {
            interactInTarget.Invoke();
            timer = transactionDuration;
            dotStep = -Time.fixedDeltaTime;
        }

        StartCoroutine(UpdateTransform(dotStep));
        inProgress = true;
    }

    public void ForceTranslate(bool toDefault)
    {
        // Handles a transform resting at the opposite end: for example, toDefault with the timer
        // at or past transactionDuration resets it to transactionDuration and counts it down.
        if (timer <= 0 && !toDefault || timer >= transactionDuration && toDefault)
        {
            inProgress = true;
            timer = toDefault ? transactionDuration : 0;

            StopAllCoroutines();
            StartCoroutine(UpdateTransform(toDefault ? -Time.fixedDeltaTime : Time.fixedDeltaTime));
        }
        else if (timer > 0 && timer < transactionDuration)
        {
            inProgress = true;
            StopAllCoroutines();
            StartCoroutine(UpdateTransform(toDefault ? -Time.fixedDeltaTime : Time.fixedDeltaTime));
        }
    }

    public void SetTargetPosition(InteractiveTransformHolder t)
    {
        if (t)
        {
            targetPosition = t.position;
            targetRotation = t.rotation;
        }
    }

    private IEnumerator UpdateTransform(float step)
    {
        // Clamping keeps the pose at an end even when the timer has overshot: timer 0.52 with
        // duration 0.5 gives 1.
        var dot = Mathf.Clamp01(timer / transactionDuration);

        self.localPosition = Vector3.Lerp(defaultPosition, targetPosition, dot);

        self.localEulerAngles = Vector3.Lerp(defaultRotation, targetRotation, dot);

        yield return new WaitForSeconds(Time.fixedDeltaTime);

        // The coroutine chains itself while the timer is inside the range; the step that carries
        // it past an end leads to one more call, which applies the clamped end pose and then
        // clears inProgress.
        if (timer >= 0 && timer <= transactionDuration)
        {
            timer += step;
            StartCoroutine(UpdateTransform(step));
        }
        else
        {
            inProgress = false;
        }
    }
}
