/*
 * Base for enemies on the cube stage. It reads speed and isRotate from token data and sets hit
 * when it touches an enclosing or dropping cube. Start launches Collapse and HurryUp, which wait
 * on stage state and change the enemy's state later. FixedUpdate passes a hit enemy to Death.
 * Death sets death first, so this happens once, then credits the matching player and hands the
 * body to physics. Touching an active cube ends the turn or the game instead.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MoveStageObject
{
    public enum EnemyState
    {
        nomal = 0,
        hurry = 1,
        hit = 2,
        death = 3
    }

    public const string PREFAB_PATH = "Prefabs/Tokens/Enemies/";
    /// <summary>
    /// deadType holds one of these as an int. time_add enemies can be tapped into hit and do not
    /// end a single-player game on touching an active cube.
    /// </summary>
    enum DEAD_TYPE
    {
        none = 0,
        time_add = 1,
        box_add = 2,
        point_add = 3
    }

    const int LEVEL1 = 1;
    const int LEVEL2 = 2;
    const int LEVEL3 = 3;

    public EnemyToken token;
    [SerializeField]
    protected Material nomalMat=null;
    [SerializeField]
    protected Material hurryMat=null;

    public GameObject effectObj;

    [HideInInspector]
    public EnemyState enemyState;
    [HideInInspector]
    public Color hitColor = Color.green;
    [HideInInspector]
    public int addType=0;

    [HideInInspector]
    public bool isRotate;

    protected bool changeFlag;
    protected int deadType;
    protected bool isHit;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        token = GetComponent<EnemyToken>();
        if(token.data != null) {
            speed = token.data.speed;
            isRotate = token.data.isRotate;
        }
        if(stageScene.currentPlayer != null) {
            hitColor = stageScene.currentPlayer.material.color;
        } else {
            hitColor = MyColor.White;
        }
        StartCoroutine(Collapse());
        StartCoroutine(HurryUp());
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }

        // An enemy whose local position lies strictly inside half the stage size on every axis is
        // set to hit.
        if (StageScene.stageState == StageScene.StageState.play && enemyState != EnemyState.hit && enemyState != EnemyState.death )
        {
            if (transform.localPosition.x < cubeCreator.data.width / 2)
            {
                if (-transform.localPosition.x < cubeCreator.data.width / 2)
                {
                    if (transform.localPosition.y < cubeCreator.data.height / 2)
                    {
                        if (-transform.localPosition.y < cubeCreator.data.height / 2)
                        {
                            if (transform.localPosition.z < cubeCreator.data.dipth / 2)
                            {
                                if (-transform.localPosition.z < cubeCreator.data.dipth / 2)
                                {
                                    ChangeState(EnemyState.hit);
                                }
                            }
                        }
                    }

                }
            }
        }
      
        // Death switches the state to death, so this runs once per hit.
        if(enemyState == EnemyState.hit){
			if(StageScene.stageState != StageScene.StageState.gameOver || StageScene.stageState != StageScene.StageState.win || StageScene.stageState != StageScene.StageState.lose) {
				Death(hitColor);
			}
        }
    }

	protected virtual void OnCollisionEnter(Collision collision)
	{

	}

	protected void OnTriggerEnter(Collider other)
    {
        // Only the Photon owner, or any copy outside a room, handles cube contact.
        if (PhotonNetwork.inRoom && !photonView.isMine)
        {
            return;
        }
        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }
        if (other.gameObject.tag == "Cube")
        {
            Cube otherCube = other.gameObject.GetComponent<Cube>();
            if (otherCube.cubeState == Cube.CubeState.active || otherCube.cubeState == Cube.CubeState.active_start)
            {
                // In multiplayer, touching an active cube makes a miss and the next turn.
                if(StageScene.gameMode == StageScene.GameMode.multi) {
                    StartCoroutine(stageScene.MissAndNextTurn("Enemy hit!"));
                } else {
                    if (deadType != (int)DEAD_TYPE.time_add)
                    {
                        stageScene.GameOverWithMoveCamera(transform);
                    }
                }

            }
            else
            {
                if (enemyState != EnemyState.hit && enemyState != EnemyState.death)
                {
                    if (otherCube.cubeState == Cube.CubeState.enclose || otherCube.cubeState == Cube.CubeState.drop)
                    {
                        // The cube's colour decides which player Death credits.
                        hitColor = otherCube.token.rend.material.color;
                        ChangeState(EnemyState.hit);
                    }
                }
            }
        }
    }

	private void OnMouseDown()
	{
        // A tap only sets hit; FixedUpdate then calls Death.
        if(deadType == (int)DEAD_TYPE.time_add && enemyState != EnemyState.death){
            enemyState = EnemyState.hit;
        }
	}

	protected IEnumerator HurryUp() {
		// Switches to hurry one second after the time limit enters hurry, unless already hit or dead.
		while(stageScene.timeLimitState != StageScene.TimeLimitState.hurry) {
			yield return new WaitForSeconds(0.2f);
		}
		yield return new WaitForSeconds(1f);
		if(enemyState == EnemyState.nomal) {
			ChangeState(EnemyState.hurry);
		}
    }

    public void ChangeState(EnemyState state)
    {
        this.enemyState = state;
    }

	protected virtual void Metamorphose(float ratio, Material material)
    {
		speed *= ratio;
        if(material != null) {
			token.rend.material = material;
		}
    }

	/// <summary>
	/// Recolours the current material and passes that same material on, so the call above it only
	/// scales speed.
	/// </summary>
	protected virtual void Metamorphose(float ratio, Color color)
    {
        token.rend.material.color = color;
		Metamorphose(ratio, token.rend.material);
    }

    protected void Death (Color color)
    {
		ChangeState(EnemyState.death);
		// Deaths add to player tallies and deathCount only during play. Each player whose material
		// colour equals the given colour gains one defeat.
		if(StageScene.stageState != StageScene.StageState.gameOver && StageScene.stageState == StageScene.StageState.play){
			foreach(PlayerUI playerUI in stageScene.playerMgr.players) {
				if(color == playerUI.material.color) {
					playerUI.toDefeatEnemies++;
				}
			}
			stageScene.enemyMgr.deathCount++;
		}
		StartCoroutine(Hit());
        // After death the body leaves the stage for drops and moves to the Default layer. Its
        // rotation and gravity are freed, it grows to 1.5 scale, and AddForceOut pushes it.
        token.rigid.transform.parent = cubeCreator.drops.transform;
        gameObject.layer = LayerMask.NameToLayer("Default");
        // White keeps the current colour, as in Collapse deaths.
        if(token.rend.material != null && color != Color.white){
            token.rend.material.color = color;
        }
        if (token.rigid != null){
            token.rigid.freezeRotation = false;
        }
        pourse = true;
        gravityFlag = false;
        if (token.rigid != null){
            token.rigid.useGravity = true;
        }
        transform.localScale = new Vector3(1.5f,1.5f,1.5f);
        StartCoroutine(AddForceOut(0.08f, new Vector3()));
    }

    IEnumerator Collapse()
    {
        // isCollapse comes from the base. One second after it turns true, the enemy dies with
        // white as its colour.
        while(!isCollapse)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(1f);
        Death(Color.white);
    }

    IEnumerator Hit()
    {
        isHit = true;
        // The effect follows the enemy as a child and is destroyed three seconds later.
        if(effectObj != null && transform != null) {
            GameObject effect = Instantiate(effectObj, transform.position, transform.rotation);
            effect.transform.SetParent(transform, true);
            yield return new WaitForSeconds(3.0f);
            Destroy(effect);
        }
        yield return null;
    }
}
