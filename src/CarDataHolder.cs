/*
 * Per-car data: numeric ID, avatar sprite and display name.
 */
using UnityEngine;

public class CarDataHolder : MonoBehaviour
{
    public int ID;
    public Sprite avatar;
    public string carName = "car";
}
