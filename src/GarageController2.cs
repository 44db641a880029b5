/*
 * Runs the garage screen. It shows one car at a time from the children of carContainer, builds a
 * color button for each of that car's ColorState entries, and saves the chosen car, color and
 * number through PlayerInfo. UpdateCurrentCar is the hub: it activates the car, checks the saved
 * color index, paints the car, then rebuilds the navigation and color buttons. Locked colors open
 * a video or countdown dialog, and a reward event from AdsManager unlocks the color held in
 * tempState. A coroutine refreshes every button's lock state and countdown text about once per
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GarageController2 : MonoBehaviour
{
    /// <summary>
    /// When set, Start switches the global quality level to qualityLevel unless it already matches.
    /// </summary>
    public bool forceChangeQuality;
    public int qualityLevel;

    [Space]
    public GameObject dialogNoConnection;
    public GameObject dialogNoVideo;
    public GameObject dialogShowVideo;
    public GameObject dialogTimeRemain;

    [Space]
    public GameObject btnNext;
    public GameObject btnPrevious;

    public Transform colorButtons;
    public Color defaultSprayColor = Color.white;
    public Color pressedSprayColor = Color.black;

    [Space]
    public Image sprayButton;

    [Space]
    public Transform carContainer;

    [Space]
    public GameObject colorButtonPrefab;

    [Space]
    public InputField numberField;
    public Text updateText;
    /// <summary>
    /// Index of the color button whose ByTime arithmetic is written into updateText on each
    /// refresh, when updateText is assigned.
    /// </summary>
    public int updateIndex;

    protected int currentCarIndex;
    protected GameObject currentCar;

    protected CarNumberController carNumberController;

    protected ColorButton[] buttons;
    protected TimeDialogHolder dialogHolder;

    /// <summary>
    /// Color and button index remembered from an ad or Timed dialog; tempState is what the reward
    /// callback unlocks and applies.
    /// </summary>
    private int tempButtonIndex = -1;
    private AvailableColors.ColorState tempState;

    /// <summary>
    /// Ticks value read from PlayerInfo in Start; ByTime colors unlock lockHours after it.
    /// </summary>
    private long firstLaunchDate;

    void Start()
    {
        ShowColorPanel();

        // dialogHolder is fetched before UpdateCurrentCar because the button refresh it triggers
        // updates the time dialog through this holder whenever that dialog is active.
        dialogHolder = dialogTimeRemain.GetComponent<TimeDialogHolder>();

        currentCarIndex = PlayerInfo.CurrentCarID;
        UpdateCurrentCar();

        if (AdsManager.Instance)
        {
            // The handler is removed in OnDestroy so the ad manager does not call into a destroyed
            // garage.
            AdsManager.Instance.OnPlayerReward += AdsManager_Instance_OnPlayerReward;
        }

        firstLaunchDate = PlayerInfo.FirstLaunchDate;

        // UpdateTimers reschedules itself, so this single call keeps the countdowns refreshing for
        // the object's lifetime.
        StartCoroutine(UpdateTimers());

        if (forceChangeQuality && QualitySettings.GetQualityLevel() != qualityLevel)
        {
            QualitySettings.SetQualityLevel(qualityLevel);
        }
    }

    void OnDestroy()
    {
        if (AdsManager.Instance)
        {
            AdsManager.Instance.OnPlayerReward -= AdsManager_Instance_OnPlayerReward;
        }
    }

    private void AdsManager_Instance_OnPlayerReward()
    {
        // Acts only after a locked color was chosen; the color's own colorNumber, not
        // tempButtonIndex, becomes the saved index, and UpdateCurrentCar repaints the car and
        // rebuilds the buttons.
        if (tempState != null)
        {
            tempState.MakeAvailable();

            PlayerInfo.SetCarColor(currentCarIndex, tempState.color);
            PlayerInfo.SetCarColorIndex(currentCarIndex, tempState.colorNumber);

            UpdateCurrentCar();
        }
    }

    public void OnBtnExit()
    {
        SceneManager.LoadScene(Constants.MENU_SCENE);
    }

    public void OnColorButtonClick(int index)
    {
        // Any open lock dialog is closed so only the one for the new choice can appear.
        if (dialogTimeRemain.activeSelf) dialogTimeRemain.SetActive(false);
        if (dialogNoConnection.activeSelf) dialogNoConnection.SetActive(false);
        if (dialogNoVideo.activeSelf) dialogNoVideo.SetActive(false);

        AvailableColors.ColorState state = buttons[index].colorEntity;

        // The color is previewed on the car even when locked; the saved color returns when
        // UpdateCurrentCar runs again, for example through OnCloseDialog.
        currentCar.GetComponent<CarPainter>().SetColor(state);

        if (state.IsAvailable())
        {
            PlayerInfo.SetCarColor(currentCarIndex, state.color);
            // The button index is saved as the color index, which matches the order in which
            // UpdateColors builds the buttons.
            PlayerInfo.SetCarColorIndex(currentCarIndex, index);
            UpdateCurrentCar();
        }
        else
        {
            switch (state.lockType)
            {
                // Ad-locked and Timed colors share one flow: remember the choice for the reward
                // callback and show the video dialog tinted with that color.
                case AvailableColors.LockType.ByAd:
                    tempState = state;
                    tempButtonIndex = index;

                    DialogHolder dialog = dialogShowVideo.GetComponent<DialogHolder>();
                    dialog.image.sprite = state.sprite;
                    dialog.image.color = state.color;

                    dialogShowVideo.SetActive(true);

                    break;

                // ByDonate colors only get the preview; no dialog opens.
                case AvailableColors.LockType.ByDonate:
                    break;

                case AvailableColors.LockType.ByTime:
                    dialogTimeRemain.SetActive(true);
                    // Passing the state makes the dialog keep tracking this color on later timer
                    // refreshes.
                    UpdateTimeRemainDialog(state);
                    break;

                case AvailableColors.LockType.Timed:
                    tempState = state;
                    tempButtonIndex = index;

                    dialog = dialogShowVideo.GetComponent<DialogHolder>();
                    dialog.image.sprite = state.sprite;
                    dialog.image.color = state.color;

                    dialogShowVideo.SetActive(true);

                    break;
            }
        }
    }

    public void OnApplyWatchingRewardVideo()
    {
        if (AdsManager.Instance)
        {
            // A false result means no ad was shown; the connection check then picks between the
            // no-connection and no-video dialogs.
            if (!AdsManager.Instance.ShowAdsReward())
            {
                StartCoroutine(CheckInternetConnection());
            }
        }
    }

    public void OnSprayButtonPressed()
    {
        if (colorButtons.gameObject.activeSelf)
        {
            HideColorPanel();
        }
        else
        {
            ShowColorPanel();
        }
    }

    public void ShowColorPanel()
    {
        colorButtons.gameObject.SetActive(true);
        sprayButton.color = pressedSprayColor;
    }

    public void HideColorPanel()
    {
        colorButtons.gameObject.SetActive(false);
        sprayButton.color = defaultSprayColor;
    }

    /// <summary>
    /// Repaints the car with its saved color, undoing any locked-color preview.
    /// </summary>
    public void OnCloseDialog()
    {
        UpdateCurrentCar();
    }

    public void Next()
    {
        if (currentCar)
        {
            currentCar.SetActive(false);
        }

        // The index range is kept by UpdateButtons, which hides the arrow that would leave 0 to
        // childCount - 1.
        currentCarIndex++;
        PlayerInfo.CurrentCarID = currentCarIndex;
        UpdateCurrentCar();
    }

    public void Previous()
    {
        if (currentCar)
        {
            currentCar.SetActive(false);
        }

        currentCarIndex--;
        PlayerInfo.CurrentCarID = currentCarIndex;
        UpdateCurrentCar();
    }

    protected void UpdateButtons()
    {
        // Example: with 3 cars, index 2 hides Next and index 0 hides Previous.
        btnNext.SetActive(currentCarIndex < carContainer.childCount - 1);
        btnPrevious.SetActive(currentCarIndex > 0);
    }

    private void UpdateCurrentCar()
    {
        // An index at or past the child count leaves currentCar null, so no car is shown.
        currentCar = (carContainer && carContainer.childCount >= 0 && currentCarIndex < carContainer.childCount) ? carContainer.GetChild(currentCarIndex).gameObject : null;
        if (currentCar)
        {
            currentCar.SetActive(true);

            AvailableColors availableColors = currentCar.GetComponent<AvailableColors>();

            int colorIndex = PlayerInfo.CurrentCarColorIndex;
            // A saved index that is out of range or points at a locked color is replaced by color
            // 0 before painting.
            if (colorIndex < 0 || colorIndex >= availableColors.colors.Length || !availableColors.colors[colorIndex].IsAvailable())
            {
                PlayerInfo.SetCarColorIndex(currentCarIndex, 0);
            }

            carNumberController = currentCar.GetComponent<CarNumberController>();

            // The index is read again so the possible reset above takes effect.
            currentCar.GetComponent<CarPainter>().SetColor(availableColors.colors[PlayerInfo.CurrentCarColorIndex]);

            string carNumber = PlayerInfo.CurrentCarNumber;

            if (numberField) numberField.text = carNumber;
            carNumberController.SetNumber(carNumber);
        }

        UpdateButtons();
        UpdateColors();
    }

    protected void UpdateColors()
    {
        // Destroy is deferred to the end of the frame, so the children stay in place and the index
        // loop reaches each of them.
        for (int i = 0; i < colorButtons.childCount; i++)
        {
            Destroy(colorButtons.GetChild(i).gameObject);
        }

        int index = 0;
        AvailableColors.ColorState[] colors = currentCar.GetComponent<AvailableColors>().colors;
        buttons = new ColorButton[colors.Length];
        foreach (AvailableColors.ColorState state in colors)
        {
            GameObject colorButton = Instantiate(colorButtonPrefab, colorButtons, false) as GameObject;

            // A fresh copy per iteration gives each click listener its own index; capturing index
            // itself would give every listener its final value.
            int i = index;

            ColorButton button = colorButton.GetComponent<ColorButton>();

            button.image.sprite = state.sprite;
            button.image.color = state.color;

            button.button.onClick.AddListener(() => OnColorButtonClick(i));

            // An ad-locked color already rewarded for this car becomes None; this changes the
            // shared ColorState on the car's AvailableColors component, not just the button.
            if (state.lockType == AvailableColors.LockType.ByAd && PlayerInfo.IsRewardRecieved(currentCarIndex, index))
            {
                state.lockType = AvailableColors.LockType.None;
            }

            button.lockObject.SetActive(state.lockType != AvailableColors.LockType.None);

            button.colorEntity = state;

            buttons[index] = button;

            index++;
        }

        UpdateColorButtons();
    }

    public void OnPlayButtonClick()
    {
        OG.SceneLoader.LoadScene(OG.OGScene.LEVEL_1, false, false);
    }

    private void UpdateColorButtons()
    {
        // Sampled once for the updateText line; GetRemainingTime reads the clock itself.
        long ticks = DateTime.Now.Ticks;

        int currentButtonIndex = PlayerInfo.CurrentCarColorIndex;
        int index = 0;
        foreach (ColorButton button in buttons)
        {
            AvailableColors.ColorState state = button.colorEntity;

            // Zero for lock types other than ByTime and Timed.
            long remaining = GetRemainingTime(state, index);

            if (state.IsAvailable())
            {
                button.SetLocked(false);
                // Timed colors show minutes and seconds left, e.g. 125 seconds gives 02:05;
                // minutes are not wrapped, so 90 minutes shows as 90:00.
                button.timeText.text = (button.colorEntity.lockType == AvailableColors.LockType.Timed) ? string.Format("{0:00}:{1:00}", remaining / TimeSpan.TicksPerMinute, remaining % TimeSpan.TicksPerMinute / TimeSpan.TicksPerSecond) : string.Empty;
            }
            else
            {
                button.SetLocked(true);
                // ByTime colors show hours, minutes and seconds, e.g. 3725 seconds gives 01:02:05.
                button.timeText.text = (button.colorEntity.lockType == AvailableColors.LockType.ByTime) ? string.Format("{0:00}:{1:00}:{2:00}", remaining / TimeSpan.TicksPerHour, remaining % TimeSpan.TicksPerHour / TimeSpan.TicksPerMinute, remaining % TimeSpan.TicksPerMinute / TimeSpan.TicksPerSecond) : string.Empty;

                // If the saved color has become locked, the car falls back to color 0 and is
                // rebuilt, while this loop keeps running over the earlier button array.
                if (index == currentButtonIndex)
                {
                    PlayerInfo.SetCarColorIndex(currentCarIndex, 0);
                    UpdateCurrentCar();
                }
            }

            if (updateText && index == updateIndex)
            {
                // Shows the terms and result of the ByTime formula for the button at updateIndex.
                long test = (long)(button.colorEntity.lockHours * TimeSpan.TicksPerHour) + firstLaunchDate - ticks;
                updateText.text = string.Format("{0} + {1} - {2} = {3}", (long)(button.colorEntity.lockHours * TimeSpan.TicksPerHour), PlayerInfo.FirstLaunchDate, DateTime.Now.Ticks, test);
            }

            index++;
        }

        // Keeps an open countdown dialog in step with the buttons, using the state it last
        // received.
        if (dialogTimeRemain.activeSelf) UpdateTimeRemainDialog();
    }

    /// <summary>
    /// Without an argument the dialog keeps its earlier state, so a state must have been passed at
    /// least once before.
    /// </summary>
    private void UpdateTimeRemainDialog(AvailableColors.ColorState state = null)
    {
        if (state != null)
        {
            dialogHolder.colorState = state;
        }

        long remaining = GetRemainingTime(dialogHolder.colorState);

        dialogHolder.image.color = dialogHolder.colorState.color;
        dialogHolder.timeRemainingText.text = string.Format("{0:00}:{1:00}:{2:00}", remaining / TimeSpan.TicksPerHour, remaining % TimeSpan.TicksPerHour / TimeSpan.TicksPerMinute, remaining % TimeSpan.TicksPerMinute / TimeSpan.TicksPerSecond);
    }

    private IEnumerator CheckInternetConnection()
    {
        // The request only tests reachability: an error shows the no-connection dialog, success
        // the no-video dialog.
        WWW www = new WWW("http://google.com");

        yield return www;

        if (www.error != null)
        {
            dialogNoConnection.SetActive(true);
        }
        else
        {
            dialogNoVideo.SetActive(true);
        }

        www.Dispose();
    }

    private IEnumerator UpdateTimers()
    {
        UpdateColorButtons();

        yield return new WaitForSeconds(1f);

        // Each copy starts the next and then ends, giving one refresh roughly every second.
        StartCoroutine(UpdateTimers());
    }

    public void OpenedTimeColor(int colorNum)
    {
        // Unlocks this button in place and clears its lock type so later refreshes treat it as
        // available, then closes the countdown dialog.
        ColorButton button = buttons[colorNum];
        button.SetLocked(false);

        button.colorEntity.lockType = AvailableColors.LockType.None;

        if (dialogTimeRemain.activeSelf) dialogTimeRemain.SetActive(false);
    }

    /// <summary>
    /// Remaining ticks until a ByTime color unlocks (lockHours after first launch) or a Timed color
    /// expires (unlockedMinutes after the last reward for this car and index); other types return
    /// 0. Example: lockHours 2 with first launch one hour ago leaves one hour of ticks; the result
    /// goes negative once that moment passes.
    /// </summary>
    protected long GetRemainingTime(AvailableColors.ColorState colorState, int index = 0)
    {
        switch (colorState.lockType)
        {
            case AvailableColors.LockType.ByTime:
                return (long)(colorState.lockHours * TimeSpan.TicksPerHour) + firstLaunchDate - DateTime.Now.Ticks;

            case AvailableColors.LockType.Timed:
                return (long)(colorState.unlockedMinutes * TimeSpan.TicksPerMinute) + PlayerInfo.GetLastTimedRewardTime(currentCarIndex, index) - DateTime.Now.Ticks;
        }

        return 0;
    }

    public void OnCarNumberChanged(string text)
    {
        // Updates the plate live while typing; the number is saved only in
        // OnCarNumberChangeFinished.
        carNumberController.SetNumber(text);
    }

    public void OnCarNumberChangeFinished(string text)
    {
        PlayerInfo.SetCarNumber(currentCarIndex, text);
    }

    public void OnRateButtonClick()
    {
        if (AdsManager.Instance)
        {
            AdsManager.Instance.OpenMarketPage();
        }
    }
}
