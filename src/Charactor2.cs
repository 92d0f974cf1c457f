/*
 * Drives a walking stage character from its start to a final clear or miss result. Start reads
 * speed from the CharactorToken data and launches StartUp, which unpauses the character once the
 * stage leaves the none state. Update then walks it along its facing and runs a fall timer that
 * floor-cube triggers keep resetting. When the timer runs out, or a dangerous cube is touched, Hit
 * starts the fall. Later collisions with target objects, plus GetUp, pick the result through
 * ChangeState, where clear and miss are final.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Charactor2 : StageObject
{
	//**********************************************************
	// Parameter(AnimationConst) 
	//**********************************************************
    const string AC_TYPE_CHANGE = "change";

    const int AC_IDLE = 0;
    const int AC_MOVE = 1;
    const int AC_FALL = 2;
	
	//**********************************************************
	// Parameter(Fields) 
	//**********************************************************
	public CharactorToken token;
    /// <summary>
    /// Pause flag for movement and the fall timer in Update. It starts true so nothing moves until
    /// StartUp sees the stage leave the none state, and Hit sets it true again once the fall
    /// begins.
    /// </summary>
    private bool pourse = true;

    private Animator animator;
    public float speed;
    /// <summary>
    /// Seconds since a non-dropping cube trigger was last touched. OnTriggerStay resets it to zero
    /// every physics step the character stays on such a cube.
    /// </summary>
    private float floorLeaveTime;
    
    /// <summary>
    /// The stage transform, used as parent while the character stands on a cube so that it moves
    /// with the stage.
    /// </summary>
    private Transform stayObjTF;
    /// <summary>
    /// The stage's parent, used as parent after the character leaves a cube.
    /// </summary>
    private Transform releaseObjTF;

    private GameObject targetObj;
    /// <summary>
    /// GetUp sets this and reads it again when it ends to choose clear or miss. While in the bull
    /// state, the TargetBull trigger callbacks keep it up to date.
    /// </summary>
    bool isOnStage;
    
    
	//**********************************************************
	// 初期化
	//**********************************************************
	protected override void Start ()
	{
        base.Start();
        
		this.animator = this.GetComponentInChildren<Animator>();
        this.token = this.GetComponent<CharactorToken>();

		if(this.token.data!=null)
		{
			this.speed = this.token.data.speed;
		}
		else
		{
			Destroy(this);
		}

        this.stayObjTF = this.stageScene.stage.gameObject.transform;
        this.releaseObjTF = this.stayObjTF.parent.transform;

        // Example: a data speed of 100 becomes 50 here. Move then multiplies by 0.01 and
        // deltaTime, so at 60 frames per second the character covers about 0.0083 units per frame.
        this.speed *= 0.5f;
        this.animator.speed *= 0.7f;

        Token.setLayerAllChildren(this.gameObject.transform, LayerMask.NameToLayer("Charactor"));
        StartCoroutine(this.StartUp());
    }


    //**********************************************************
    // Update
    //**********************************************************
    protected override void Update()
    {
        base.Update();

        // Movement stops once the stage is cleared but also runs in other states. Only the fall
        // timer is limited to the play state.
        if (!this.pourse && StageScene.stageState != StageScene.StageState.clear)
        {
            this.Move();

            if (StageScene.stageState == StageScene.StageState.play)
            {
                this.floorLeaveTime += Time.deltaTime;
                // Example: if no floor-cube trigger stay arrives for 0.3 s, as when walking off an
                // edge, Hit starts the fall. Hit sets the pause flag, so this branch does not run
                // again afterwards.
                if (this.floorLeaveTime >= 0.3f)
                {
                    this.Hit();
                }
            }
        }
    }


    //**********************************************************
    // 起動待ち
    //**********************************************************
    protected IEnumerator StartUp()
    {
        // Polls every 0.1 s until the stage state is no longer none.
        while ((StageScene.stageState == StageScene.StageState.none))
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Models with speed 0 never receive the move clip.
        if (this.token.data.speed > 0)
        {
            this.animator.SetInteger(Charactor2.AC_TYPE_CHANGE, Charactor2.AC_MOVE);
        }

        // Waits one more frame before movement is unpaused.
        yield return null;
        this.pourse = false;
        yield break;
    }



    //**********************************************************
    // ぶつかった
    //**********************************************************
    void OnCollisionEnter(Collision collision)
    {
        // Only a character that has already fallen through Hit reacts to the targets.
        if (this.state == State.hit)
        {
            switch (collision.gameObject.tag)
            {
                case "TargetBull":
                    this.targetObj = GameObject.FindGameObjectWithTag("Target");

                    // set parent
                    base.transform.SetParent(this.targetObj.transform);

                    // Penguin and WhiteBear enter the bull state and must still be on the
                    // TargetBull trigger when GetUp finishes. Every other model is cleared at once
                    // and frozen, and GetUp's later ChangeState then returns early because clear
                    // is final.
                    switch (this.token.data.model)
                    {
                        case "Penguin":
                        case "WhiteBear":
                            this.ChangeState(State.bull);
                            StartCoroutine(this.GetUp());
                            break;
                        default:
                        this.ChangeState(State.clear);
                            this.token.rigid.isKinematic = true;
                            StartCoroutine(this.GetUp());
                            break;
                    }
                    break;

                case "TargetFirst":
                case "TargetSecond":
                    this.ChangeState(State.miss);
                    break;
            }
        }
    }


    private void OnCollisionStay(Collision other)
    {
        if (other.gameObject.tag.Equals("Cube"))
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            // A cube without a Cube component also counts as floor. A cube in the drop state is
            // ignored, so the character does not ride a falling cube.
            if (cube == null || cube.cubeState != Cube.CubeState.drop)
            {
                // Comparing with the current parent avoids calling SetParent on every physics step
                // of the contact.
                if (this.transform.parent != this.stayObjTF)
                {
                    this.transform.SetParent(this.stayObjTF);
                }
            }
        }
    }


    private void OnCollisionExit(Collision other)
    {
        if (other.gameObject.tag.Equals("Cube"))
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            if (cube == null || cube.cubeState != Cube.CubeState.drop)
            {
                if (this.transform.parent != this.releaseObjTF)
                {
                    this.transform.SetParent(this.releaseObjTF);
                }
            }
        }
    }

    
    private void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored outside play, so cubes, the cage and targets cannot change the
        // state before the stage starts or after it ends.
        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }

        if (other.gameObject.tag == "Cube")
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            // An enclosing or dropping cube starts the fall at once, without waiting for the 0.3 s
            // timer.
            if (cube.cubeState == Cube.CubeState.enclose || cube.cubeState == Cube.CubeState.drop)
            {
                this.Hit();
            }
        }

        if (other.gameObject.tag == "Cage")
        {
            // Reaching the cage clears the character. GetUp then only straightens it, because the
            // clear state can no longer be changed.
            this.ChangeState(State.clear);

            this.transform.SetParent(GameObject.FindGameObjectWithTag("Target").transform); // set parent
            StartCoroutine(this.GetUp());
        }

        if (other.gameObject.tag == "TargetFirst")
        {
            this.ChangeState(State.miss);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }

        if (other.gameObject.tag == "Cube")
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            // Any cube trigger not in the drop state counts as floor and restarts the fall timer.
            if (cube.cubeState != Cube.CubeState.drop)
            {
                this.floorLeaveTime = 0;
            }
        }
        
        // While in the bull state, staying on the TargetBull trigger keeps isOnStage true for
        // GetUp's final check.
        if (other.gameObject.tag == "TargetBull" && this.state == State.bull)
        {
            this.isOnStage = true;
        }
    }

	void OnTriggerExit (Collider other)
	{
		// Leaving the TargetBull trigger while in the bull state makes GetUp end in a miss, unless
		// OnTriggerStay sets the flag back first.
		if (other.gameObject.tag == "TargetBull" && this.state == State.bull)
        {
            this.isOnStage = false;
        }
	}


    //**********************************************************
    // 落ちた
    //**********************************************************
    public void Hit()
    {
        // Acts only from the none state, so the fall clip, the sound and the reparenting happen
        // once per character.
        if (this.state == State.none)
        {
            this.state = State.hit;

            this.animator.SetInteger(Charactor2.AC_TYPE_CHANGE, Charactor2.AC_FALL);

            SoundMgr.playSE(SoundMgr.missionSeString(SoundMgr.SeType.fall));

            Token.setLayerAllChildren(this.gameObject.transform, LayerMask.NameToLayer("Default"));

            this.pourse = true;

            // set parent
            this.transform.SetParent(this.cubeCreator.drops.transform);

            if(this.token.rigid != null)
            {
                // Frees rotation so the body can tumble while it falls.
                this.token.rigid.freezeRotation = false;
            }
        }
    }


    //**********************************************************
    // 移動
    //**********************************************************
    public void Move()
    {
        switch (this.token.data.type)
        {
            case "nomal":
                float movePower = Time.deltaTime * this.speed * 0.01f;
                // transform.forward is in world space. Multiplying it by the stage's
                // worldToLocalMatrix turns it into the stage's axes before it is added to
                // localPosition. Only the type "nomal" moves; other types stay in place.
                this.transform.localPosition = this.transform.localPosition + this.stageScene.stage.transform.worldToLocalMatrix.MultiplyVector(this.transform.forward) * movePower;
                break;
        }
    }
    
    
	//**********************************************************
	// リスタート
	//**********************************************************
	IEnumerator Restart()
	{
		// Waits 0.5 s, then turns the character to a random yaw and locks its rotation. After
		// another 0.5 s it unpauses and hands the body back to physics.
		yield return new WaitForSeconds(0.5f);

		transform.localRotation = Quaternion.Euler( new Vector3(0, Random.Range(0, 360), 0));
		this.token.rigid.freezeRotation = true;

		yield return new WaitForSeconds(0.5f);

        this.pourse = false;
		
		this.token.rigid.isKinematic = false;
	}
	
	
	//**********************************************************
	// 起き上がり
	//**********************************************************
	IEnumerator GetUp()
	{
		this.animator.SetInteger(Charactor2.AC_TYPE_CHANGE, Charactor2.AC_IDLE);

        // Time to stand upright: WhiteBear 1.5 s, Penguin 0.75 s, every other model 0.5 s.
        float getUpTime = 1.5f;
        switch (this.token.data.model)
        {
            case "WhiteBear":
                break;
            case "Penguin":
                getUpTime = 0.75f;
                break;
            default:
                getUpTime = 0.5f;
                break;
        }

        // Assumed to be on the target at the start. For bull characters, OnTriggerExit can clear
        // this flag during the wait below.
        this.isOnStage = true;

        // Tweens the local x and z rotation to zero, leaving the yaw as it is.
        iTween.RotateTo(this.gameObject, iTween.Hash(
            "x", 0,
            "z", 0,
            "time", getUpTime,
            "isLocal", true,
            "easeType", iTween.EaseType.linear
            ));

        yield return new WaitForSeconds(getUpTime);
        
        if (this.isOnStage)
        {
            this.ChangeState(State.clear);
            this.token.rigid.isKinematic = true;
        }
        else
        {
            this.ChangeState(State.miss);
        }
	}

    private void ChangeState(State state)
    {
        // Clear and miss are final. Because of this early return, charactorMgr.OnStage runs at
        // most once for a character.
        if (this.state == State.clear || this.state == State.miss)
        {
            return;
        }
        
        this.state = state;

        if (state == State.clear) 
        {
            this.stageScene.charactorMgr.OnStage(this.gameObject);
        }
    }
}
