/*
 * Selects a placed model by touch, then moves or rotates it, or drops it onto a surface cube. The
 * stage's mission decides which layers count as models and which buttons are shown. On each single
 * touch, Update first tries TouchModel, and only when no model is under the ray does it call
 * TouchCube, which places the selected model on the touched cube. editModel holds the selected
 * model and editModelCube the cube highlighted with "ActiveTouch". Both are shared by the touch
 * handlers and the button handlers, which restore that cube's default material whenever the
 * highlight should go. Move and rotate step sizes cycle through fixed lists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModelEdit : MonoBehaviour
{
    [SerializeField] private StageMaker maker;

    [SerializeField] private Text modelMoveText;
    [SerializeField] private Text modelRotateText;

    [SerializeField] private Material modelSelectMaterial;
    [SerializeField] private Button changeTextureButton;
    [SerializeField] private Button changePoseButton;

    protected SingleTouch singleTouch = new SingleTouch();
    LayerMask touchModelMask;

    /// <summary>
    /// These are the step sizes the buttons cycle through. Both indices start at 0, so a move
    /// starts at 1 and a rotation at 15 degrees.
    /// </summary>
    readonly float[] modelMoves = { 1f, 0.5f, 0.1f };
    readonly float[] modelRotates = { 15f, 30f, 45f, 90f };

    int modelMoveIndex;
    int modelRotateIndex;

    float modelMove;
    float modelRotate;

    [HideInInspector] public GameObject editModel;
    GameObject editModelCube;

    private void Awake()
    {
        // This runs in Awake, so the labels show the first step sizes before any button is
        // pressed.
        modelMove = modelMoves[modelMoveIndex];
        modelRotate = modelRotates[modelRotateIndex];

        modelMoveText.text = modelMove.ToString();
        modelRotateText.text = modelRotate.ToString();
    }

    private void Start()
    {
        // For any other mission the mask stays at its default of no layers, so TouchModel's
        // raycast hits nothing and every touch goes to TouchCube.
        switch (GameData.stage.mission)
        {
            case "in_ball":
                touchModelMask = LayerMask.GetMask(new string[] { "Ball" });
                changePoseButton.gameObject.SetActive(false);
                break;
            case "out_content":
                touchModelMask = LayerMask.GetMask(new string[] { "Content" });
                changeTextureButton.gameObject.SetActive(false);
                break;
            case "target":
                touchModelMask = LayerMask.GetMask(new string[] { "Pingpong", "Target" });
                changePoseButton.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void Update()
    {
        if (MyTouch.IsSingleTouch())
        {
            if (EventSystem.current.currentSelectedGameObject != null) return;

            // TouchModel returns true when the touch landed on a model layer. In that case the
            // touch is not also used to place the model on a cube.
            if (!TouchModel())
            {
                TouchCube();
            }
        }
    }

    public void Set(bool active)
    {
        maker.isEditModel = active;
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Clears the selection and restores the highlighted cube's default material. editModelCube
    /// keeps its reference, so the next cube touch restores it again before highlighting another.
    /// </summary>
    private void DeselectedModel()
    {
        if (editModel != null)
        {
            Token token = editModel.GetComponent<Token>();
            if(token != null)
            {
                // Remove the highlight material, which selection adds as the second and last slot.
                // A figure model gets none, so its lone material is its own and stays.
                var materialCount = token.rend.materials.Length;                    
                if(materialCount > 1)
                {
                    // Reading renderer.materials creates instances: this destroys the highlight's
                    // and leaves the base material alone in the renderer.
                    Object.Destroy(token.rend.materials[materialCount - 1]);
                    token.rend.materials = new Material[] { token.rend.materials[0] };
                }               
            }

            editModel = null;
        }

        if (editModelCube != null)
        {
            var cube = editModelCube.GetComponent<Cube>();
            cube.ChangeMaterial(cube.defaultMaterialName);
        }
    }

    private void TouchCube()
    {
        // No placement happens while the stage is moving.
        if (maker.stage.isMove)
        {
            return;
        }

        singleTouch.Set();

        Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
        RaycastHit hit = new RaycastHit();

        if (singleTouch.Begin())
        {
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask))
            {
                GameObject hitObj = hit.collider.gameObject;

                // The previous cube loses its highlight even when no model is selected. In that
                // case the touched cube is neither recorded nor highlighted.
                if(editModelCube != null)
                {
                    var preCube = editModelCube.GetComponent<Cube>();
                    preCube.ChangeMaterial(preCube.defaultMaterialName);
                }                

                if (editModel != null)
                {
                    editModelCube = hitObj;

                    editModelCube.GetComponent<Cube>().ChangeMaterial("ActiveTouch");
                    // The model is moved onto the touched cube's outer face. SetOnTheCube also
                    // sets its rotation.
                    editModel.transform.localPosition = SetOnTheCube(hitObj);
                }
            }
        }
        else if (singleTouch.Move())
        {
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask))
            {
                GameObject hitObj = hit.collider.gameObject;

                // During a drag, the model only moves when the ray reaches a different cube, so it
                // follows the finger one cube at a time.
                if (editModelCube != hitObj)
                {
                    if (editModelCube != null)
                    {
                        var preCube = editModelCube.GetComponent<Cube>();
                        preCube.ChangeMaterial(preCube.defaultMaterialName);
                    }

                    if (editModel != null)
                    {
                        editModelCube = hitObj;

                        editModelCube.GetComponent<Cube>().ChangeMaterial("ActiveTouch");
                        editModel.transform.localPosition = SetOnTheCube(hitObj);
                    }
                }
            }
        }
        else if (singleTouch.Up())
        {

        }
    }

    private bool TouchModel()
    {
        singleTouch.Set();

        Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
        RaycastHit hit = new RaycastHit();

        if (singleTouch.Begin())
        {
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, touchModelMask))
            {
                GameObject hitObj = hit.collider.gameObject;
                // A hit on a child collider is walked up to the tagged model root. If no ancestor
                // is tagged, the touch still counts as consumed, but nothing is selected.
                hitObj = GetParentObject(hitObj);

                if (hitObj != null)
                {
                    // Touching a different model switches the selection. Touching the selected
                    // model again deselects it.
                    if (editModel != hitObj)
                    {
                        DeselectedModel();

                        editModel = hitObj;

                        // Models whose name contains any figure name get no highlight material.
                        // DeselectedModel then finds a single material and leaves it alone.
                        bool isExit = false;
                        foreach (string name in Const.FIGURE_NAMES)
                        {
                            if (hitObj.name.Contains(name))
                            {
                                isExit = true;
                            }
                        }

                        if (!isExit)
                        {
                            // Selectedのマテリアルを追加
                            Token token = editModel.GetComponent<Token>();

                            if (token != null)
                            {
                                // The highlight goes into a second material slot, which
                                // DeselectedModel removes by keeping only slot 0.
                                token.rend.materials = new Material[]
                                    { token.rend.materials[0], modelSelectMaterial };
                            }
                        }
                    }
                    else
                    {
                        DeselectedModel();
                    }
                }

                return true;
            }
        }
        else if (singleTouch.Move())
        {
            // A drag that stays over a model also counts as consumed, so the model is not dragged
            // across cubes.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, touchModelMask))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the local position that puts the model on the outside of the touched cube, and sets
    /// the model's rotation to face out of that side.
    /// </summary>
    private Vector3 SetOnTheCube(GameObject cubeObj)
    {
        Vector3 pos = editModel.transform.localPosition;

        float min = 0;
        float max = 0;
        float faceDistance = 0;

        // max is set only when one component is strictly the largest, and min only when one is
        // strictly the smallest. Otherwise each stays 0.
        if (pos.x > pos.y && pos.x > pos.z)
        {
            max = pos.x;
        }
        else if (pos.y > pos.x && pos.y > pos.z)
        {
            max = pos.y;
        }
        else if (pos.z > pos.x && pos.z > pos.y)
        {
            max = pos.z;
        }

        if (pos.x < pos.y && pos.x < pos.z)
        {
            min = pos.x;
        }
        else if (pos.y < pos.x && pos.y < pos.z)
        {
            min = pos.y;
        }
        else if (pos.z < pos.x && pos.z < pos.y)
        {
            min = pos.z;
        }

        // faceDistance is whichever reaches further from the origin, the largest component or the
        // negated smallest. For example, (0.2, 3.5, -1) gives 3.5, and (1, -4, 2) gives 4. The
        // model therefore keeps its current distance when it moves to another face.
        if (max < -min)
        {
            faceDistance = -min;
        }
        else
        {
            faceDistance = max;
        }

        var cubeData = GameData.stage.cube;

        Vector3 resultPosition = cubeObj.transform.localPosition;

        Cube cube = cubeObj.GetComponent<Cube>();

        // The outer faces are checked in the order +x, +y, +z, -x, -y, -z, and the first match
        // wins. An edge or corner cube therefore takes the earliest side listed. A cube on no
        // outer face, or an object without a Cube component, returns the cube's own position with
        // the rotation unchanged.
        if (cube != null)
        {
            int[] indexes = cube.GetIndexesToName();

            // A cube in the last column (index width - 1 or more) is on the +x side, so the
            // model's x is set to the face distance while y and z follow the cube.
            if (indexes[0] >= cubeData.width - 1)
            {
                resultPosition = new Vector3
                    (faceDistance, resultPosition.y, resultPosition.z);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 90));
            }
            else if (indexes[1] >= cubeData.height - 1)
            {
                resultPosition = new Vector3
                    (resultPosition.x, faceDistance, resultPosition.z);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            }
            else if (indexes[2] >= cubeData.dipth - 1)
            {
                resultPosition = new Vector3
                    (resultPosition.x, resultPosition.y, faceDistance);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(270, 0, 180));
            }
            else if (indexes[0] <= 0)
            {
                resultPosition = new Vector3
                    (-faceDistance, resultPosition.y, resultPosition.z);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 270));
            }
            else if (indexes[1] <= 0)
            {
                resultPosition = new Vector3
                    (resultPosition.x, -faceDistance, resultPosition.z);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 180));
            }
            else if (indexes[2] <= 0)
            {
                resultPosition = new Vector3
                    (resultPosition.x, resultPosition.y, -faceDistance);

                editModel.transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
            }
        }

        return resultPosition;
    }

    /// <summary>
    /// Walks up from obj to the first object, itself included, whose tag is a model tag, and
    /// returns null when the root is reached without one.
    /// </summary>
    private GameObject GetParentObject(GameObject obj)
    {
        if (Const.MODEL_TAG_NAMES.Contains(obj.tag))
        {
            return obj;
        }
        else
        {
            Transform parent = obj.transform.parent;
            GameObject parentObj = parent != null ? parent.gameObject : null;
            if (parentObj != null)
            {
                return GetParentObject(parentObj);
            }
            else
            {
                return null;
            }
        }
    }

    public void OnClickButton(string type)
    {
        switch (type)
        {
            case "DeleteAll":
                // Every object carrying any model tag is destroyed, whether or not it is selected.
                foreach (var tag in Const.MODEL_TAG_NAMES)
                {
                    var deleteModels = GameObject.FindGameObjectsWithTag(tag);

                    foreach(var deleteModel in deleteModels)
                    {
                        Destroy(deleteModel);
                    }
                }
                break;
            case "Delete":
                Destroy(editModel);
                break;
            case "ChangeTexture":
                if (editModel != null)
                {
                    var ball = editModel.GetComponent<BallToken>();
                    var creator = maker.creatorObj.GetComponent<BallCreator>();

                    if (ball != null && creator != null)
                    {
                        // The next material is chosen from BallCreator.materials by the name of
                        // the ball's current first material. Assigning rend.material replaces only
                        // that first slot.
                        Material material = creator.NextMaterial(BallCreator.materials, ball.rend.materials[0].name);

                        if (material != null)
                        {
                            Debug.Log("isSelect: " + material.name);
                            ball.rend.material = material;
                        }
                    }
                }
                break;
            
            case "AddModel":
            // Both cases call the mission's creator. The flag is true for "ChangeModel" and false
            // for "AddModel".
            case "ChangeModel":
                if (maker.creatorObj != null)
                {
                    switch (GameData.stage.mission)
                    {
                        case "in_ball":
                            var ballCreator = maker.creatorObj.GetComponent<BallCreator>();
                            ballCreator.ChangeModel(type.Contains("Change"));
                            break;
                        case "out_content":
                            var contentCreator = maker.creatorObj.GetComponent<ContentCreator>();
                            contentCreator.ChangeModel(type.Contains("Change"));
                            break;
                        case "target":
                            var charactorCreator = maker.creatorObj.GetComponent<CharactorCreator>();
                            charactorCreator.ChangeModel(type.Contains("Change"));
                            break;
                    }
                }
                break;

            // Sub-models exist only for the target mission. The other missions ignore this button.
            case "ChangeSubModel":
                if (maker.creatorObj != null)
                {
                    switch (GameData.stage.mission)
                    {
                        case "in_ball":
                            break;
                        case "out_content":
                            break;
                        case "target":
                            var creator = maker.creatorObj.GetComponent<TargetCreator>();
                            creator.ChangeModel(true);
                            break;
                    }
                }
                break;

            case "ChangeSubModelSize":
                if (maker.creatorObj != null)
                {
                    switch (GameData.stage.mission)
                    {
                        case "in_ball":
                            break;
                        case "out_content":
                            break;
                        case "target":
                            var creator = maker.creatorObj.GetComponent<TargetCreator>();
                            creator.ChangeSize();
                            break;
                    }
                }
                break;

            // Only the out_content mission has poses. The buttons setup hides the pose button for
            // in_ball and target.
            case "ChangePose":
                if (maker.creatorObj != null)
                {
                    switch (GameData.stage.mission)
                    {
                        case "in_ball":
                            break;
                        case "out_content":
                            var creator = maker.creatorObj.GetComponent<ContentCreator>();
                            creator.ChangePose();
                            break;
                        case "target":
                            break;
                    }
                }
                break;

            case "Close":
                // DeselectedModel already restores the cube's material, and this restores it once
                // more before the editor is switched off.
                DeselectedModel();

                if (editModelCube != null)
                {
                    var cube = editModelCube.GetComponent<Cube>();
                    cube.ChangeMaterial(cube.defaultMaterialName);
                }

                Set(false);
                break;
        }
    }

    public void OnClickChangeValueButton(string type)
    {
        switch (type)
        {
            case "Position":
                // The index wraps to the start, so the move size goes 1, 0.5, 0.1 and back to 1,
                // and the rotation goes 15, 30, 45, 90 and back to 15.
                modelMoveIndex++;
                if(modelMoveIndex >= modelMoves.Length)
                {
                    modelMoveIndex = 0;
                }

                modelMove = modelMoves[modelMoveIndex];

                modelMoveText.text = modelMove.ToString();
                break;
            case "Rotate":
                modelRotateIndex++;
                if (modelRotateIndex >= modelRotates.Length)
                {
                    modelRotateIndex = 0;
                }

                modelRotate = modelRotates[modelRotateIndex];

                modelRotateText.text = modelRotate.ToString();
                break;
        }
    }

    public void OnClickMoveButton(string type)
    {
        if (editModel != null)
        {
            // The model is leaving the cube it was placed on, so that cube's highlight is removed.
            if(editModelCube != null)
            {
                var cube = editModelCube.GetComponent<Cube>();
                cube.ChangeMaterial(cube.defaultMaterialName);
            }
            
            Vector3 v = Vector3.zero;

            switch (type)
            {
                case "X":
                    v.x = modelMove;
                    break;
                case "Y":
                    v.y = modelMove;
                    break;
                case "Z":
                    v.z = modelMove;
                    break;
                case "-X":
                    v.x = -modelMove;
                    break;
                case "-Y":
                    v.y = -modelMove;
                    break;
                case "-Z":
                    v.z = -modelMove;
                    break;
                default:
                    break;
            }

            // The move is along the model's own axes, so after a rotation "X" follows the model's
            // turned x axis.
            editModel.transform.Translate(v, Space.Self);
        }
    }

    public void OnClickRotateButton(string type)
    {
        if (editModel != null)
        {
            Vector3 v = Vector3.zero;

            switch (type)
            {
                case "X":
                    v.x = modelRotate;
                    break;
                case "Y":
                    v.y = modelRotate;
                    break;
                case "Z":
                    v.z = modelRotate;
                    break;
                case "-X":
                    v.x = -modelRotate;
                    break;
                case "-Y":
                    v.y = -modelRotate;
                    break;
                case "-Z":
                    v.z = -modelRotate;
                    break;
                default:
                    break;
            }

            // The angles are applied in degrees about the model's own axes. An unknown button name
            // gives a zero rotation.
            editModel.transform.Rotate(v, Space.Self);
        }
    }
}
