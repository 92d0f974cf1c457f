/*
 * Runs a balloon item that counts down through textures once play starts and then floats away. A
 * tap can pop it for bonus time. Start loads the countdown textures and starts CountDown, which
 * waits for play plus the item's time before it arms taps. FreeBalloon detaches the balloon and
 * starts a lift loop. It is reached from the countdown's end, from a first tap, or after 0.3
 * seconds with no supporting cube. A tap on a freed balloon adds the remaining count to the stage
 * timer and grows it before Explosion destroys it.
 */
using UnityEngine;
using System.Collections;

public class Balloon : Item
{
	private const string TEXTURE_PATH = "Model/Balloon/Texture";

	Animator animator;

	Texture[] textures;
	int cnt;
	bool isFree;
	bool isReady;

	float floorLeaveTime;

	protected override void Start()
	{
		base.Start();
		animator = GetComponentInChildren<Animator>();
		textures = Resources.LoadAll<Texture> (TEXTURE_PATH);
		// cnt indexes the last texture first. With 4 textures it starts at 3 and shows 3, 2, 1, 0
		// a second apart; with none it is -1 and the countdown loop never runs.
		cnt = textures.Length - 1;
		StartCoroutine(CountDown());
	}

	protected override void Update()
	{
		base.Update();
		if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }
		// OnTriggerStay resets this while a non-dropping cube touches the balloon, so it only
		// reaches 0.3 after that long without such a floor.
		floorLeaveTime += Time.deltaTime;
		if (floorLeaveTime >= 0.3f)
        {
			FreeBalloon();
        }
	}

	void OnMouseDown()
	{
        if(isReady){
    		if (isFree) {
    			GameObject scene = GameObject.FindGameObjectWithTag("GameController");
    			if (scene != null) {
    				StageScene s = scene.GetComponent<StageScene>();
    				if (s != null) {
    					// cnt runs to -1 once the balloon frees itself; a late tap adds nothing.
    					s.timeMgr.timer += Mathf.Max(cnt, 0);
    				}
    			}
    			// When the half-second grow ends, iTween calls CompleteHandler with "Explosion".
    			iTween.ScaleAdd(gameObject, iTween.Hash("amount", new Vector3(2f, 2f, 2f), "time", 0.5f, "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
    				"oncompleteparams", "Explosion", "oncompletetarget", gameObject));
    		} else {
    			FreeBalloon();
    		}
        }
	}

    void OnTriggerStay(Collider other)
    {
        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }
        if (other.gameObject.tag == "Cube")
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            if(cube.cubeState != Cube.CubeState.drop) {
                floorLeaveTime = 0.0f;
            }
        }
    }

	IEnumerator Explosion()
	{
		// Destroy takes effect at the end of the frame, so transform can still be read for the
		// explosion's position below.
		Destroy(gameObject);
		GameObject explosion = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/BalloonExplosion"), transform.position + Vector3.up * 2, transform.rotation);
		Destroy(explosion, 2f);
		yield break;
	}

	IEnumerator CountDown()
	{
		while(StageScene.stageState != StageScene.StageState.play) {
			yield return new WaitForSeconds(0.1f);
		}
        yield return new WaitForSeconds(time);
        isReady = true;
        animator.SetBool("animFlg", true);
        while (cnt >= 0 && !isFree)
		{
			token.rend.material.mainTexture = textures[cnt];
			yield return new WaitForSeconds(1f);
			if (cnt == 0) {
                FreeBalloon();
            }
			cnt--;
		}
	}

	void FreeBalloon()
	{
		if(isFree) {
			return;
		}
		isFree = true;
        // Reparenting under drops takes the balloon off the stage. The isFree guard above makes
        // repeat calls do nothing.
        transform.parent = cubeCreator.drops.transform;
        token.rigid.freezeRotation = false;
        StartCoroutine(AddFourceBalloon());
		iTween.RotateTo(gameObject, iTween.Hash("x", 0, "y", 0, "z", 1, "time", 2.5, "isLocal", true));
	}
    
    IEnumerator AddFourceBalloon()
    {
        // isFree never clears, so this pushes up every 0.3 seconds, only while rising slower than
        // 5, until the object is destroyed.
        while(isFree) {
            if (token.rigid.velocity.y < 5)
            {
                token.rigid.AddForce(Vector3.up * 10, ForceMode.Acceleration);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

	void CompleteHandler(string message)
	{
		switch (message) {
			case "Explosion":
				StartCoroutine(Explosion());
			break;
		}
	}
}
