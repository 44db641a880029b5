/*
 * Turns a needle sprite to show the player car's horizontal speed in km/h, mapping 0 to topSpeed
 * onto the pointer's angle range.
 */
using UnityEngine;

public class Speedometr : MonoBehaviour {

    public float currentSpeed = 0;
    public SpriteRenderer image;

    public float topSpeed = 150;
    public int minAnglePointer = -90;
    public int maxAnglePointer = 180;

    private int showSpeedCounter;

    Transform car;

    void Start() {
        image = GetComponent<SpriteRenderer>();

        car = GameObject.FindGameObjectWithTag(Constants.MAIN_TAG).GetComponent<GameController3>().GetPlayerCar();
    }

    void Update() {

        // The speed is resampled only on every third frame, but the needle is set every frame.
        if (++showSpeedCounter > 2)
        {
            showSpeedCounter = 0;
            // Vertical velocity is left out, and the planar speed in m/s times 3.6 gives km/h.
            currentSpeed = new Vector2(Vector3.Dot(car.GetComponent<Rigidbody>().velocity, car.forward),
                                              Vector3.Dot(car.GetComponent<Rigidbody>().velocity, car.right)).magnitude * 3.6f;
        }

        var speedFactor = currentSpeed / topSpeed;
        float angle;

        // Lerp clamps its factor, so 75 of 150 gives 45 degrees and any speed above topSpeed pins
        // the needle at maxAnglePointer.
        if (currentSpeed >= 0)
            angle = Mathf.Lerp(minAnglePointer, maxAnglePointer, speedFactor);
        else angle = Mathf.Lerp(minAnglePointer, maxAnglePointer, -speedFactor);

        image.transform.localRotation = Quaternion.Euler(0, 0, -angle);
    }
}
