/*
 * Adds to Photon's PunBehaviour a way to hand a PhotonView's ownership to another player, and an
 * RPC that destroys the object across the network.
 */
using UnityEngine;

public class PunBehaviour : Photon.PunBehaviour
{

    protected void ChangeOwner()
    {   
        ChangeOwner(photonView);
    }

    protected void ChangeOwner(PhotonView pv)
    {
        if (PhotonNetwork.inRoom && pv.isMine && PhotonNetwork.otherPlayers.Length > 0)
        {
            pv.TransferOwnership(PhotonNetwork.otherPlayers[0].ID);
        }
    }

    [PunRPC]
    void Destroy()
    {
        PhotonNetwork.Destroy(this.gameObject);
    }
}
