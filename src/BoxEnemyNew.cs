/*
 * Drives an enemy that steps one cell at a time over the cube stage, turning back at gaps and
 * wrapping round edges. StartMove waits for play and calls Move. Move asks SetDirection whether a
 * step is allowed, then tweens one unit along local z; the tween's completion calls
 * CompleteHandler, which chains into Corner or Move. cornerFlag links the steps: SetDirection sets
 * it when the next cell lies outside the stage, the step still runs, and Corner then carries the
 * enemy onto the next face. Only the Photon owner runs Update's hurry change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoxEnemyNew : Enemy
{
    public enum EnemyType
    {
        nomal , random , reverse
    }

    [SerializeField]
    private bool isRocalRotate = false;

    [SerializeField]
    private int enemyDeadType = 0;

    public EnemyType enemyType;

    private int moveType = 0;
    private float passedTime = 0;
    private Quaternion firstRot = Quaternion.identity;
    private Quaternion targetRot = Quaternion.identity;
    /// <summary>
    /// targetPos is the cell being stepped to. SetDirection snaps onto it before choosing the next
    /// one, so tween drift cannot build up.
    /// </summary>
    private Vector3 targetPos = Vector3.zero;
    private Vector3 beforePos = Vector3.zero;
    /// <summary>
    /// Counts turns made since the last successful step.
    /// </summary>
    private int reverseCount = 0;
    private bool directionFlag=false;

    protected override void Awake()
    {
        base.Awake();
        firstRot = transform.localRotation;
        SetStandPosition();
    }

    protected override void Start()
    {
        base.Start();
        if(nomalMat != null){
            token.rend.material = nomalMat;
        }
        // The serialized enemyDeadType replaces deadType, which Enemy compares with its DEAD_TYPE
        // values; for example 1 makes the enemy tappable.
        deadType = enemyDeadType;
        StartCoroutine(StartMove());
    }
		
    protected override void Update()
    {
        base.Update();
        if (PhotonNetwork.inRoom && !photonView.isMine)
        {
            return;
        }
        // changeFlag makes the hurry change run once, even though the state stays hurry.
        if (enemyState == EnemyState.hurry && !changeFlag)
        {
            Metamorphose();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // Custom gravity stays off while cornerFlag is set, so it does not pull against the Corner
        // tween.
        gravityFlag = !cornerFlag;
    }

	private void Metamorphose()
	{
		changeFlag = true;
		// speed is used as the tween duration, so a ratio of 1.5 turns a 0.4 second step into 0.6
		// seconds.
		base.Metamorphose(1.5f, hurryMat);
	}

    /// <summary>
    /// Returns true when Move should tween a step. Returns false in two cases: after setting hit
    /// because no floor lies under the enemy, or after Reverse. Reverse follows when the next cell
    /// has no floor or, for the reverse type, lies outside the stage. While cornerFlag is already
    /// set, the checks are skipped.
    /// </summary>
    private bool SetDirection()
    {
        transform.localPosition = targetPos;
        SetStandPosition();
        // The target is the next cell along local z, the way Move tweens (rounded as the rotation
        // tweens leave it slightly off).
        targetPos = Util.MathfRoundToVector3(transform.localPosition + transform.localRotation * Vector3.forward);
        Vector3 currentFloorPos = transform.localPosition + standPos;
        Vector3 targetFloorPos = targetPos + standPos;
        Debug.Log("targetPos: " + targetPos + "currentFloorPos: " + currentFloorPos + "targetFloorPos: " + targetFloorPos);
        if (!cornerFlag)
        {
            // The next floor cell counts as outside when any coordinate passes half the stage size
            // in either direction. Non-reverse types still step there and then wrap through
            // Corner.
            if (targetFloorPos.x > stageScene.cubeMgr.data.width / 2
                || targetFloorPos.y > stageScene.cubeMgr.data.height / 2
                || targetFloorPos.z > stageScene.cubeMgr.data.dipth / 2
                || -targetFloorPos.x > stageScene.cubeMgr.data.width / 2
                || -targetFloorPos.y > stageScene.cubeMgr.data.height / 2
                || -targetFloorPos.z > stageScene.cubeMgr.data.dipth / 2)
            {
                if (enemyType == EnemyType.reverse)
                {
                    Reverse();
                    return false;
                }
                cornerFlag = true;
            }
            else if (stageScene.cubeMgr.creator.cubes != null)
            {
                // noFloorHere stays true unless a cube that is neither enclosed nor dropping sits under
                // the current cell. With no such floor the enemy counts as hit.
                bool noFloorHere = true;
                for (int i = 0; i < stageScene.cubeMgr.creator.cubes.Count; i++)
                {
                    Cube cube = stageScene.cubeMgr.creator.cubes[i];
                    if (cube != null)
                    {
                        // Vector3 == in Unity compares within a small tolerance, which the rounded
                        // targetPos relies on to match cube positions.
                        if (currentFloorPos == cube.pos)
                        {
                            if (cube.cubeState != Cube.CubeState.enclose && cube.cubeState != Cube.CubeState.drop)
                            {
                                noFloorHere = false;
                                break;
                            }
                        }
                    }
                }
                if (noFloorHere)
                {
					ChangeState(EnemyState.hit);
					return false;
                }

                // noFloorAhead is true when the next cell has no usable floor, so the enemy turns back.
                bool noFloorAhead = true;
                for (int i = 0; i < stageScene.cubeMgr.creator.cubes.Count; i++)
                {
                    Cube cube = stageScene.cubeMgr.creator.cubes[i];
                    if (cube != null)
                    {
                        if (targetFloorPos == cube.pos)
                        {
                            if (cube.cubeState != Cube.CubeState.enclose && cube.cubeState != Cube.CubeState.drop)
                            {
                                noFloorAhead = false;
                                break;
                            }
                        }
                    }
                }

                if (noFloorAhead)
                {
                    Reverse();
                    return false;
                }
                // A step with floor ahead clears reverseCount, so only two turns with no step
                // between them trap the enemy.
                reverseCount = 0;
            }
        }
        return true;
    }

    private IEnumerator StartMove()
    {
        while (StageScene.stageState != StageScene.StageState.play)
        {
            yield return new WaitForSeconds(0.4f);
        }
        // Starting targetPos at the current position makes the first SetDirection snap in place.
        targetPos = transform.localPosition;
        Move();
    }

    public void Move()
    {
        Debug.Log("Move");
        if (SetDirection())
        {
            if (isRocalRotate)
            {
                // The roll gets 0.05 seconds less than the move so it finishes first.
                iTween.RotateAdd(token.body, iTween.Hash("x", 90, "y", 0, "z", 0, "time", speed - 0.05f, "easeType", iTween.EaseType.linear, "isLocal", true));
            }
            // The step lasts speed seconds, and its completion calls CompleteHandler with "Move".
            iTween.MoveAdd(gameObject, iTween.Hash("x", 0, "y", 0, "z", 1, "time", speed, "isLocal", true, "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
                "oncompleteparams", "Move", "oncompletetarget", gameObject));
        }
        SetStandPosition();
    }

    private void Reverse()
    {
        Debug.Log("Reverse");
        // A second turn with no step since means neither direction has floor. Instead of turning
        // again, the enemy is set to hit and pourse is set.
        if (reverseCount > 0)
        {
            enemyState = EnemyState.hit;
            pourse = true;
            return;
        }
        // The 180 degree turn about y takes one step's time. Its completion calls Move, which
        // checks again from the new facing.
        iTween.RotateAdd(gameObject, iTween.Hash("y", 180, "time", speed, "isLocal", true, "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
            "oncompleteparams", "Reverse", "oncompletetarget", gameObject));
        reverseCount++;
    }

    private void Corner()
    {
        Debug.Log("Corner");
        transform.localPosition = targetPos;
        // Corner moves one unit along local down and rotates 90 degrees about x, so the enemy wraps
        // onto the next face.
        targetPos = Util.MathfRoundToVector3(transform.localPosition + transform.localRotation * Vector3.down);
        iTween.RotateAdd(gameObject, iTween.Hash("x", 90, "time", speed, "isLocal", true, "easeType", iTween.EaseType.linear));
        iTween.MoveAdd(gameObject, iTween.Hash("x", 0, "y", -1, "z", 0, "time", speed, "isLocal", true, "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
            "oncompleteparams", "Corner", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Unrecognised strings, "nomal" included, leave enemyType unchanged.
    /// </summary>
    public void setEnemyType(string enemyTypeSt)
    {
        switch (enemyTypeSt)
        {
            case "random":
                enemyType = EnemyType.random;
                break;
            case "reverse":
                enemyType = EnemyType.reverse;
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// iTween sends this by message when a tween ends, passing the string given as
    /// oncompleteparams.
    /// </summary>
    void CompleteHandler(string message)
    {
        Debug.Log("Complete: " + message);
        switch (message)
        {
            case "Move":
                if (cornerFlag)
                {
                    Corner();
                }
                else
                {
                    Move();
                }
                break;
            case "Corner":
                // Clearing cornerFlag before Move lets SetDirection check the new face normally.
                cornerFlag = false;
                Move();
                break;
            case "Reverse":
                Move();
                break;
        }
    }



    /// <summary>
    /// The base state goes first; the fields below must be received in exactly the order they are
    /// sent.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        OnBasePhotonSerializeView(stream, info);
        if (stream.isWriting)
        {
            stream.SendNext(targetPos);
            stream.SendNext(targetRot);
            stream.SendNext(firstRot);
            stream.SendNext(passedTime);
            stream.SendNext(moveType);
            stream.SendNext(reverseCount);
            stream.SendNext(directionFlag);
        }
        else
        {
            targetPos = (Vector3)stream.ReceiveNext();
            targetRot = (Quaternion)stream.ReceiveNext();
            firstRot = (Quaternion)stream.ReceiveNext();
            passedTime = (float)stream.ReceiveNext();
            moveType = (int)stream.ReceiveNext();
            reverseCount = (int)stream.ReceiveNext();
            directionFlag = (bool)stream.ReceiveNext();
        }
    }
}
