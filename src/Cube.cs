/*
 * Models one stage cube: its grid position, state, type and the physics of dropping it. Awake
 * records the local position as the grid position, and Init caches the token, then starts the
 * Collapse and SkullErosion coroutines. Touch input drives Active; Confirmed starts Enclosed,
 * which recolours in multiplayer, builds boundary walls and calls DropCube. In single-player,
 * DropCube releases the rigidbody to gravity. Material changes read CubeCreator's static
 * dictionaries and enable the trigger colliders only for normal cubes in the normal state. After
 * game over each remaining cube drops after a wait, and skull cubes spread to their neighbours on
 * a timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cube : StageObject
{
    /// <summary>
    /// Seconds a skull cube counts before it turns its adjacent cubes into skulls.
    /// </summary>
    private const float SKULL_EROSION = 20f;

    [HideInInspector]
    public CubeToken token;

    [SerializeField]
    private GameObject wall;

    public enum ActiveState
    {
        touch,
        start,
        nomal,
    }

    public enum CubeState
    {
        nomal,
        active_touch,
        active_start,
        active,
        enclose,
        drop,
        /// <summary>
        /// none and wait share nomal's value, so comparisons treat all three as one state.
        /// </summary>
        none = nomal, wait = nomal,
    }

    public enum Type
    {
        nomal,
        cantTouch,
        cantDrop,
        skull,
        hint,
        /// <summary>
        /// material shares nomal's value.
        /// </summary>
        material = nomal,
    }

    [HideInInspector]
    public CubeState cubeState;

    public Type type;

    [HideInInspector]
    public Vector3 pos;

    [HideInInspector]
    public PlayerUI player;

    [HideInInspector]
    public int playerId;

    [HideInInspector]
    public string defaultMaterialName;

    [SerializeField]
    private Material skullMat;

    /// <summary>
    /// Walls are built at most once per cube.
    /// </summary>
    private bool isCreateWall;

    private bool isDropWait;

    private void Init()
    {
        token = GetComponent<CubeToken>();
        // The child sphere gets the "CubeBreaked" physic material.
        token.sphere.GetComponent<Collider>().material = CubeCreator.cubePhysicMaterials ["CubeBreaked"];
        player = null;
        playerId = 0;
        isCreateWall = false;
        // Both coroutines start once per Init and poll for the conditions that trigger them.
        StartCoroutine(Collapse());
        StartCoroutine(SkullErosion());
    }

    protected override void Awake()
    {
        base.Awake();
        pos = transform.localPosition;
        defaultMaterialName = "Default";

    }

    protected override void Start()
    {
        base.Start();
        Init();
    }

    protected override void Update()
    {
        base.Update();
        if (StageScene.stageState == StageScene.StageState.gameOver)
        {
            // On game over, every cube not yet enclosed or dropped drops after a one-second wait,
            // started once.
            if (!isDropWait && cubeState != CubeState.enclose && cubeState != CubeState.drop && gameObject.GetActive())
            {
                isDropWait = true;
                StartCoroutine(DropCubeFromWait());
            }
        }
        else
        {
            // During an explosion the cube drifts outward from the holder's origin by a tenth of
            // its position each frame; pos (2, 0, 0) moves 0.2 along x. The return skips the timer
            // and drop handling.
            if (isExplosion)
            {
                transform.localPosition += pos * 0.1f;
                return;
            }
        }

        // The timer stays at -1 until SkullErosion sets it to 0. It then counts up to just past
        // SKULL_EROSION.
        if (erosionTimer >= 0 && erosionTimer <= SKULL_EROSION)
        {
            erosionTimer += Time.deltaTime;
        }

        if (cubeState == CubeState.drop)
        {
            // Once a dropped cube falls below y = -5 outside game over, it hides its mesh and
            // collider and shows its sphere child, once.
            if (StageScene.stageState != StageScene.StageState.gameOver && transform.localPosition.y < -5)
            {
                if(token.sphere != null && !token.sphere.GetActive())
                {
                    token.mr.enabled = false; 
                    token.col.enabled = false;
                    token.sphere.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// キューブの状態を切り替え
    /// </summary>
    /// <param name="state"></param>
    /// <param name="name"></param>
    private void ChangeState(CubeState state, string name)
    {
        cubeState = state;
        // The state always changes, but the look stays frozen once the game is over.
        if (StageScene.stageState != StageScene.StageState.gameOver)
        {
            ChangeMaterial(name);
        }
    }

    public void ChangePhysicMaterial()
    {
        // Uses the text after the first '_' as a key. For example, "CantDrop_Clear" selects
        // "CubeClear", while "Default" has no '_' and leaves the collider's material as it is.
        string[] nameParts = defaultMaterialName.Split("_" [0]);
        if (nameParts.Length > 1)
        {
            string cubeName = "Cube" + nameParts [1];
            if (CubeCreator.cubePhysicMaterials.ContainsKey(cubeName))
            {
                token.col.material = CubeCreator.cubePhysicMaterials [cubeName];
            }
        }
    }

    /// <summary>
    /// マテリアルを変更
    /// </summary>
    public void ChangeMaterial(string name)
    {

        // The token may not be cached yet when SetType runs before Start, so it is fetched here.
        if (token == null)
        {
            token = GetComponent<CubeToken>();
        }


        if (token.rend != null)
        {
            if (CubeCreator.cubeMaterials.ContainsKey(name))
            {
                token.rend.material = CubeCreator.cubeMaterials [name];
            }
            else
            {
                // An unknown name only logs and keeps the current material.
                Debug.Log("マテリアル名が違います");
            }
        }

        bool enable = false;
        // Touch triggers are live only for a nomal-type cube in the nomal state. Hint cubes count,
        // because SetType makes them nomal.
        if (type == Type.nomal && cubeState == CubeState.nomal)
        {
            enable = true;
        }
        ChangeEnableCollider(enable);
    }

    /// <summary>
    /// アクティブ状態に設定
    /// </summary>
    /// <param name="state">タッチのみ</param>
    public void Active(ActiveState state)
    {
        // active_start is not overwritten here. Only other ChangeState callers move a cube out of
        // it.
        if (cubeState == CubeState.active_start)
        {
            return;
        }
        if (state == ActiveState.touch)
        {
            ChangeState(CubeState.active_touch, "ActiveTouch");
        }
        else
        {
            if (state == ActiveState.start)
            {
                ChangeState(CubeState.active_start, "ActiveStart");
            }
            else
            {
                ChangeState(CubeState.active, "Active");
            }
        }
    }

    /// <summary>
    /// 少し後にActiveを切り替える
    /// </summary>
    /// <param name="state"></param>
    private IEnumerator LateActive(ActiveState state)
    {
        yield return new WaitForSeconds(0.5f);
        Active(state);
    }

    /// <summary>
    /// 確定状態に設定
    /// </summary>
    public void Confirmed(PlayerUI player)
    {
        if (gameObject.GetActive())
        {
            // cantDrop cubes ignore confirmation entirely, so they never get an owner or drop.
            if(type == Type.cantDrop)
            {
                return;
            }
            this.player = player;
            StartCoroutine(Enclosed());
            // The score count rises only outside multiplayer and before game over.
            if (StageScene.gameMode != StageScene.GameMode.multi && StageScene.stageState != StageScene.StageState.gameOver)
            {
                player.cubeCount++;
            }
            token.col.material = CubeCreator.cubePhysicMaterials ["CubeBreaked"];

        }


    }

    /// <summary>
    /// 無効状態を設定
    /// </summary>
    public void Invalid()
    {
        ChangeState(CubeState.nomal, defaultMaterialName);
    }

    /// <summary>
    /// 何者かに包囲された状態を設定
    /// </summary>
    public IEnumerator Enclosed()
    {
        if (StageScene.gameMode == StageScene.GameMode.multi)
        {
            // In multiplayer, a cube already claimed by a different player flips over before
            // changing owner.
            if (playerId != 0 && playerId != player.data.id)
            {
                RotateCube();
            }
        }


        playerId = player.data.id;
        if (StageScene.gameMode == StageScene.GameMode.multi)
        {
            if (player == StageScene.selfPlayer)
            {
                ChangeMaterial("CubeClear");
            }
            else
            {
                ChangeMaterial("CubeOpponent");
            }
        }

        // A 0.1 s pause before walls are built and the cube drops.
        yield return new WaitForSeconds(0.1f);
        //壁の生成
        CreateWalls();
        //落とす
        DropCube();
    }

    /// <summary>
    /// 下に落とす
    /// </summary>
    public void DropCube()
    {
        // In multiplayer only the state changes. No material, gravity or tilt is applied here.
        if (StageScene.gameMode == StageScene.GameMode.multi)
        {
            cubeState = CubeState.drop;
        }
        else
        {
            ChangeState(CubeState.drop, "Drop");
            StartCoroutine(AddGravity());
            cubeRotate();
        }
    }



    /// <summary>
    /// ちょっと待ってから下に落とす
    /// </summary>
    private IEnumerator DropCubeFromWait(float time = 1)
    {
        yield return new WaitForSeconds(time);
        DropCube();
    }

    /// <summary>
    /// 引力の重力をつける
    /// </summary>
    private IEnumerator AddGravity(bool isCollapse = false)
    {
        // Reparenting under drops detaches the cube from the holder before physics takes over.
        transform.SetParent(cubeCreator.drops.transform);

        float time = 0.2f;
        // For a collapse the start is delayed in proportion to world height: a cube at y = 5 waits
        // 1 s. It is then pushed outward for 0.07 s.
        if (isCollapse)
        {
            time = 0.07f;
            yield return new WaitForSeconds(0.2f * transform.position.y);
        }
        token.rigid.isKinematic = false;
        token.rigid.useGravity = true;
        if (isCollapse)
        {
            yield return StartCoroutine(AddForceOut(time));
        }
    }

    /// <summary>
    /// 重心を中心円状に外に動かす
    /// </summary>
    /// <returns>The force out.</returns>
    public IEnumerator AddForceOut(float time)
    {
        Vector3 pos = transform.position;
        // The push points away from the world origin with a strength of 30. The impulse grows with
        // elapsed time, and the collider acts as a trigger meanwhile.
        Vector3 norm = pos.normalized * 30;
        token.col.isTrigger = true;
        float timer = 0;
        while (time > timer)
        {
            if (token.rigid != null)
            {
                token.rigid.AddForceAtPosition(norm * timer, pos, ForceMode.Impulse);
            }
            float deltaTime = Time.deltaTime;
            timer += deltaTime;
            // Waiting for the last frame's duration keeps about one push per frame.
            yield return new WaitForSeconds(deltaTime);
        }
        token.col.isTrigger = false;
    }

    /// <summary>
    /// Position要素を取得
    /// </summary>
    /// <returns>The indexes to name.</returns>
    public int[] GetIndexesToName()
    {
        // Reads '_'-separated number parts 1 to 3 of the object name, so "Cube_1_2_3" gives {1, 2,
        // 3}. Fewer parts throw IndexOutOfRangeException, and non-numeric parts throw
        // FormatException.
        int[] result = new int[3];
        string[] names = gameObject.name.Split("_" [0]);

        if (names [1] != null)
        {
            result [0] = int.Parse(names[1]);
        }
        if (names [2] != null)
        {
            result [1] = int.Parse(names[2]);
        }
        if (names [3] != null)
        {
            result [2] = int.Parse(names[3]);
        }
        return result;
    }
    //壁の生成
    private void CreateWalls()
    {
        // No walls are built on stages without enemies, more than once, or outside the play state.
        if (GameData.stage != null && GameData.stage.enemies.Count == 0)
        {
            return;
        }
        if (isCreateWall)
        {
            return;
        }

        if (StageScene.stageState != StageScene.StageState.play)
        {
            return;
        }
        
        // A cube on an outer layer gets a wall on that side. With width 6 the threshold is 2.5, so
        // x = 2.5 gets a right wall and x = -2.5 a left one.
        if (pos.x >= 0)
        {
            if (pos.x >= cubeCreator.data.width / 2 - 0.5f)
            {
                CreateWall(wall, Vector3.right);
            }
        }
        if (pos.x <= 0)
        {
            if (pos.x <= -(cubeCreator.data.width / 2 - 0.5f))
            {
                CreateWall(wall, Vector3.left);
            }
        }
        if (pos.y >= 0)
        {
            if (pos.y >= cubeCreator.data.height / 2 - 0.5f)
            {
                CreateWall(wall, Vector3.up);
            }
        }
        if (pos.y <= 0)
        {
            if (pos.y <= -(cubeCreator.data.height / 2 - 0.5f))
            {
                CreateWall(wall, Vector3.down);
            }
        }
        if (pos.z >= 0)
        {
            if (pos.z >= cubeCreator.data.dipth / 2 - 0.5f)
            {
                CreateWall(wall, Vector3.forward);
            }
        }
        if (pos.z <= 0)
        {
            if (pos.z <= -(cubeCreator.data.dipth / 2 - 0.5f))
            {
                CreateWall(wall, Vector3.back);
            }
        }
        isCreateWall = true;
    }

    //壁の生成
    private void CreateWall(GameObject prefab, Vector3 diff)
    {

        // The wall is placed one cell outward from this cube, inside the cube holder.
        GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        
        obj.transform.SetParent(cubeCreator.cubeHolder.transform);
        obj.transform.localPosition = pos + diff;
        obj.transform.localRotation = Quaternion.identity;

    }


    private IEnumerator Collapse()
    {
		// Polls every 0.2 s until the stage requests a collapse.
		while (!isCollapse)
		{
			yield return new WaitForSeconds(0.2f);
		}

        // After an explosion or a loss every cube falls with an outward push after 1 s. Otherwise
        // only cubes showing the CubeClear material fall.
        if (explosionTrigger || StageScene.isLose())
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(AddGravity(true));
        }
        else
        {
            // Only the part of each material name before the first '(' is compared.
            if (CubeCreator.cubeMaterials["CubeClear"].name.Split("(" [0])[0].Equals(token.rend.material.name.Split("(" [0])[0]))
            {
                StartCoroutine(AddGravity());
            }
        }

    }

    public void RotateCube()
    {
        token.col.isTrigger = true;
        Hashtable hash = new Hashtable();
        // Cubes under parents named Left or Right flip about y, the others about x, by 180 degrees
        // over 2 s.
        if (transform.parent.gameObject.name == "Left" || transform.parent.gameObject.name == "Right")
        {
            hash.Add("y", 180);
        }
        else
        {
            hash.Add("x", 180);
        }
        hash.Add("islocal", true);
        hash.Add("time", 2f);
        hash.Add("oncomplete", "RotateComplete");
        hash.Add("oncompletetarget", gameObject);

        iTween.RotateTo(gameObject, hash);
    }

    public void RotateComplete()
    {
        token.col.isTrigger = false;
        // After the flip the rotation is reset to identity and the collider becomes solid again.
        gameObject.transform.localRotation = Quaternion.identity;
    }


    /// <summary>
    /// Restores a dropped cube to its grid position as a kinematic body in the normal state.
    /// </summary>
    public override void Revive()
    {
        base.Revive();
        token.rigid.isKinematic = true;
        token.rigid.useGravity = false;
        gameObject.transform.localPosition = pos;
        gameObject.transform.localRotation = Quaternion.identity;
        ChangeState(CubeState.nomal, defaultMaterialName);
    }

    public void SetType(Type type, string cantDropMat = "")
    {
        this.type = type;
        switch (type)
        {
            case Type.nomal:
                defaultMaterialName = "Default";
                break;

            case Type.cantTouch:
                defaultMaterialName = "CantTouch";
                break;

            case Type.cantDrop:
                // An explicit material name wins. Otherwise the stage mission "out_content" picks
                // the Clear variant.
                if (cantDropMat.Length > 0)
                {
                    defaultMaterialName = cantDropMat;
                }
                else
                {
                    if (GameData.stage.mission.Equals("out_content"))
                    {
                        defaultMaterialName = "CantDrop_Clear";
                    }
                    else
                    {
                        defaultMaterialName = "CantDrop_Normal";
                    }
                }

                break;

            case Type.skull:
                // Skull cubes show the sphere with the skull material and return early, skipping
                // ChangeMaterial.
                token.mr.enabled = false;
                token.sphere.SetActive(true);
                token.sphere.GetComponent<Renderer>().material = skullMat;
                return;

            case Type.hint:
                // Hint cubes behave as nomal and differ only in their material.
                this.type = Type.nomal;
                defaultMaterialName = "Hint";
                break;
        }

        ChangeMaterial(defaultMaterialName);
    }

    public bool IsActive()
    {
        switch(cubeState)
        {
            case CubeState.active_touch:
            case CubeState.active_start:
            case CubeState.active:
                return true;

            default:
                return false;
        }
    }

    public bool IsCanTouch()
    {
        bool result = type != Type.cantTouch && type != Cube.Type.cantDrop && type != Cube.Type.skull;
        // In multiplayer only cubes still in the nomal state can be touched.
        if (StageScene.gameMode == StageScene.GameMode.multi && cubeState != Cube.CubeState.nomal)
        {
            result = false;
        }
        return result; 
    }

    #region 斬殺関連
    /// <summary>
    /// -1 means erosion has not started yet.
    /// </summary>
    private float erosionTimer = -1f;
    [HideInInspector]
    public List<Cube> adjacentCube = new List<Cube>(); 

    private IEnumerator SkullErosion()
    {
        // Erosion waits until the stage is neither paused nor playing, and then until this cube is
        // a skull.
        while (StageScene.stageState == StageScene.StageState.pouse || StageScene.stageState == StageScene.StageState.play)
        {
            yield return new WaitForSeconds(0.1f);
        }
        while (type != Type.skull)
        {
            yield return new WaitForSeconds(0.1f);
        }

        StartCoroutine(checkSkullTouch());
        StartCoroutine(FlashingSkull());

        erosionTimer = 0;

        while (erosionTimer < SKULL_EROSION)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Each cube runs this coroutine from Init, so converted neighbours start their own
        // countdown and the skulls keep spreading.
        if (cubeState != CubeState.enclose && cubeState != CubeState.drop)
        {
            foreach (Cube nextCube in adjacentCube)
            {
                if (nextCube != null)
                {
                    nextCube.SetType(Type.skull, string.Empty);
                }
            }
        }
    }

    private IEnumerator FlashingSkull()
    {
        while (erosionTimer < SKULL_EROSION)
        {
            // The gap shrinks as the timer grows: 6.67 s at 0, 1.67 s at 10, and a 0.05 s floor
            // from about 13.2 on.
            float time = Mathf.Max((SKULL_EROSION / 1.5f - erosionTimer) / 2f, 0.05f);
            yield return new WaitForSeconds(time);

            if (cubeState == CubeState.drop)
            {
                break;
            }

            // Non-skull neighbours show the Skull material for 0.1 s, then revert to their
            // default.
            foreach (Cube nextCube in adjacentCube)
            {
                if (nextCube.type == Cube.Type.skull)
                {
                    continue;
                }
                nextCube.ChangeMaterial("Skull");
            }

            yield return new WaitForSeconds(0.1f);
            foreach (Cube nextCube in adjacentCube)
            {
                if (nextCube.type == Cube.Type.skull)
                {
                    continue;
                }
                nextCube.ChangeMaterial(nextCube.defaultMaterialName);
            }
        }
    }

    private IEnumerator checkSkullTouch()
    {
        while (cubeState != CubeState.drop && cubeState != CubeState.enclose)
        {
            // Checked every 0.1 s until the cube is dropped or enclosed.
            yield return new WaitForSeconds(0.1f);
            // Activating a skull cube in any way switches the stage to game over, once.
            if (cubeState == CubeState.active || cubeState == CubeState.active_start || cubeState == CubeState.active_touch)
            {
                
                GameObject obj = GameObject.FindGameObjectWithTag("GameController");
                if(obj != null)
                {
                    StageScene stageScene = obj.GetComponent<StageScene>();
                    if(stageScene != null)
                    {
                        stageScene.ChangeStageState(StageScene.StageState.gameOver);
                    }
                }
                yield break;
            }
        }
    }
    
    #endregion

    public void cubeRotate()
    {
        float rotAmount = 2f;
        // Random.Range(0, 3) returns 0 to 2, so one of three axes gets a 2-degree tilt.
        switch (Random.Range(0, 3))
        {
            case 0:
                transform.Rotate(new Vector3(rotAmount, 0, 0));
                break;
            case 1:
                transform.Rotate(new Vector3(0, rotAmount, 0));
                break;
            default:
                transform.Rotate(new Vector3(0, 0, rotAmount));
                break;
        }
    }

    /// <summary>
    /// タッチのコライダーのオンオフ
    /// Cantの時に通常じゃない時は触れなくする為
    /// </summary>
    public void ChangeEnableCollider(bool isEnable)
    {
        BoxCollider[] cols = GetComponents<BoxCollider>();
        if(cols != null)
        {
            foreach(BoxCollider col in cols)
            {
                // Only trigger colliders are toggled. Non-trigger box colliders stay as they are.
                if(col.isTrigger)
                {
                    col.enabled = isEnable;
                }
            }
        }
    }
}
