/*
 * Sets the level-select heading from the game type stored by SceneTransaction, and loads the
 * chosen level scene when a level button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLevelController : MonoBehaviour
{
    public OG.OGScene[] levels;
    public GameObject selectPanel;
    public Text label;

    [Space]
    public string freeRideLabel = "Free ride";
    public string raceLabel = "Select level";

    void Start()
    {
        SceneTransaction sceneData = SceneTransaction.Instance;
        // With no stored type, the screen is treated as free ride.
        GameType gameType = sceneData.Get<GameType>(SceneTransaction.GAME_TYPE_TAG, GameType.FREE_RIDE);
        switch (gameType)
        {
            case GameType.FREE_RIDE:
            case GameType.MULTIPLAYER_FREE_RIDE:
                label.text = freeRideLabel;
                break;

            case GameType.RACE:
            case GameType.MULTIPLAYER_RACE:
                label.text = raceLabel;
                break;
        }
    }

    public void OnBtnLevelPressed(int level)
    {
        selectPanel.SetActive(false);
        // An index past the end falls back to the first level, so with three levels button 5 loads
        // levels[0].
        if (level >= levels.Length) level = 0;
        OG.SceneLoader.LoadScene(levels[level], true, true);
    }
}
