/*
 * Holds the UI references for one leaderboard row, assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerHolder : MonoBehaviour
{
    public Text positionText, distantionText;

    public Image avatar;

    public Text nameText;

    public Image disconnectedImage;
}
