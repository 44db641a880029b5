/*
 * Syncs a car over the network in the serialize callback. The writing side sends six values, and
 * the reading side applies them directly, overwriting pose, velocity and driver inputs with no
 * smoothing.
 */
using EVP;
using UnityEngine;

// Sends the owner's car pose, velocity and driver inputs; other clients apply them to their copy.
public class NetworkCar : NetworkObject
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writes and reads must keep the same order and types, since values are received by
        // position and each cast expects the type written at that position.
        Rigidbody body = GetComponent<Rigidbody>();
        VehicleController vehicle = GetComponent<VehicleController>();
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(body.velocity);
            stream.SendNext(vehicle.throttleInput);
            stream.SendNext(vehicle.brakeInput);
            stream.SendNext(vehicle.steerInput);
        }
        else
        {
            transform.position = (Vector3)stream.ReceiveNext();
            transform.rotation = (Quaternion)stream.ReceiveNext();
            body.velocity = (Vector3)stream.ReceiveNext();
            vehicle.throttleInput = (float)stream.ReceiveNext();
            vehicle.brakeInput = (float)stream.ReceiveNext();
            vehicle.steerInput = (float)stream.ReceiveNext();
        }
    }
}
