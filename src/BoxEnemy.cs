/*
 * Moves a box enemy that rolls across the stage surface one cell per step. Update, on the owner
 * only, calls Auto, which picks a direction when no step is running. SetDirection then computes
 * the target rotation and cell and checks the floor under the enemy and under the target. A
 * missing floor under itself puts it in the hit state, a missing target floor reverses it, and
 * leaving the stage bounds marks a corner roll. Move advances passedTime from 0 to 1, slides and
 * optionally slerps, then snaps to the target and either continues round the corner or frees the
 * next step. Non-owners only copy synced local transforms.
 */
using UnityEngine;

public class BoxEnemy : Enemy
{
    /// <summary>
    /// The move constants index both MOVES and rotateDirs, in the order forward, left, back, right.
    /// </summary>
    private const int MOVE_TYPE_F = 0;
    private const int MOVE_TYPE_L = 1;
    private const int MOVE_TYPE_B = 2;
    private const int MOVE_TYPE_R = 3;
    /// <summary>
    /// Passing this to SetDirection keeps the current moveType and skips the floor checks, for the
    /// second half of a corner roll.
    /// </summary>
    private const int MOVE_TYPE_REPEART = 99;

    private int[] MOVES = new int[]{ MOVE_TYPE_F, MOVE_TYPE_L, MOVE_TYPE_B, MOVE_TYPE_R };
    /// <summary>
    /// These are the roll axes per move type. Forward turns about right, left about forward, back
    /// about left, right about back.
    /// </summary>
    private Vector3[] rotateDirs = new Vector3[]{ Vector3.right, Vector3.forward, Vector3.left, Vector3.back };

    public enum EnemyType
    {
        nomal,
        random,
        reverse,
    }

    public EnemyType enemyType;

    [SerializeField]
    private bool isRocalRotate;

    [SerializeField]
    private int enemyDeadType;


    /// <summary>
    /// Index 0 to 3 of the direction currently used.
    /// </summary>
    private int moveType;
    /// <summary>
    /// Progress of the current step, from 0 at its start to 1 when the step completes.
    /// </summary>
    private float passedTime;
    /// <summary>
    /// The rotation at the start of a step. targetRot is built from it and the enemy returns to it
    /// after a plain step.
    /// </summary>
    private Quaternion firstRot;
    private Quaternion targetRot;
    private Vector3 targetPos;

    private Vector3 beforePos;

    /// <summary>
    /// Counts reversals since the last successful step. A second reversal with no successful step
    /// in between ends in the hit state.
    /// </summary>
    private int reverseCount;

    /// <summary>
    /// Set while SetDirection is working out a step. It is left set when the enemy stops, which
    /// blocks further SetDirection work.
    /// </summary>
    private bool directionFlag;

    protected override void Awake()
    {
        base.Awake();
        firstRot = transform.localRotation;
        SetStandPosition();
    }

    protected override void Start()
    {
        base.Start();
        // The type string in the token data ("random" or "reverse") replaces the inspector value
        // at Start.
        if(token.data != null)
        {
            this.setEnemyType(token.data.type);
        }
        if (nomalMat != null)
        {
            token.rend.material = nomalMat;
        }
        deadType = enemyDeadType;
    }

