/*
 * Unlocks or locks an optional part by id on the player's car through its CarTuningController,
 * then applies the tuning. Nothing happens without a game controller or a player car, and
 * unlocking also logs the id and the car's name.
 */
using UnityEngine;

public class OptionalObjectUnlocker : MonoBehaviour
{
    public GameController3 gameController;

    public void Unlock(int id)
    {
        if (gameController && gameController.GetPlayerCar())
        {
            Debug.Log("Unlock object " + id + " car " + gameController.GetPlayerCar().gameObject.name);
            var tun = gameController.GetPlayerCar().GetComponent<CarTuningController>();
            tun.UnlockOptionalObject(id);
            tun.Apply();
        }
    }

    public void Lock(int id)
    {
        if (gameController && gameController.GetPlayerCar())
        {
            var tun = gameController.GetPlayerCar().GetComponent<CarTuningController>();
            tun.LockOptionalObject(id);
            tun.Apply();
        }
    }
}
