/*
 * Snapshots a rigidbody's linear and angular velocity when constructed. The Vector3 values are
 * copies.
 */
using UnityEngine;

public class RigidbodyVelocity
{
    public Vector3 velocity;
    public Vector3 angularVeloccity;

    public RigidbodyVelocity( Rigidbody rigidbody )
    {
        this.velocity = rigidbody.velocity;
        this.angularVeloccity = rigidbody.angularVelocity;
    }
}
