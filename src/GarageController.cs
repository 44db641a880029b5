/*
 * Manages garage parking spots. Each child of placesContainer is a spot, and a car belongs to a
 * spot when its GarageHolder.Position equals that spot's index. OnCarEnterPlace and OnCarExitPlace
 * record the player car standing in a spot and open or close a dialog. The dialog's save or clear
 * button rewrites the car's saved position, after which UpdatePlaces refreshes which spot objects
 * are shown. Buy triggers show the dialog's purchase view, and PlaceCarIntoGarage moves a saved
 * car onto its spot's transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarageController : MonoBehaviour
{
    public GameController3 gameController;
    public GarageDialogHolder dialogHolder;

    public Transform placesContainer;
    public Transform buyTriggersContainer;

    [Space]
    public InteractiveTransform[] doors = new InteractiveTransform[0];

    [Space]
    public int placeCost = 2000;

    /// <summary>
    /// Maps each spot index to the player car currently standing in that spot, or null; OnEnable
    /// fills it with one null entry per spot.
    /// </summary>
    private Dictionary<int, GameObject> carInPlaces;

    public int Places
    {
        get
        {
            return placesContainer.childCount;
        }
    }

    void OnEnable()
    {
        // UpdatePlaces reads saved positions from the interactive cars, not this dictionary, so
        // calling it before the entries are added is harmless.
        carInPlaces = new Dictionary<int, GameObject>(placesContainer.childCount);

        UpdatePlaces();

        for (int i = 0; i < placesContainer.childCount; i++)
        {
            carInPlaces.Add(i, null);
        }
    }

    public void UpdatePlaces()
    {
        for (int i = 0; i < placesContainer.childCount; i++)
        {
            // A spot's object is shown only while some car is saved to it. For example, only spot
            // 2 is visible if the single saved car has Position 2.
            placesContainer.GetChild(i).gameObject.SetActive(GetCarInPlace(i) != null);
        }
    }

    public void SetDoorsOpened(bool value)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            // Doors pair with spots by index, and only doors of spots that hold a saved car are
            // moved, with !value passed to ForceTranslate.
            if (placesContainer.GetChild(i).gameObject.activeSelf)
            {
                doors[i].ForceTranslate(!value);
            }
        }
    }

    public void OnCarEnterPlace(int place)
    {
        // Ignored while the player is on foot or when the index is not a known spot.
        if (gameController.playerInCar && carInPlaces.ContainsKey(place))
        {
            carInPlaces[place] = gameController.GetPlayerCar().gameObject;
            ShowDialog(place);
        }
    }

    public void OnCarExitPlace(int place)
    {
        if (gameController.playerInCar && carInPlaces.ContainsKey(place))
        {
            carInPlaces[place] = null;
            dialogHolder.gameObject.SetActive(false);
        }
    }

    private void ShowDialog(int place)
    {
        GarageHolder gh = GetCarInPlace(place);

        // Free means no car is saved to this spot, whichever car happens to be standing in it.
        bool isFree = gh == null;

        dialogHolder.clearButton.gameObject.SetActive(!isFree);
        dialogHolder.saveButton.gameObject.SetActive(isFree);

        dialogHolder.freeLabel.enabled = isFree;
        dialogHolder.occupiedLabel.enabled = !isFree;

        dialogHolder.backgroundImage.color = isFree ? dialogHolder.freeColor : dialogHolder.occupiedColor;

        dialogHolder.availableUI.SetActive(true);
        dialogHolder.buyUI.SetActive(false);

        CarDataHolder cdh = gameController.GetPlayerCar().GetComponent<CarDataHolder>();
        if (isFree)
        {
            gh = gameController.GetPlayerCar().GetComponent<GarageHolder>();

            // Saving is offered only when the player's car is not already saved to some spot.
            if (gh.Position == GarageHolder.POSITION_NONE)
            {
                // Clearing the listeners first stops repeated dialog openings from stacking save
                // actions.
                dialogHolder.saveButton.onClick.RemoveAllListeners();

                dialogHolder.saveButton.onClick.AddListener
                (
                    () =>
                    {
                        gh.SetGaragePosition(place);
                        UpdatePlaces();
                        dialogHolder.gameObject.SetActive(false);
                    }
                );

                dialogHolder.gameObject.SetActive(true);
            }
        }
        else
        {
            // Clearing is offered only when the player's car has a positive ID and the spot index
            // is above 0, so spot 0 never shows a clear action.
            if (gh.Position != GarageHolder.POSITION_NONE && cdh.ID > 0 && place > 0)
            {
                dialogHolder.clearButton.onClick.RemoveAllListeners();

                dialogHolder.clearButton.onClick.AddListener
                (
                    () =>
                    {
                        gh.SetGaragePosition(GarageHolder.POSITION_NONE);
                        UpdatePlaces();
                        // Reopening the dialog after clearing shows the spot as free, with its
                        // save option.
                        ShowDialog(place);
                    }
                );

                dialogHolder.gameObject.SetActive(true);
            }
        }
    }

    public void OnBuyTriggerEnter()
    {
        dialogHolder.backgroundImage.color = dialogHolder.freeColor;
        dialogHolder.availableUI.SetActive(false);
        dialogHolder.buyUI.SetActive(true);

        dialogHolder.gameObject.SetActive(true);
    }

    public void OnBuyTriggerExit()
    {
        dialogHolder.gameObject.SetActive(false);
    }

    public void PlaceCarIntoGarage (GarageHolder gh)
    {
        if (gh.Position != GarageHolder.POSITION_NONE)
        {
            gh.gameObject.SetActive(true);

            // Position must be a valid child index of placesContainer at this point.
            Transform place = placesContainer.GetChild(gh.Position);
            gh.transform.position = place.position;
            gh.transform.rotation = place.rotation;
        }
    }

    /// <summary>
    /// Scans every interactive car and returns the first whose GarageHolder.Position equals place,
    /// or null if none does.
    /// </summary>
    private GarageHolder GetCarInPlace(int place)
    {
        GarageHolder result = null;

        foreach (GameObject c in gameController.interactiveCars)
        {
            result = c.GetComponent<GarageHolder>();

            if (place == result.Position)
            {
                return result;
            }
        }

        return null;
    }

    public int GetFreePlace()
    {
        // Returns the lowest spot index with no saved car, or -1 when every spot is taken.
        int result = -1;

        for (int i = 0; i < placesContainer.childCount; i++)
        {
            if (GetCarInPlace(i) == null)
            {
                result = i;
                break;
            }
        }

        return result;
    }
}
