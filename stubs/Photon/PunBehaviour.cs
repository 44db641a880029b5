// Stand-in for Photon PUN classic (Photon.MonoBehaviour, Photon.PunBehaviour, PhotonView): in-process, no network.
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() {}
        public virtual void OnJoinedRoom() {}
        public virtual void OnLeftRoom() {}
        public virtual void OnDisconnectedFromPhoton() {}
        public virtual void OnConnectionFail(DisconnectCause cause) {}
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) {}
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) {}
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {}
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {}
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) {}
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    private int id;

    public int ownerId;

    // Scene views get an ID when first asked; PhotonNetwork.Instantiate sets ownerId * 1000 + n.
    public int viewID
    {
        get
        {
            if (id == 0)
                id = ++PhotonNetwork.lastSceneViewId;
            return id;
        }
        set { id = value; }
    }

    // Scene views belong to the master client, or to the local client while it is in no room.
    public bool isMine
    {
        get { return ownerId == 0 ? (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom) : ownerId == PhotonNetwork.player.ID; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, false, parameters);
    }
}
