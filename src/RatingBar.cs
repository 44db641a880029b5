/*
 * Turns the active child toggles into a star rating: clicking toggle i lights toggles 0..i and
 * raises onRatingChanged with i+1. Enabling rebinds the listeners and resets the rating to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class RatingBar : MonoBehaviour
{
    [System.Serializable]
    public class IntegerEvent : UnityEvent<int> { }

    public IntegerEvent onRatingChanged;
    
    /// <summary>
    /// Setting isOn inside ChangeRating fires the toggle listeners again, and this flag makes those
    /// nested calls return early.
    /// </summary>
    bool changinRating;
    Toggle[] toggles = new Toggle[0];
    
    void OnEnable()
    {
        toggles = GetComponentsInChildren<Toggle>(false);

        for (int i = 0; i < toggles.Length; i++)
        {
            int finalIndex = i;
            toggles[i].onValueChanged.RemoveAllListeners();
            toggles[i].onValueChanged.AddListener((bool isOn) => {
                if (!changinRating)
                {
                    changinRating = true;
                }
                else
                {
                    return;
                }

                ChangeRating(finalIndex);
            });
        }

        // Index -1 turns every toggle off and reports rating 0.
        ChangeRating(-1);
    }

    void ChangeRating(int rating)
    {
        changinRating = true;
        onRatingChanged.Invoke(rating + 1);

        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].isOn = i <= rating;
        }

        changinRating = false;
    }

    void CleanRating()
    {
        ChangeRating(-1);
    }
}
