/*
 * Runs a rating dialog. OnRatingChanged picks whether the support email button or the store rating
 * button is shown. Those buttons open a mailto link or the market URL from AdsManager. The enabled
 * instance registers itself as the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppRater : MonoBehaviour
{
    public GUIGroup mainUI;
    [Space]
    public Button emailButton;

    public Button rateButton;
    [Space]
    [Range(0, 5)]
    public int rateTreshold = 2;
    [Space]
    public string email = "email@game.support.test";

    public static AppRater Instance { get; internal set; }

    void OnEnable()
    {
        Instance = this;
    }

    void OnDisable()
    {
        Instance = null;
    }

    public void OnRatingChanged(int rating)
    {
        // Ratings 1 to rateTreshold show email, higher ratings show rate, and 0 hides both. For
        // example, with threshold 2, rating 2 shows email and rating 3 shows rate.
        emailButton.gameObject.SetActive(rating > 0 && !(rateTreshold < rating));
        rateButton.gameObject.SetActive(rating > 0 && rateTreshold < rating);
    }

    public void OpenMarketPage()
    {
        if (AdsManager.Instance)
        {
            Application.OpenURL(AdsManager.Instance.MarketUrl);
        }
    }

    public void SendEmail()
    {
        Application.OpenURL(string.Format("mailto:{0}?subject={1} v{2}", email, Application.productName, Application.version));
    }

    public void Show()
    {
        mainUI.Show();
    }

    public void Hide()
    {
        mainUI.Hide();
    }
}
