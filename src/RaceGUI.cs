/*
 * Holds the race screen's UI references for the race controller to fill and toggle. It clears the
 * timer and detail texts on Awake and whenever Reset is called, after firing onReset, and passes
 * exit button clicks on to onExitButtonClick.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RaceGUI : MonoBehaviour
{
    [Header("Preloader")]

    public GameObject preloaderUI;

    public Image preloaderImage;

    [Header("Multiplayer")]

    public GameObject multiplayerUI;

    public GameObject nicknameUI;

    public GameObject searchGameUI;

    [Space]

    public InputField nicknameField;

    public Button enterNicknameButton;

    public Button exitButton;

    [Space]

    public Text loadingText;


    [Header("Countdown")]

    public GameObject countDownUI;

    public Text countDownText;

    [Header("Race")]

    public GameObject raceUI;

    public GameObject lapsUI;

    public Text positionText;

    public Text lapsText;

    public Text timerText;

    public Text rewardText;
    
    public Text detailText;

    [Space]

    public GameObject rewardUI;

    public GameObject wrongWayUI;

    [Space]

    public Transform leaderboardContainer;

    [Header("Finish")]

    public GameObject finishUI;

    public GameObject failUI;

    public GameObject successUI;
    
    public Text rewardCostText;
    
    public Text failRewardCostText;
    
    [Header("Events")]

    [Space]

    public UnityEngine.Events.UnityEvent onReset;

    /// <summary>
    /// Listeners are set in code: RaceControllerMultiplayer replaces them with ExitRace(false) each
    /// time a car enters.
    /// </summary>
    [HideInInspector]
    public UnityEngine.Events.UnityEvent onExitButtonClick;

    private void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        onReset.Invoke();

        timerText.text = string.Empty;
        detailText.text = string.Empty;
    }

    public void OnExitButtonClick()
    {
        onExitButtonClick.Invoke();
    }
}
