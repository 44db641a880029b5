/*
 * Turns a needle sprite to show the player car's engine RPM, read each frame from its
 * VehicleAudioExt, across the pointer's angle range.
 */
using UnityEngine;

public class Tachometr : MonoBehaviour
{

    public float CurrentRPM { get; set; }
    public SpriteRenderer image;

    public float topRPM = 8000;
    public int minAnglePointer = -90;
    public int maxAnglePointer = 180;

    Transform car;

    void Start()
    {
        image = GetComponent<SpriteRenderer>();

        car = GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().GetPlayerCar();
    }

    void Update()
    {
        CurrentRPM = car.GetComponent<EVP.VehicleAudioExt>().EngineRpm;
        var speedFactor = CurrentRPM / topRPM;
        float angle;

        // With topRPM 8000, 4000 rpm gives a factor of 0.5 and 45 degrees; Lerp clamps, so any
        // higher RPM stays at maxAnglePointer.
        if (CurrentRPM >= 0)
            angle = Mathf.Lerp(minAnglePointer, maxAnglePointer, speedFactor);
        else angle = Mathf.Lerp(minAnglePointer, maxAnglePointer, -speedFactor);

        image.transform.localRotation = Quaternion.Euler(0, 0, -angle);
    }
}
