/*
 * Streams an enemy's material color over Photon so every client shows the same tint. The component
 * removes itself when the client is not in a room.
 */
using UnityEngine;

public class EnemyNetwork : Photon.MonoBehaviour
{
    
    /// <summary>
    /// Assigned in the Inspector; nothing in this class sets it.
    /// </summary>
    [SerializeField]
    private Enemy enemy;
    
    void Awake()
    {
        if (!PhotonNetwork.inRoom)
        {
            Destroy (this);
        }

    }

    /**
     * キューブのタッチしているアイテムだけ送ることにより、
     * キューブとアイテムの当たり判定をなくす
     */
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (enemy.token.rend.material != null)
            {
                // The color goes out as four floats in r, g, b, a order, and the receive branch
                // reads them in the same order.
                stream.SendNext (enemy.token.rend.material.color.r);
                stream.SendNext (enemy.token.rend.material.color.g);
                stream.SendNext (enemy.token.rend.material.color.b);
                stream.SendNext (enemy.token.rend.material.color.a);
            }
        }
        else
        {
            float r = (float)stream.ReceiveNext ();
            float g = (float)stream.ReceiveNext ();
            float b = (float)stream.ReceiveNext ();
            float a = (float)stream.ReceiveNext ();
            if (enemy.token.rend.material != null)
            {
                enemy.token.rend.material.color = new Color (r, g, b, a);
            }
        }
    }
}
