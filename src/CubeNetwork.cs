/*
 * Keeps a networked cube's look in step across a Photon room. Unowned cubes (playerId 0) stream
 * their material color, and owned cubes take the material of the player whose id matches. Awake
 * looks up the scene through StageUser, then registers this component with the PhotonView so
 * Photon calls OnPhotonSerializeView on it.
 */
using UnityEngine;

public class CubeNetwork : StageUser
{
    Cube cube;
    protected override void Awake()
    {
        base.Awake ();

        cube = GetComponent<Cube> ();

        // Without this registration Photon never calls OnPhotonSerializeView on this component. It
        // runs after base.Awake, so stageScene is already set when serialization starts.
        photonView.ObservedComponents.Add (this);

        // Outside a room there is nothing to sync, so the component removes itself. Destroy takes
        // effect at the end of the frame.
        if (!PhotonNetwork.inRoom)
        {
            Destroy (this);
        }

    }

    /**
     * キューブは場所を動かさないので色を統一するためだけに送る
     */
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (cube.playerId == 0)
        {
            if (stream.isWriting)
            {
                if (cube.token.rend.material != null)
                {
                    // Four floats go out in r, g, b, a order, and the receive branch reads them
                    // back in that same order.
                    stream.SendNext (cube.token.rend.material.color.r);
                    stream.SendNext (cube.token.rend.material.color.g);
                    stream.SendNext (cube.token.rend.material.color.b);
                    stream.SendNext (cube.token.rend.material.color.a);
                }
            }
            else
            {
                float r = (float)stream.ReceiveNext ();
                float g = (float)stream.ReceiveNext ();
                float b = (float)stream.ReceiveNext ();
                float a = (float)stream.ReceiveNext ();

                if (cube.token.rend.material != null)
                {
                    cube.token.rend.material.color = new Color (r, g, b, a);
                }
            }
        }
        else
        {
            // Owned cubes exchange no data. Each serialize pass sets the material from players[0]
            // when playerId matches that player's id; any other id gets players[1].
            if (cube.playerId == stageScene.playerMgr.players[0].data.id)
            {
                cube.token.rend.material = stageScene.playerMgr.players[0].material;
            }
            else
            {
                cube.token.rend.material = stageScene.playerMgr.players[1].material;
            }
        }
    }
}
