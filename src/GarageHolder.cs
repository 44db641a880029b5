/*
 * Persists a car's garage spot index in PlayerPrefs under PrefsTag, with POSITION_NONE (-1)
 * meaning not garaged. The field caches the value, and the getter falls back to the field when
 * nothing is stored.
 */
using UnityEngine;

public class GarageHolder : MonoBehaviour
{
    public const int POSITION_NONE = -1;

    public string PrefsTag = "garage_position";

    public int position = POSITION_NONE;
    
    [Space]
    public int targetPosition = POSITION_NONE;

    public int Position
    {
        get
        {
            return PlayerPrefs.GetInt(PrefsTag, position);
        }
        set
        {
            position = value;
            PlayerPrefs.SetInt(PrefsTag, position);
        }
    }

    void OnEnable ()
    {
        // Reloads the cached field from PlayerPrefs each time the object is enabled.
        position = Position;
    }

    public void SetGaragePosition (int pos)
    {
        Position = pos;
        position = pos;
    }

    /// <summary>
    /// Saves the inspector-set targetPosition as this car's garage spot.
    /// </summary>
    public void ApplyTargetPosition ()
    {
        SetGaragePosition(targetPosition);
    }
}
