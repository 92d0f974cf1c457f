/*
 * Drives a ball enemy that slides in a straight line across the stage and bounces off walls. Each
 * frame it adds moveDir scaled by speed and frame time to its local position. On hitting a "Wall"
 * it reflects moveDir and turns to face the new direction. In the hurry state it switches once to
 * a faster form through Metamorphose. Inside a Photon room only the owning client moves it, and
 * state sync goes through the base serializer.
 */
using UnityEngine;
using System.Collections;

public class BallEnemy : Enemy 
{

    public enum EnemyType
    {
        nomal,
    }

    public EnemyType enemyType;

    [SerializeField]
    private int enemyDeadType;
    protected override void Awake()
    {
        base.Awake();
        SetStandPosition();
        // The first direction is the transform's forward vector. After each wall hit it is
        // recomputed in stage-local space.
        moveDir = this.transform.forward;
        deadType = enemyDeadType;
        StartCoroutine(IsHit());
    }

    protected override void Update()
    {
        base.Update();
        // Non-owners still run base.Update but return before moving, so only the owner changes the
        // position locally.
        if (PhotonNetwork.inRoom)
        {
            if(!photonView.isMine)
            {
                return;
            }
        }
        if (!pourse)
        {
            Move();
        }
        if (enemyState == EnemyState.hurry)
        {
            if (!changeFlag)
            {
                MetamorphoseBall();
            }
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        if (collision.gameObject.tag == "Wall")
        {
            Vector3 relevancePos = Vector3.zero;
            Vector3 dir = this.moveDir;
            // The loop overwrites relevancePos each pass, so only the last contact point decides
            // which axes bounce.
            for(int i =0; i < collision.contacts.Length; i++)
            {
                relevancePos = stageScene.stage.transform.worldToLocalMatrix.MultiplyVector(collision.contacts[i].point) - transform.localPosition;
            }
            // An axis is reflected when its offset, passed through Util.MathfRoundToFloat, is
            // nonzero. For example, an offset of (0.5, 0, 0) with dir (1, 0, 1) gives (-1, 0, 1).
            if (Util.MathfRoundToFloat(relevancePos.x) != 0)
            {
                dir.x *= -1f;
            }
            if (Util.MathfRoundToFloat(relevancePos.y) != 0)
            {
                dir.y *= -1f;
            }
            if (Util.MathfRoundToFloat(relevancePos.z) != 0)
            {
                dir.z *= -1f;
            }
            // The negated standPos is used as the up vector, so the ball keeps its orientation
            // relative to the surface it stands on.
            transform.localRotation = Quaternion.LookRotation(dir, -standPos);
            // Move adds to localPosition, so moveDir is taken back into stage-local space from the
            // new forward.
            moveDir = stageScene.stage.transform.worldToLocalMatrix.MultiplyVector(transform.forward);

        }
    }

    /// <summary>
    /// 加速処理
    /// </summary>
    private void MetamorphoseBall()
    {
        // The flag is set before the call, so Update triggers the 1.5 speed change only once.
        changeFlag = true;
        Metamorphose(1.5f, hurryMat);
    }

    private IEnumerator IsHit()
    {
        while (!isHit)
        {
            yield return new WaitForSeconds(0.4f);
        }
    }

    public void Move()
    {
        // With speed 100 at 60 frames per second this is about 0.0167 per frame, or one unit per
        // second.
        float movePower = Time.deltaTime * speed * 0.01f;
        transform.localPosition += (moveDir * movePower);
    }

    /// <summary>
    /// Photon calls this by name. It only forwards to the shared Enemy serialization.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        OnBasePhotonSerializeView(stream, info);
    }
}
