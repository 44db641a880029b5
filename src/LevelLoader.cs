using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Loading screen: loads the scene named in prefs Constants.SCENE_TO_LOAD_PREF, waiting while an interstitial ad is shown.
public class LevelLoader : MonoBehaviour
{
    public float minSeconds = 1f;

    bool waitAds;

    public void WaitAds(bool wait)
    {
        waitAds = wait;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(minSeconds);
        while (waitAds)
        {
            yield return null;
        }
        SceneManager.LoadSceneAsync(PlayerPrefs.GetString(Constants.SCENE_TO_LOAD_PREF, Constants.MENU_SCENE));
    }
}
