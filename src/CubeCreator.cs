/*
 * Builds the stage's block of cubes from GameData.stage.cube. It either swaps cubeHolder for a
 * named prefab or generates a hollow width×height×dipth shell of cube objects, locally or over
 * Photon. Init fills the shared material caches and sizes the cubes list. It then either adopts
 * existing Cube-tagged objects through SetCubes or runs CreateCubes, which ends by running
 * SetCubes on every client. SetCubes adds edge walls, applies per-cube types from comma lists of
 * flat indexes, stores scripts by index, adds edge triggers, links neighbours and sets the static
 * isFinishCreateCube flag. GetData writes the editor's rotation and cantDrop cubes back into the
 * data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CubeCreator : Creator<CubeData>
{

    public const string DIR = "Prefabs/Stages/";
    public const string TAG = "CubeHolder";

    // Cubeの種類
    public const string CANT_DROP_NORMAL = "CantDrop_Normal";//置けない（普通）
    public const string CANT_DROP_CLEAR = "CantDrop_Clear";//置けない（クリア後消）
    public const string CANT_TOUCH = "CantTouch";//触れれない
    public const string SKULL = "Skull";//触ると死ぬ
    public const string HINT = "Hint";//ヒント
    public const string ACTIVE_TOUCH = "ActiveTouch";//触ると活性化
    public const string ACTIVE_START = "ActiveStart";//触らなくても活性化
    public const string ACTIVE = "Active";//触らなくても活性化
    public const string ENCLOSE = "Enclose";//囲って活性
    public const string DEFAULT = "Default";//通常
    public const string DROP = "Drop";//落とす
    public const string CUBE_CLEAR = "CubeClear";//クリア
    public const string CUBE_OPPONENT = "CubeOpponent";//あいてのもの
    public const string TUTORIAL = "Tutorial";//チュートリアルのもの(キューブでクリアする)


    public GameObject frame;
    public GameObject cubeHolder;
    public GameObject drops;

    /// <summary>
    /// Number of Cube-tagged objects found by SetCubes, less those whose type is cantDrop.
    /// </summary>
    [HideInInspector]public int total;
    /// <summary>
    /// Slot count of the cubes list, width*height*dipth; a 3×2×4 block gives 24 slots, and slots
    /// for interior or hidden cells stay null.
    /// </summary>
    public int totalScripts;

    /// <summary>
    /// Looks up the PhotonView on first access and keeps it in pvCache; CreateCubes uses it to
    /// broadcast SetCubes.
    /// </summary>
    public PhotonView photonView
    {
        get 
        {
            if(pvCache == null)
            {
                pvCache = PhotonView.Get(this);
            }
            return pvCache;
        }
    }

    /// <summary>
    /// Set by Init when Cube-tagged objects already exist; SetCubes then leaves their names and
    /// parents as they are.
    /// </summary>
    private bool isAlreadyCreatedCube = false;
    private PhotonView pvCache;

	/// <summary>
	/// Fixed sizes for stage prefabs as "width,height,dipth"; ChangeCubeSizeData splits and parses
	/// them, so "3,1,3" gives width 3, height 1, dipth 3.
	/// </summary>
	public static readonly Dictionary<string, string> PREFAB_CUBE_SIZES = new Dictionary<string, string> () {
        { "Cube7_1_7","7,1,7" },
        { "CubeInball_1","7,1,7" },
        { "StageStuddedBox","7,1,7" },
        { "StageBarrel","3,1,3" },
	};

    /// <summary>
    /// Maps surface names to PhysicMaterial asset names; the "Nomal" entry is marked as the
    /// default.
    /// </summary>
    public static readonly Dictionary<string,string> CUBE_PHYSIC_MATERIALS = new Dictionary<string, string> () {
        { "Nomal","CubeFixed" },//default
        { "Floor", "Wood" },
        { "Grass", "Grass" },
        { "Ground", "CubeFixed" },
        { "Ice", "Ice" },
        { "Sand", "Sand" },
        { "Water", "Water" },
    };

    /// <summary>
    /// Cube scripts stored at the slot given by GetIndexToName; SetScripts refills it with nulls
    /// before SetCubes fills the occupied slots.
    /// </summary>
    [HideInInspector]public List<Cube> cubes = new List<Cube>();
    /// <summary>
    /// Static caches keyed by asset name, filled from Resources by Init and shared by every
    /// CubeCreator.
    /// </summary>
    public static Dictionary<string,Material> cubeMaterials = new Dictionary<string, Material>();
    public static Dictionary<string,PhysicMaterial> cubePhysicMaterials = new Dictionary<string, PhysicMaterial>();

    /// <summary>
    /// Static flag cleared in Awake and set as the last step of SetCubes, after cubes are typed,
    /// linked and rotated.
    /// </summary>
    public static bool isFinishCreateCube = false;
    
    void Init()
    {
        InitVirtual(TAG, DIR);
        if(GameData.stage != null && GameData.stage.cube != null)
        {
            data = GameData.stage.cube;
            
            // A loaded prefab replaces the scene's cubeHolder under the same parent, and its size
            // comes from PREFAB_CUBE_SIZES instead of the stage data; if loading fails the name is
            // cleared, so later checks treat the stage as generated.
            if(data.prefabName.Length > 0) {
                GameObject prefab = Resources.Load<GameObject>(DIR+data.prefabName);
                if(prefab != null)
                {
                    Debug.Log("プレハブを利用します。プレハブ名："+data.prefabName);
                    Transform holderParent = cubeHolder.transform.parent.transform;

                    DestroyObject(cubeHolder);
                    cubeHolder = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                    // Instantiate adds "(Clone)" to the name; keeping the text before the first
                    // '(' restores the prefab name, which GetDataWithWait reads back the same way.
                    cubeHolder.name = cubeHolder.name.Split('(')[0];
                    cubeHolder.transform.SetParent(holderParent);

                    ChangeCubeSizeData();
                }else{
                    Debug.Log("プレハブが存在しません。プレハブ名："+data.prefabName);
                    data.prefabName = string.Empty;
                }
            }
            // Camera offset and frame scale use the final dimensions, so they follow
            // ChangeCubeSizeData.
            CameraPositionSetting();
            frame.transform.localScale = new Vector3(data.width, data.height, data.dipth);
        }

        // Filled only while empty, so later creators reuse the entries loaded by the first one
        // instead of adding the same names again.
        if(cubeMaterials == null || cubeMaterials.Count == 0)
        {
            Material[] materials = Resources.LoadAll<Material>("Materials/Cube");
            foreach(Material mat in materials)
            {
                cubeMaterials.Add(mat.name,mat);
            }
        }

        if(cubePhysicMaterials == null || cubePhysicMaterials.Count == 0)
        {
            PhysicMaterial[] materials = Resources.LoadAll<PhysicMaterial>("PhysicMaterials/Cube");
            foreach(PhysicMaterial mat in materials)
            {
                cubePhysicMaterials.Add(mat.name,mat);
            }
        }

        // The list must be sized from the final dimensions before SetCubes writes scripts into it
        // by index.
        SetScripts();

        // If any Cube-tagged object already exists, SetCubes adopts those objects directly;
        // otherwise CreateCubes generates them over several frames.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Cube");
        if (objs != null && objs.Length > 0)
        {
            isAlreadyCreatedCube = true;
        }
        if (isAlreadyCreatedCube)
        {
            SetCubes();
        }else {
            StartCoroutine(CreateCubes());
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Reset on every load, since the static flag would otherwise still hold true from an
        // earlier stage.
        isFinishCreateCube = false;
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    void SetScripts()
    {
        // For example width 7, height 1, dipth 7 gives 49 slots.
        totalScripts = data.width * data.height * data.dipth;

        cubes = new List<Cube>();
        for (int i = 0; i < totalScripts; i++)
        {
            cubes.Add(null);
        }
    }

    /// <summary>
    /// Only the master client, or a game outside a room, generates cubes; it walks layers (h), then
    /// rows (d), then columns (w), and other clients get the networked scene objects and the
    /// SetCubes call.
    /// </summary>
    protected IEnumerator CreateCubes()
    {
        if(!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient) {
            GameObject prefab = Token.GetPrefab(null, "Cube");
            // Entries are flat indexes as text, the same form as GetIndexToName(...).ToString(),
            // such as "19".
            List<string> hides = new List<string>(data.hide.Split(','));
            for (int h = 0; h < data.height; h++)
            {
                for (int d = 0; d < data.dipth; d++)
                {
                    for (int w = 0; w < data.width; w++)
                    {
                        //内側はスキップ
                        if (0 < h && h < data.height - 1 && 0 < d && d < data.dipth - 1 && 0 < w && w < data.width - 1) {
                            continue;
                        }

                        //指定されたキューブは出さない
                        if (hides.Count > 0)
                        {
                            if (!hides.Contains(GetIndexToName(new int[] {w,h,d}).ToString()))
                            {
                                instantieCube(prefab, w, h, d);
                            }
                        }
                    }

                    // When one layer holds 5000 or more cells (width*dipth), generation also
                    // pauses after each depth row to spread the work over more frames.
                    if (data.width * data.dipth >= 5000)
                    {
                        yield return null;
                    }
                }
                // At least one frame passes per layer, and SetCubes runs only after every layer is
                // done.
                yield return null;
            }

            // In a room the RPC makes every client, this one included, run SetCubes over the
            // replicated objects.
            if (PhotonNetwork.inRoom)
            {
                photonView.RPC("SetCubes", PhotonTargets.All);
            }
            else {
                SetCubes();
            }
        }
    }

    /// <summary>
    /// Centres the block on the origin. For width 4, data.width/2 is 2 (integer division), so w =
    /// 0..3 maps to -2..1 and the even-size 0.5 shift gives -1.5..1.5; for width 5, w = 0..4 maps
    /// to -2..2 with no shift.
    /// </summary>
    protected void instantieCube(GameObject prefab, int width, int height, int dipth)
    {
        if (prefab != null)
        {
            //0を中心に考えて、その差分だけ出す(中心でゲームをやりたいから)
            float posW = width - (data.width / 2);
            float posH = height - (data.height / 2);
            float posD = dipth - (data.dipth / 2);
            //偶数の場合は細かくしてあげる
            if (data.width % 2 == 0)
            {
                posW += 0.5f;
            }
            if (data.height % 2 == 0)
            {
                posH += 0.5f;
            }
            if (data.dipth % 2 == 0)
            {
                posD += 0.5f;
            }

            Vector3 cubePos = new Vector3(posW,posH,posD);

            GameObject obj;
            // getCubeFromObjName finds neighbours by this exact "cube_w_h_d" format, so the name
            // must keep it.
            string objName = "cube_" + width + "_" + height + "_" + dipth;
            if(PhotonNetwork.inRoom)
            {
				// The name is passed as instantiation data; SetCubes on non-master clients reads
				// it back from instantiationData[0] to rename their copies.
				obj = PhotonNetwork.InstantiateSceneObject("Prefabs/Tokens/Cube", cubePos, Quaternion.identity, 0, new object[] { objName });
            }else{
                obj = Instantiate(prefab,cubePos,Quaternion.identity);
            }
            obj.name = objName;
        }
    }

    /// <summary>
    /// Adds bars along the block's edges: four top, four vertical and, when height is above 1, four
    /// bottom, twelve at most.
    /// </summary>
    protected void CreateWall()
    {
        bool isStageNoWall = false;
		// A stage with no enemies and no charactors gets no walls, and walls already under
		// cubeHolder are removed.
		if (GameData.stage != null && GameData.stage.enemies.Count == 0 && GameData.stage.charactors.Count == 0)
        {
            Debug.Log("このステージでは壁使いません");
            isStageNoWall = true;
        }

        // Walls already under cubeHolder are deleted in the stage maker, then rebuilt below; in
        // play their presence ends the method, so walls are never doubled.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Wall");
        if (objs != null && objs.Length > 0)
        {
            foreach (GameObject wall in objs)
            {
                if (wall.transform.parent.gameObject.Equals(cubeHolder)) {
                    if (isStageMaker || isStageNoWall)
                    {
                        Debug.Log(wall.name + "を削除します");
                        Destroy(wall);
                    }else{
                        Debug.Log("壁、もうあるから作りません");
                        return;
                    }
                }
            }
        }
        if (isStageNoWall)
        {
            return;
        }

        //prefabの取得
        GameObject prefab = Resources.Load("Prefabs/Tokens/Wall") as GameObject;

        GameObject parent = cubeHolder;
        // For a prefab holder whose name lacks "Cube", walls go under the last child whose name
        // contains "Cube", if there is one.
        if (!parent.name.Contains("Cube"))
        {
            for(int i = 0; i < cubeHolder.transform.childCount; i++)
            {
                GameObject child = cubeHolder.transform.GetChild(i).gameObject;
                if (child.name.Contains("Cube"))
                {
                    parent = child;
                }
            }
        }
        Debug.Log(parent.name);

        //それぞれの位置を出す
        float posW = (data.width / 2.0f)+(0.5f);
        float posH = (data.height / 2.0f)+(0.5f);
        float posD = (data.dipth / 2.0f)+(0.5f);

        //前の上のYの壁
        GameObject obj = Instantiate(prefab,new Vector3(0,posH,posD),Quaternion.identity);
        obj.name = "wall_top_front";
        obj.transform.localScale = new Vector3(data.width,1,1);
        obj.transform.SetParent(parent.transform, false);
        //奥の上のYの壁
        obj = Instantiate(prefab,new Vector3(0,posH,-posD),Quaternion.identity);
        obj.name = "wall_top_back";
        obj.transform.localScale = new Vector3(data.width,1,1);
        obj.transform.SetParent(parent.transform, false);
        //左の上のXの壁
        obj = Instantiate(prefab,new Vector3(-posW,posH,0),Quaternion.identity);
        obj.name = "wall_top_left";
        obj.transform.localScale = new Vector3(1,1,data.dipth);
        obj.transform.SetParent(parent.transform, false);
        //右の上のXの壁
        obj = Instantiate(prefab,new Vector3(posW,posH,0),Quaternion.identity);
        obj.name = "wall_top_right";
        obj.transform.localScale = new Vector3(1,1,data.dipth);
        obj.transform.SetParent(parent.transform, false);

        //左の手前の壁
        obj = Instantiate(prefab,new Vector3(-posW,0,posD),Quaternion.identity);
        obj.name = "wall_front_left";
        obj.transform.localScale = new Vector3(1,data.height,1);
        obj.transform.SetParent(parent.transform, false);
        //右の手前の壁
        obj = Instantiate(prefab,new Vector3(posW,0,posD),Quaternion.identity);
        obj.name = "wall_front_right";
        obj.transform.localScale = new Vector3(1,data.height,1);
        obj.transform.SetParent(parent.transform, false);
        //左の奥の壁
        obj = Instantiate(prefab,new Vector3(-posW,0,-posD),Quaternion.identity);
        obj.name = "wall_back_left";
        obj.transform.localScale = new Vector3(1,data.height,1);
        obj.transform.SetParent(parent.transform, false);
        //右の奥の壁
        obj = Instantiate(prefab,new Vector3(posW,0,-posD),Quaternion.identity);
        obj.name = "wall_back_right";
        obj.transform.localScale = new Vector3(1,data.height,1);
        obj.transform.SetParent(parent.transform, false);

        if (data.height > 1)
        {
            //前の下のYの壁
            obj = Instantiate(prefab,new Vector3(0,-posH,posD),Quaternion.identity);
            obj.name = "wall_botom_front";
            obj.transform.localScale = new Vector3(data.width,1,1);
            obj.transform.SetParent(parent.transform, false);
            //奥の下のYの壁
            obj = Instantiate(prefab,new Vector3(0,-posH,-posD),Quaternion.identity);
            obj.name = "wall_botom_back";
            obj.transform.localScale = new Vector3(data.width,1,1);
            obj.transform.SetParent(parent.transform, false);
            //左の下のXの壁
            obj = Instantiate(prefab,new Vector3(-posW,-posH,0),Quaternion.identity);
            obj.name = "wall_botom_left";
            obj.transform.localScale = new Vector3(1,1,data.dipth);
            obj.transform.SetParent(parent.transform, false);
            //右の下のXの壁
            obj = Instantiate(prefab,new Vector3(posW,-posH,0),Quaternion.identity);
            obj.name = "wall_botom_right";
            obj.transform.localScale = new Vector3(1,1,data.dipth);
            obj.transform.SetParent(parent.transform, false);
        }

    }

    /// <summary>
    /// Runs on every client after generation, or directly when offline or when cubes already exist;
    /// walls come first, then each Cube-tagged object is typed, stored and given triggers.
    /// </summary>
    [PunRPC]
    public void SetCubes()
    {
        CreateWall();

        //キューブ
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Cube");
        total = objs.Length;
        //キューブの生成ができるまでOK出さん
        StageScene stageScene = GameObject.FindGameObjectWithTag("GameController").GetComponent<StageScene>();

        //触れれないキューブ
        List<string> canttoughts = new List<string>(data.cantTouch.Split(','));
		//置けないキューブ
		List<string> cantdrops = new List<string>(data.cantDrop.Split(','));
		//スカルキューブ
		List<string> cantskulls = new List<string>(data.cantSkull.Split(','));
		//ヒントキューブ
		List<string> hints = new List<string>(data.hint.Split(','));

        foreach(GameObject obj in objs)
        {
            if(PhotonNetwork.inRoom)
            {
                // Clients holding received copies restore the "cube_w_h_d" name from instantiation
                // data, which the neighbour lookup depends on.
                if(!PhotonNetwork.isMasterClient && !isAlreadyCreatedCube) {
                    obj.name = (string)obj.GetComponent<PhotonView>().instantiationData[0];
                }
                if(stageScene !=null ) stageScene.network.photonObjs.Add(obj);
            }

            // Only generated cubes are moved under cubeHolder; adopted cubes keep their parent.
            if (!isAlreadyCreatedCube)
            {
                //親を取得
                obj.transform.SetParent(cubeHolder.transform);
            }

            Cube script = obj.GetComponent<Cube>();
            if (script != null)
            {
                int[] indexes = script.GetIndexesToName();
                int subname = GetIndexToName(indexes);

                //テスト用にエディタで作ったキューブ
                if(GameData.stage != null && GameData.stage.mission.Equals("out_content")) {
                    script.SetType(Cube.Type.nomal, string.Empty);
                }

                //触れないやつ
                if (canttoughts.Contains(subname.ToString()))
                {
                    script.SetType(Cube.Type.cantTouch,string.Empty);
                }

                //おけないやつ
                if (cantdrops.Contains(subname.ToString()))
                {
                    script.SetType(Cube.Type.cantDrop,data.cantDropMat);
                }

                //skullキューブ
                if (cantskulls.Contains(subname.ToString()))
                {
                    script.SetType(Cube.Type.skull,string.Empty);
                }

                //ヒントキューブ
                if (hints.Contains(subname.ToString()))
                {
                    script.SetType(Cube.Type.hint,string.Empty);
                }

                //置きキューブは地面消す時に使うので、数に入れない
                if (script.type == Cube.Type.cantDrop)
                {
                    total--;
                }

                //物理マテリアル切り替え
                script.ChangePhysicMaterial();

                //配列にいれる
                cubes[subname] = script;

                //置きキューブと触れないキューブにはコライダー無し
                if (script.type == Cube.Type.nomal)
                {
                    instantieTouchCollider(obj, indexes[0], indexes[1], indexes[2]);
                }
            }
        }
        
        // Neighbours are linked only after every script is stored, because the lookup searches the
        // cubes list.
        setAdjacent();
        // Rotation from data.euler is applied after walls and triggers are built in local space.
        cubeHolder.transform.localRotation = Quaternion.Euler(VectorBuilder.BuildV3(data.euler));
        
        isFinishCreateCube = true;
    }

    /// <summary>
    /// Flattens (w,h,d) as w + width*d + width*dipth*h; for width 3, dipth 4, indexes {1,1,2} give
    /// 1 + 3·2 + 12·1 = 19. Returns -1 for null, fewer than three values, or any value outside the
    /// grid.
    /// </summary>
    public int GetIndexToName(int[] indexes)
    {
        if(indexes == null || indexes.Length < 3)
        {
            return -1;
        }
        if (indexes[0] < 0 || indexes[0] >= data.width || indexes[1] < 0 || indexes[1] >= data.height || indexes[2] < 0 || indexes[2] >= data.dipth)
        {
            return -1;
        }

        return indexes[0] + data.width * indexes[2] + data.width * data.dipth * indexes[1];
    }

    /// <summary>
    /// Gives each stored cube up to six face neighbours by testing ±1 on each axis.
    /// </summary>
    void setAdjacent()
    {
        foreach(Cube cube in cubes)
        {
            if (cube == null) continue;

            int[] indexes = cube.GetIndexesToName();
            setAdjcentCube(cube, indexes[0] - 1, indexes[1], indexes[2]);
            setAdjcentCube(cube, indexes[0] + 1, indexes[1], indexes[2]);
            setAdjcentCube(cube, indexes[0], indexes[1] - 1, indexes[2]);
            setAdjcentCube(cube, indexes[0], indexes[1] + 1, indexes[2]);
            setAdjcentCube(cube, indexes[0], indexes[1], indexes[2] - 1);
            setAdjcentCube(cube, indexes[0], indexes[1], indexes[2] + 1);
        }
    }

    void setAdjcentCube(Cube cube, int w, int h, int d)
    {
        // Rejects coordinates outside the grid and interior cells, which are never created; in a
        // 3×3×3 block, neighbour (1,1,1) of cube (0,1,1) is skipped. For other cells the result of
        // the name lookup is added, null included when no cube has that name, such as a hidden
        // one.
        if (0 < h && h < data.height - 1 && 0 < d && d < data.dipth - 1 && 0 < w && w < data.width - 1 || h < 0 || d < 0 || w < 0 || h > data.height -1 || d > data.dipth -1 || w > data.width -1)
        { 
            return; 
        }
        cube.adjacentCube.Add(getCubeFromObjName("cube_" + w + "_" + h + "_" + d));
    }

    /// <summary>
    /// Linear scan of the cubes list by GameObject name; setAdjacent calls it up to six times per
    /// cube.
    /// </summary>
    private Cube getCubeFromObjName(string name)
    {
        foreach(Cube cube in cubes)
        {
            if (cube != null) { 
                if (cube.gameObject.name.Equals(name))
                {
                    return cube;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only for prefab stages: a listed name takes its size from PREFAB_CUBE_SIZES, e.g.
    /// "StageBarrel" gives 3,1,3, and any other prefab is set to 7×7×7.
    /// </summary>
    private void ChangeCubeSizeData()
    {
        if(data.prefabName.Length > 0) {
            for(int i = 0; i < PREFAB_CUBE_SIZES.Count; i++)
            {
                if (PREFAB_CUBE_SIZES.ContainsKey(data.prefabName))
                {
                    string[] sizes = PREFAB_CUBE_SIZES[data.prefabName].Split(',');
                    data.width = int.Parse(sizes[0]);
                    data.height = int.Parse(sizes[1]);
                    data.dipth = int.Parse(sizes[2]);
                }else {
                    data.width = 7;
                    data.height = 7;
                    data.dipth = 7;
                }
            }
        }
    }

    /// <summary>
    /// Writes back what the editor can change: euler from the holder's rotation, and cantDrop as
    /// the comma-joined indexes of cantDrop cubes in list order, e.g. "0,5,12", or empty when there
    /// are none; cantDropMat ends as the default material name of the last such cube.
    /// </summary>
    public CubeData GetData()
    {
        data.euler = VectorBuilder.ToString(cubeHolder.transform.localRotation.eulerAngles);

        //置けないキューブ取得
        List<string> subNames = new List<string>();
        foreach (Cube cube in cubes)
        {
            if (cube != null && cube.type == Cube.Type.cantDrop)
            {
                int index = GetIndexToName(cube.GetIndexesToName());
                subNames.Add(index.ToString());

                data.cantDropMat = cube.defaultMaterialName;
            }
        }
        if(subNames.Count > 0) {
            data.cantDrop = string.Join(",", subNames.ToArray());
        }else{
            data.cantDrop = string.Empty;
        }
        return data;
    }

    /// <summary>
    /// Acts only on prefab stages; after the base call, GetDataWithWait rebuilds sizes and cube
    /// data from the new holder a frame later.
    /// </summary>
    public override void ChangeModel(bool isChange=true)
    {
        if(data.prefabName.Length > 0)
        {
            base.ChangeModel(isChange);
            StartCoroutine(GetDataWithWait());
        }
    }

    /// <summary>
    /// Does nothing while the material cache is empty. The next material is chosen once, from the
    /// first cantDrop cube's default material, applied to every cantDrop cube, and the data is then
    /// rebuilt.
    /// </summary>
    public void CantDropCubesNextMaterial()
    {
        if(cubeMaterials.Count > 0) { 
            Material nextMat = null;
            foreach(Cube cube in cubes)
            {
                if(cube != null && cube.type == Cube.Type.cantDrop)
                {
                    if (nextMat == null)
                    {
                        nextMat = NextMaterial(cubeMaterials,cube.defaultMaterialName);
                        Debug.Log(nextMat.name);
                    }
                    cube.SetType(Cube.Type.cantDrop,nextMat.name);
                }
            }
            StartCoroutine(GetDataWithWait());
        }
    }

    /// <summary>
    /// Waits for end of frame, then finds the holder by TAG. Order matters: sizes from the prefab
    /// name, then GetData while cubes still holds the old scripts, then SetScripts clears the list
    /// and SetCubes refills it.
    /// </summary>
    private IEnumerator GetDataWithWait()
    {
        yield return new WaitForEndOfFrame();
        GameObject obj = GameObject.FindGameObjectWithTag(TAG);
        if(obj != null && data.prefabName.Length > 0){
            cubeHolder = obj;
            data.prefabName = cubeHolder.name.Split('(')[0];
            ChangeCubeSizeData();
            GetData();
            SetScripts();
            SetCubes();
        }
    }

    /// <summary>
    /// In the stage maker, existing trigger colliders are removed and none are added; in play, an
    /// existing trigger means the cube already has its edge triggers, so nothing is added.
    /// </summary>
    private void instantieTouchCollider(GameObject obj,int width,int height,int dipth)
    {
        //ステージエディタなら必要なし
        BoxCollider[] cols = obj.GetComponents<BoxCollider>();
        if (cols != null)
        {
            foreach (BoxCollider col in cols)
            {
                if (col.isTrigger)
                {
                    if (isStageMaker)
                    {
                        Destroy(col);
                    }else{
                        return;
                    }
                }
            }
        }
        if (isStageMaker)
        {
            return;
        }

        // Each trigger is a 0.2-thick bar just outside a cube edge, centred at 0.5 + 0.1 = 0.6 and
        // spanning 0.5 to 0.7. Only cubes on the block's outer edges get bars, one per edge they
        // lie on, so corner cube (0,0,0) gets three.
        float c_size = 0.2f;
        float c_pos = 0.5f + c_size / 2;
        //左と手前と下
        if(width == 0)
        {
            if(height == 0)
            {
                AddCollider(obj,new Vector3(c_size,c_size,1),new Vector3(-c_pos,-c_pos,0));
            }
            if(height == data.height-1)
            {
                AddCollider(obj,new Vector3(c_size,c_size,1),new Vector3(-c_pos,c_pos,0));
            }
            if(dipth == 0)
            {
                AddCollider(obj,new Vector3(c_size,1,c_size),new Vector3(-c_pos,0,-c_pos));
            }
            if(dipth == data.dipth-1)
            {
                AddCollider(obj,new Vector3(c_size,1,c_size),new Vector3(-c_pos,0,c_pos));
            }
        }
        if(height == 0)
        {
            if(dipth == 0)
            {
                AddCollider(obj,new Vector3(1,c_size,c_size),new Vector3(0,-c_pos,-c_pos));
            }
            if(dipth == data.dipth-1)
            {
                AddCollider(obj,new Vector3(1,c_size,c_size),new Vector3(0,-c_pos,c_pos));
            }
        }
        //右と奥と上
        if(width == data.width-1)
        {
            if(height == 0)
            {
                AddCollider(obj,new Vector3(c_size,c_size,1),new Vector3(c_pos,-c_pos,0));
            }
            if(height == data.height-1)
            {
                AddCollider(obj,new Vector3(c_size,c_size,1),new Vector3(c_pos,c_pos,0));
            }
            if(dipth == 0)
            {
                AddCollider(obj,new Vector3(c_size,1,c_size),new Vector3(c_pos,0,-c_pos));
            }
            if(dipth == data.dipth-1)
            {
                AddCollider(obj,new Vector3(c_size,1,c_size),new Vector3(c_pos,0,c_pos));
            }
        }
        if(height == data.height-1)
        {
            if(dipth == 0)
            {
                AddCollider(obj,new Vector3(1,c_size,c_size),new Vector3(0,c_pos,-c_pos));
            }
            if(dipth == data.dipth-1)
            {
                AddCollider(obj,new Vector3(1,c_size,c_size),new Vector3(0,c_pos,c_pos));
            }
        }
    }

    /// <summary>
    /// Adds a trigger-only BoxCollider of the given size and local centre to the cube.
    /// </summary>
    private void AddCollider(GameObject obj,Vector3 size,Vector3 center)
    {
        BoxCollider col = obj.AddComponent<BoxCollider>();
        col.isTrigger = true;
        col.size = size;
        col.center = center;
    }

    /// <summary>
    /// Shifts the main camera's local z by block size: largest side under 7 gives -5; largest 10 or
    /// more with every side at least 7 gives +10; otherwise largest 9 or more gives +5; largest 7
    /// or 8 leaves it. A 9×1×9 block has smallest 1, so it gets +5.
    /// </summary>
    private void CameraPositionSetting()
    {
        float largest = Mathf.Max(data.width, data.height, data.dipth);
        float smallest = Mathf.Min(data.width, data.height, data.dipth);
        if (largest < 7)
        {
            Camera.main.transform.localPosition += new Vector3(0, 0, -5);
        }else if (10 <= largest && 7 <= smallest){
            Camera.main.transform.localPosition += new Vector3(0, 0, 10);
        }else if (9 <= largest) {
            Camera.main.transform.localPosition += new Vector3(0, 0, 5);
        }
    }

    /// <summary>
    /// Calls Invalid on every cube script stored in the list.
    /// </summary>
    public void AllInvalid()
    {
        foreach (Cube cube in cubes)
        {
            if (cube != null)
            {
                cube.Invalid();
            }
        }
    }
}
