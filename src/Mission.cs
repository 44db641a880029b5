/*
 * Base for missions: StartMission activates the mission and toggles its linked objects, Update
 * forwards to OnMissionUpdate until OnMissionEnd marks it finished, and deactivating always runs
 * the reset hook.
 */
using UnityEngine;

public abstract class Mission : MonoBehaviour
{
    public enum MissionResult
    {
        SUCCES, FAILURE
    }

    public string missionName = "Mission";
    [Space]
    public GameObject[] objectsToActivate = new GameObject[0];
    public GameObject[] objectToDisable = new GameObject[0];

    private bool m_active;

    protected bool isFinished;

    protected Transform playerTransform;

    public bool IsActive { get { return m_active; } }

    #region Unity Events

    protected virtual void Awake()
    {
        // m_active is still false here, so objectsToActivate start hidden and objectToDisable
        // start shown.
        UpdateObjects();
    }

    protected virtual void Update()
    {
        if (IsActive && !isFinished)
        {
            OnMissionUpdate();
        }
    }

    #endregion

    public void StartMission()
    {
        isFinished = false;
        // Activation comes before OnMissionStart, so the linked objects are already shown when the
        // hook runs.
        SetMissionActive(true);
        OnMissionStart();
    }

    public void ResetMission()
    {
        OnMissionReset();
    }

    public void RestartMission()
    {
        ResetMission();
        StartMission();
    }

    public virtual void SetMissionActive(bool value)
    {
        m_active = value;
        UpdateObjects();

        // Deactivating resets, so every stop also runs OnMissionReset.
        if (!value)
        {
            ResetMission();
        }
    }

    public virtual void SetPlayer(Transform t)
    {
        playerTransform = t;
    }

    protected virtual void OnMissionUpdate() { }

    protected virtual void OnMissionReset() { }

    protected virtual void OnMissionStart() { }

    protected virtual void OnMissionEnd(MissionResult result)
    {
        // Stops OnMissionUpdate but leaves the mission active; overrides must call this base to
        // stop updates.
        isFinished = true;
    }

    protected virtual void OnMissionPauseStateChanged(bool isPaused) { }

    public void SetMissionPaused(bool isPaused)
    {
        OnMissionPauseStateChanged(isPaused);
    }

    protected virtual void UpdateObjects()
    {
        foreach (GameObject go in objectsToActivate)
        {
            go.SetActive(m_active);
        }
        foreach (GameObject go in objectToDisable)
        {
            go.SetActive(!m_active);
        }
    }
}
