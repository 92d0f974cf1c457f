/*
 * Controls a content object on the stage. Each frame it freezes the object once it drifts too far
 * from the parent's origin. During play it marks the object clear and reports it through
 * contentMgr.OutCube as soon as its judge collider says it has left. Landing on TargetFirst after
 * that, or finishing the GetUpContent tween, freezes a figure in place with isOnGround set. It
 * also stores the stage's latest rotation change for RotateContent to apply as torque.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Content : StageObject
{
	//**********************************************************
	// Parameter 
	//**********************************************************
	public ContentToken token;
	Rigidbody body;
	public bool isOnGround;
	/// <summary>
	/// Fraction of the stage's rotation change that RotateContent turns into torque.
	/// </summary>
	private const float DiffPercentage = 0.1f;
    private Vector3 rotateDiff = Vector3.zero;
    
	//**********************************************************
	// Start
	//**********************************************************
	protected override void Start ()
	{
        base.Start();

		this.token = GetComponent<ContentToken>();
		if(this.token.data==null)
		{
			Destroy(this);
		}

        if (this.gameObject.GetComponent<Rigidbody>() != null)
        {
            this.body = this.gameObject.GetComponent<Rigidbody>();
		}
        
        this.body.useConeFriction = false;
	}


    //**********************************************************
    // Update
    //**********************************************************
    protected override void Update()
    {
        base.Update();

        // Example: with a cube width of 1, an object more than 3 units from its parent's origin is
        // made kinematic and is no longer judged.
        if (Vector3.Distance(Vector3.zero, this.transform.localPosition) > GameData.stage.cube.width * 3)
        {
            this.token.rigid.isKinematic = true;
        }
        else
        {
            if (StageScene.stageState == StageScene.StageState.play)
            {
                if (this.judgeCollider != null)
                {
                    // Setting the state to clear before calling OutCube, together with the state
                    // check, makes the report happen once.
                    if (!this.judgeCollider.isInCollider && state != State.clear)
                    {
                        this.state = State.clear;
                        this.stageScene.contentMgr.OutCube(this.gameObject);
                    }
                }
            }
        }

        // Overwrites the value each frame. RotateContent applies the latest value and resets it to
        // zero.
        this.rotateDiff = this.stageScene.stage.diffV;
    }
    
	void OnCollisionStay(Collision other)
	{
		if (other.gameObject.tag.Equals("Cube")) 
		{
			var cube = other.gameObject.GetComponent<Cube>();
			if(cube != null && cube.cubeState != Cube.CubeState.drop)
			{
			}
		}
	}

    
    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "TargetFirst")
        {
            // Only contents already counted as out (clear) whose names contain a figure name
            // settle here. The first matching name ends the search.
            if (this.state == State.clear)
            {
                foreach (string figureName in Const.FIGURE_NAMES)
                {
                    if (this.gameObject.name.Contains(figureName))
                    {
                        this.isOnGround = true;
                        Rigidbody _rigid = this.gameObject.GetComponent<Rigidbody>();
                        if (_rigid != null)
                        {
                            _rigid.isKinematic = true;
                        }
                        break;
                    }
                }
            }
        }
    }
    
    void RotateContent()
    {
        // VelocityChange applies the torque as an immediate change in angular velocity, ignoring
        // mass.
        this.body.AddTorque(this.rotateDiff * DiffPercentage, ForceMode.VelocityChange);
        this.rotateDiff = Vector3.zero;
    }


    IEnumerator GetUpContent()
    {
        float time = 0.5f;

        // Tweens to upright with a yaw of 130 over 0.5 s. When the tween ends, iTween calls
        // CompleteHandler on this object with "GetUp".
        iTween.RotateTo(this.gameObject, iTween.Hash(
            "x", 0,
            "y", 130,
            "z", 0,
            "time", time,
            "easeType", iTween.EaseType.linear,
            "oncomplete", "CompleteHandler",
            "oncompleteparams", "GetUp",
            "oncompletetarget", this.gameObject
        ));

        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Called by iTween through the oncomplete settings in GetUpContent. "GetUp" freezes the body
    /// and marks it as on the ground.
    /// </summary>
    void CompleteHandler(string message)
    {
        switch(message)
        {
            case "GetUp":
                this.token.rigid.isKinematic = true;
                this.isOnGround = true;
                break;
        }
    }
}
