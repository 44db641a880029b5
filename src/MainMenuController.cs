/*
 * Main menu button handlers that log an analytics event and then load a scene, open a link or call
 * the ads manager, plus Awake setup that fits the saved per-car data to the current number of
 * cars.
 */
using OG;
using OGResources = OG.OGResources;
using Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    public OGScene playLevel;
    public OGScene freeRideLevel;
    public OGScene garageLevel;

    public string bundleIdentifier;

    public string vkLink, fbLink;

    public GameObject btnTryOurGames;

    private void Awake()
    {
        // Shows the cross-promotion button only for the GooglePlay market; with no AdsManager
        // instance the button keeps its scene state.
        if (AdsManager.Instance)
        {
            if (AdsManager.Instance.market == Market.GooglePlay)
            {
                btnTryOurGames.SetActive(true);
            }
            else
            {
                btnTryOurGames.SetActive(false);
            }
        }

        GameObject[] cars = OGResources.Cars.GetAll();

        // Each saved per-car array must have one entry per car; on a size mismatch it is replaced
        // by a fresh array, so earlier entries are lost, colors reset to transparent black and
        // indexes to 0.
        if (PlayerInfo.CarColors.Length != cars.Length)
	    {
	        PlayerInfo.CarColors = new Color[cars.Length];
	    }

        if (PlayerInfo.CarColorIndexes.Length != cars.Length)
	    {
	        PlayerInfo.CarColorIndexes = new int[cars.Length];
	    }

        // 0 marks an unset launch date, so the current time in ticks is written only once.
        if (PlayerInfo.FirstLaunchDate == 0)
        {
            PlayerInfo.FirstLaunchDate = DateTime.Now.Ticks;
        }

        if (PlayerInfo.CarNumbers.Length != cars.Length)
	    {
	        // Every car gets the default plate text.
	        string[] carNumbers = new string[cars.Length];

	        for (int i = 0; i < carNumbers.Length; i++)
	        {
	            carNumbers[i] = "PLAYER";
	        }

	        PlayerInfo.CarNumbers = carNumbers;
	    }
    }

    public void OnBtnPlay()
    {
        // The event carries no parameters.
        AnalyticsEventTracker.Track(FlurryEvent.GAME_LEVEL_STARTED,
            new KeyValuePair<string, string>[] {});
        SceneLoader.LoadScene(playLevel);
    }

    public void OnBtnMore()
    {
        AnalyticsEventTracker.Track(FlurryEvent.MORE_GAMES_PRESSED,
            new KeyValuePair<string, string>[] {});
        // Ads calls are skipped when no AdsManager instance exists.
        if (AdsManager.Instance)
        {
            AdsManager.Instance.ShowMoreGames();
        }
    }

    public void OnBtnRate()
    {
        AnalyticsEventTracker.Track(FlurryEvent.RATE_BUTTON_PRESSED,
            new KeyValuePair<string, string>[] {});
        if (AdsManager.Instance)
        {
            AdsManager.Instance.OpenMarketPage();
        }
    }

    public void OnBtnGarage()
    {
        SceneLoader.LoadScene(garageLevel);
    }

    public void OnBtnExit()
    {
        Application.Quit();
    }

    public void OnBtnExitOk()
    {
        Application.Quit();
    }

    public void OnBtnExitTryOurGames()
    {
        if (AdsManager.Instance)
        {
            AdsManager.Instance.ShowMoreGames();
        }
    }

    public void OnBtnFreeRide()
    {
        SceneLoader.LoadScene(freeRideLevel);
    }

    public void OnBtnVk()
    {
        AnalyticsEventTracker.Track(FlurryEvent.VK_BUTTON_PRESSED,
            new KeyValuePair<string, string>[] {});
        // Opens the link only when it is non-empty; otherwise it just logs.
        if (vkLink != string.Empty && !vkLink.Equals(string.Empty))
        {
            Application.OpenURL(vkLink);
        }
        else
        {
            Debug.Log("Social Group Link not defined");
        }
    }

    public void OnBtnFb()
    {
        AnalyticsEventTracker.Track(FlurryEvent.FB_BUTTON_PRESSED,
            new KeyValuePair<string, string>[] {});
        if (fbLink != string.Empty && !fbLink.Equals(string.Empty))
        {
            Application.OpenURL(fbLink);
        }
        else
        {
            Debug.Log("Social Group Link not defined");
        }
    }
}
