/*
 * Moves FPSmain each frame relative to its own facing, and reports a hit through onFPSEvent only
 * while a weapon is selected.
 */
using UnityEngine;

// The player on foot: walks on the Vertical/Horizontal axes and carries at most one weapon.
public class FPSController : MonoBehaviour
{
    public enum FPSEvent
    {
        HOMELESS_HIT
    }

    public delegate void FPSEventDelegate(FPSEvent e, FPSController controller);
    public event FPSEventDelegate onFPSEvent;

    public GameObject FPSmain;
    public GameObject[] weapons = new GameObject[0];
    public float walkSpeed = 3f;

    /// <summary>
    /// -1 means no weapon is selected.
    /// </summary>
    public int Weapon { get; private set; } = -1;

    void Update()
    {
        Transform t = FPSmain.transform;
        // The axes are scaled by walkSpeed and frame time: full forward at walkSpeed 3 moves 3
        // units a second, and full forward plus full right moves about 4.24.
        t.position += (t.forward * Input.GetAxis("Vertical") + t.right * Input.GetAxis("Horizontal")) * walkSpeed * Time.deltaTime;
    }

    public void SelectWeapon(int id)
    {
        Weapon = id;
        // Any id outside the array, such as -1, hides every weapon.
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].SetActive(i == id);
        }
    }

    public void OnWeaponThrown()
    {
        SelectWeapon(-1);
    }

    public void OnBtnHit()
    {
        if (Weapon != -1 && onFPSEvent != null)
        {
            onFPSEvent(FPSEvent.HOMELESS_HIT, this);
        }
    }
}
