using UnityEngine;

// The player on foot: walks on the Vertical/Horizontal axes and carries at most one weapon.
public class FPSController : MonoBehaviour
{
    public enum FPSEvent
    {
        HOMELESS_HIT,
        WEAPON_SELECTED,
        WEAPON_THROWN
    }

    public delegate void FPSEventDelegate(FPSEvent e, FPSController controller);
    public event FPSEventDelegate onFPSEvent;

    public GameObject FPSmain;
    public GameObject[] weapons = new GameObject[0];
    public float walkSpeed = 3f;

    public int Weapon { get; private set; } = -1;

    void Update()
    {
        Transform t = FPSmain.transform;
        t.position += (t.forward * Input.GetAxis("Vertical") + t.right * Input.GetAxis("Horizontal")) * walkSpeed * Time.deltaTime;
    }

    public void SelectWeapon(int id)
    {
        SetWeapon(id, FPSEvent.WEAPON_SELECTED);
    }

    public void OnWeaponThrown()
    {
        SetWeapon(-1, FPSEvent.WEAPON_THROWN);
    }

    public void OnBtnHit()
    {
        if (Weapon != -1)
        {
            Raise(FPSEvent.HOMELESS_HIT);
        }
    }

    void SetWeapon(int id, FPSEvent e)
    {
        Weapon = id;
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].SetActive(i == id);
        }
        Raise(e);
    }

    void Raise(FPSEvent e)
    {
        if (onFPSEvent != null)
        {
            onFPSEvent(e, this);
        }
    }
}