    protected override void Update()
    {
        base.Update();
        if(PhotonNetwork.inRoom)
        {
            if(!photonView.isMine)
            {
                // Non-owners only mirror the synced localPos and localRot, and only when rolling
                // rotation is enabled.
                if(isRocalRotate)
                {
                    transform.localPosition = localPos;
                    transform.localRotation = localRot;
                }

                return;
            }
        }
            
        if (!pourse)
        {
            // Auto runs before Move, so a newly chosen step starts moving in the same frame.
            Auto();
            Move();
        }
        if (enemyState == EnemyState.hurry)
        {
            if (!changeFlag)
            {
                Metamorphose();
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }


    /// <summary>
    /// 加速処理
    /// </summary>
    private void Metamorphose()
    {
        changeFlag = true;
        base.Metamorphose(1.5f, hurryMat);
    }

    /// <summary>
    /// 自動移動
    /// </summary>
    private void Auto()
    {
        // A new direction is chosen only when moveFlag is false, that is, after the previous step
        // finished.
        if (!moveFlag)
        {
            if (enemyType == EnemyType.random)
            {
                // Random.Range with ints excludes the upper bound, giving 0 to 3.
                moveType = MOVES[Random.Range(0, MOVES.Length)];
            }
            SetDirection(moveType);
        }
    }

    /// <summary>
    /// 進む方向
    /// </summary>
    private void SetDirection(int moveType)
    {
        if (!directionFlag)
        {
            if (transform != null)
            {
                directionFlag = true;
                if(moveType != MOVE_TYPE_REPEART)
                {
                    this.moveType = moveType;
                }

                //目標とする行列を設定
                targetRot = firstRot * Quaternion.AngleAxis(90, rotateDirs[this.moveType]);
                //現在向いている前方向を移動方向とする
                Vector3[] dirs = new Vector3[]{ transform.forward, -transform.right, -transform.forward, transform.right };
                moveDir = stageScene.stage.transform.worldToLocalMatrix.MultiplyVector(dirs[this.moveType]);
                // The target is one moveDir away in stage-local space.
                targetPos = transform.localPosition + moveDir;

                // currentFloorPos is the cell under the enemy, and targetFloorPos below is the cell
                // under the target.
                Vector3 currentFloorPos = transform.localPosition + standPos; 
                currentFloorPos = new Vector3(Util.MathfRoundToFloat(currentFloorPos.x), Util.MathfRoundToFloat(currentFloorPos.y), Util.MathfRoundToFloat(currentFloorPos.z));
                
                // Corner continuation steps skip all checks. Only a freshly chosen direction is
                // validated.
                if(moveType != MOVE_TYPE_REPEART)
                {
                    Vector3 targetFloorPos = targetPos + standPos;
                    targetFloorPos = new Vector3(Util.MathfRoundToFloat(targetFloorPos.x), Util.MathfRoundToFloat(targetFloorPos.y), Util.MathfRoundToFloat(targetFloorPos.z));
                    // A target floor cell beyond half the stage width, height or depth on either
                    // side of any axis lies off the cube block.
                    if (targetFloorPos.x > stageScene.cubeMgr.data.width / 2|| targetFloorPos.y > stageScene.cubeMgr.data.height / 2|| targetFloorPos.z > stageScene.cubeMgr.data.dipth / 2
                        || -targetFloorPos.x > stageScene.cubeMgr.data.width / 2|| -targetFloorPos.y > stageScene.cubeMgr.data.height / 2|| -targetFloorPos.z > stageScene.cubeMgr.data.dipth / 2)
                    {
                        // The reverse type turns back at the edge. Other types mark a corner, so
                        // the step rolls over the edge onto the next face.
                        if (enemyType == EnemyType.reverse)
                        {
                            Reverse();
                            return;
                        }
                        else
                        {
                            cornerFlag = true;
                        }
                    }
                    else if (stageScene.cubeMgr.creator.cubes != null)
                    {
                        // The enemy must stand on a cube that is neither enclosed nor dropped.
                        // Otherwise it switches to hit and stops without setting moveFlag.
                        bool noFloorHere = true;
                        for (int i = 0; i < stageScene.cubeMgr.creator.cubes.Count; i++)
                        {

                            Cube cube = stageScene.cubeMgr.creator.cubes[i];
                            if (cube != null && currentFloorPos == cube.pos)
                            {
                                if (cube.cubeState != Cube.CubeState.enclose && cube.cubeState != Cube.CubeState.drop)
                                {
                                    noFloorHere = false;
                                    break;
                                }
                            }
                        }

                        if (noFloorHere)
                        {
                            ChangeState(EnemyState.hit);
                            return;
                        }

                        // If no usable cube lies under the target cell, the enemy turns back
                        // instead of stepping.
                        bool reverse = true;
                        for (int i = 0; i < stageScene.cubeMgr.creator.cubes.Count; i++)
                        {

                            Cube cube = stageScene.cubeMgr.creator.cubes[i];
                            if (cube != null && targetFloorPos == cube.pos)
                            {
                                if (cube.cubeState != Cube.CubeState.enclose && cube.cubeState != Cube.CubeState.drop)
                                {
                                    reverse = false;
                                    break;
                                }
                            }
                        }
                        if (reverse)
                        {
                            Reverse();
                            return;
                        }
                        else
                        {
                            // A valid step resets the counter, so a later dead end can reverse
                            // once again.
                            reverseCount = 0;
                        }
                    }
                }
                // Cleared only on the paths that go on to move. The hit and reverse returns leave
                // it to Reverse or leave the enemy halted.
                directionFlag = false;
            }
        }
        // This runs even when the guard above skipped the work. It arms Move for the step already
        // set up.
        moveFlag = true;
    }

    /// <summary>
    /// 進む処理
    /// </summary>
    public void Move()
    {
        if (moveFlag)
        {
            // The slide and passedTime grow by the same amount, so with a unit-length moveDir the
            // enemy covers one cell as passedTime reaches 1. At speed 100 and 60 frames per second
            // that takes about 60 frames.
            float movePower = Time.deltaTime * speed * 0.01f;
            passedTime += movePower;

            if (passedTime > 1f)
            {
                // The clamp keeps the Slerp below from overshooting targetRot.
                passedTime = 1f;
            }

            transform.localPosition += (moveDir * movePower);

            if(isRocalRotate)
            {
                transform.localRotation = Quaternion.Slerp(firstRot, targetRot, passedTime);
            }

            if(gravityFlag)
            {
                if(cornerFlag)
                {
                    // During a corner roll gravity is switched off halfway through the step, while
                    // the enemy goes over the edge.
                    if(passedTime >= 0.5f)
                    {
                        gravityFlag = false;
                    }
                }
            }

            if (passedTime >= 1f)
            {
                passedTime = 0;

                if(!isRocalRotate)
                {
                    transform.localRotation = targetRot;
                }
                // Snapping to the rounded target removes drift built up from the per-frame
                // increments.
                transform.localPosition = Util.MathfRoundToVector3(targetPos);

                // For a corner, the new orientation and stand position become the base, and a
                // second step in the same direction follows without checks. moveFlag stays true,
                // so Move carries on.
                if (cornerFlag)
                {
                    cornerFlag = false;
                    firstRot = transform.localRotation;
					SetStandPosition();
                    SetDirection(MOVE_TYPE_REPEART);
                }
				else
				{
					// After a plain step the rotation returns to firstRot and moveFlag is cleared,
					// so Auto chooses the next move.
					transform.localRotation = firstRot;
					gravityFlag = true;
                    SetStandPosition();
                    moveFlag = false;
				}

            }
        }
    }

    /// <summary>
    /// 行き止まりの時に戻る処理
    /// </summary>
    private void Reverse()
    {
        // A second dead end in a row stops the enemy in the hit state and pauses it.
        if (reverseCount > 0)
        {
            enemyState = EnemyState.hit;
            pourse = true;
            return;
        }
      
        // Each direction maps to its opposite: forward and back, left and right.
        switch (moveType)
        {
		case MOVE_TYPE_F:
			moveType = MOVE_TYPE_B;
			break;
            
		case MOVE_TYPE_L:
			moveType = MOVE_TYPE_R;
			break;
            
		case MOVE_TYPE_B:
			moveType = MOVE_TYPE_F;
			break;
            
		case MOVE_TYPE_R:
			moveType = MOVE_TYPE_L;
			break;
        }

        // The guard is cleared so the nested SetDirection call actually recomputes the step.
        directionFlag = false;
        reverseCount++;
        SetDirection(moveType);
    }

    /// <summary>
    /// The receive order must mirror the send order exactly, after the base fields are handled.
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

    /// <summary>
    /// Any other string leaves enemyType as set in the inspector.
    /// </summary>
    public void setEnemyType(string enemyTypeSt)
    {
        switch(enemyTypeSt)
        {
            case "random":
                enemyType = EnemyType.random;
                break;
            case "reverse":
                enemyType = EnemyType.reverse;
                break;
        }
    }
}
