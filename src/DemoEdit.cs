/*
 * Edits the stage's demo, an ordered list of steps that each hold a key, a value, a time and a
 * delay, and plays it back. Set(true) binds datas to the stage's demo list, and index selects the
 * current step, with -1 meaning none. The button handlers move, add, edit and remove steps. While
 * tracing is on, Update feeds touches to TouchCube, which gathers a cube path in touchCubes. Save
 * turns that path into an "enclose" value, or stores the stage's current rotation for a "rotate"
 * step. Enclose and RotateCube replay one step, either at once or over its time, and Auto chains
 * them for every step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DemoEdit : MonoBehaviour
{
    public List<DemoData> datas;
    [SerializeField] private StageMaker maker;
    [SerializeField] private Stage stage;

    [SerializeField] private GameObject windowObj;
    [SerializeField] private GameObject topObj;
    [SerializeField] private GameObject editObj;
    [SerializeField] private GameObject rotateCanvasObj;

    [SerializeField] private Text dataText;
    [SerializeField] private Text data2Text;
    [SerializeField] private Text editDataText;
    [SerializeField] private InputField editTimeField;
    [SerializeField] private InputField editDelayField;
    [SerializeField] private Dropdown editTypeDD;

    SingleTouch singleTouch = new SingleTouch();
    public List<Cube> touchCubes = new List<Cube>();

    private Cube firstTouchCube;
    private Cube lastTouchCube;

    private int index = -1;
    private Vector3 lastCubeAngle = Vector3.zero;

    bool isTouchCube;
    bool isRotateCube;
    bool isAdd;

    private void Start()
    {
        editTypeDD.AddOptions(new List<string>(Const.DEMO_TYPE_NAMES.Values));

        // The dropdown list is sized to 110 units per option and capped at 1000, so 3 options give
        // 330 and 12 options give 1000 rather than 1320.
        editTypeDD.template.sizeDelta = new Vector2(0, Mathf.Min(editTypeDD.options.Count * 110, 1000));

        // Picking option 0 turns cube tracing on and option 1 turns it off. Any other option
        // leaves the flag as it was.
        editTypeDD.onValueChanged.AddListener(delegate (int id)
        {
            switch (id)
            {
                case 0:
                    isTouchCube = true;
                    break;
                case 1:
                    isTouchCube = false;
                    break;
                default:
                    break;
            }
        });
    }

    private void Update()
    {
        if (MyTouch.IsSingleTouch())
        {
            // While a UI element holds the selection, touches go to it and not to the cubes.
            if (EventSystem.current.currentSelectedGameObject != null) return;

            if (isTouchCube)
            {
                TouchCube();
            }
            else if (isRotateCube)
            {

            }
        }
    }

    public void Set(bool active)
    {
        maker.isEditDemo = active;
        gameObject.SetActive(active);
        rotateCanvasObj.SetActive(active);

        if (active)
        {
            // This assigns the list by reference, so Add, Remove, AllRemove and Save change the
            // stage's demos directly.
            datas = GameData.stage.demos;
            Reset();
            SetData();
        }
        else
        {
            isTouchCube = false;
            stage.canMove = true;
        }
    }

    private void TouchCube()
    {
        // Set must run before Begin, Move or Up so that each frame reads the current touch.
        singleTouch.Set();

        Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
        RaycastHit hit = new RaycastHit();

        if (singleTouch.Begin())
        {
            List<Cube> storedCubes = new List<Cube>();

            // If a step is selected and it is an enclose step, collect its stored cubes. They are
            // cleared when a new trace starts, so the old path does not stay lit.
            if (index >= 0 && datas[index].key.Equals("enclose"))
            {
                foreach(var id in DemoData.SplitAndParse(datas[index].value))
                {
                    if(id < maker.cubeCreator.cubes.Count)
                    {
                        var cube = maker.cubeCreator.cubes[id];
                        if(cube != null)
                        {
                            storedCubes.Add(cube);
                        }
                    }
                }
            }

            // Both ends are cleared first, so a touch that misses or is rejected below leaves
            // firstTouchCube null, and Move then ignores the drag.
            firstTouchCube = null;
            lastTouchCube = null;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask))
            {
                GameObject hitObj = hit.collider.gameObject;
                Cube hitCube = hitObj.GetComponent<Cube>();

                // Once a trace exists, it can only be continued from a cube whose state is normal.
                if (hitCube.cubeState != Cube.CubeState.nomal && touchCubes.Count > 0) return;
                if (hitCube.type != Cube.Type.nomal) return;

                firstTouchCube = hitCube;
                lastTouchCube = hitCube;

                // A touch that begins while cubes are already traced extends the path. Only a
                // fresh trace clears the stored path and marks its first cube as the start.
                if(touchCubes.Count > 0)
                {
                    lastTouchCube.Active(Cube.ActiveState.nomal);
                }
                else
                {
                    foreach (var cube in storedCubes)
                    {
                        if (cube != null)
                        {
                            cube.Invalid();
                        }
                    }

                    lastTouchCube.Active(Cube.ActiveState.start);
                }

                touchCubes.Add(lastTouchCube);
            }
        }
        else if (singleTouch.Move())
        {
            if (firstTouchCube != null && Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask))
            {
                GameObject hitObj = hit.collider.gameObject;
                Cube hitCube = hitObj.GetComponent<Cube>();

                if (hitCube.cubeState != Cube.CubeState.nomal) return;
                if (hitCube.type != Cube.Type.nomal) return;

                // Staying over the same cube across frames adds it only once.
                if (lastTouchCube == hitCube) return;

                lastTouchCube = hitCube;

                // Moving back onto the first cube closes the loop without adding the start a
                // second time. For example, tracing A, B, C, D and back to A leaves [A, B, C, D].
                if (firstTouchCube != lastTouchCube)
                {
                    lastTouchCube.Active(Cube.ActiveState.nomal);
                    touchCubes.Add(lastTouchCube);
                }
            }
        }
        else if (singleTouch.Up() && firstTouchCube == lastTouchCube && touchCubes.Count > 3)
        {
            Debug.Log("成功");
        }
    }

    public void OnClickButton(string type)
    {
        switch (type)
        {
            case "Auto":
                StartCoroutine(Auto());
                break;
            case "Next":
                if (datas.Count == 0) return;

                // Stepping past the last step resets to no selection, and SetData then shows
                // nothing. With 3 steps, Next from index 2 clears the view, and the next press
                // shows step 1.
                index++;
                if (index >= datas.Count)
                {
                    Reset();
                }
                SetData();
                break;
            case "Add":
                isAdd = true;

                // This is a placeholder rotate step with time 1 and delay 0. isAdd marks it so
                // that EditCancel can remove it again.
                datas.Add(new DemoData("rotate", string.Empty, 1f, 0f));

                topObj.SetActive(false);
                editObj.SetActive(true);

                isTouchCube = (editTypeDD.value == 0);

                // Auto(true) applies every earlier step at once and leaves index on this new step,
                // so the edit starts from the stage state before it.
                StartCoroutine(Auto(true));
                break;
            case "Edit":
                topObj.SetActive(false);
                editObj.SetActive(true);

                isTouchCube = (editTypeDD.value == 0);
                break;
            case "Remove":
                // With index at -1 no step is selected, so there is nothing to remove.
                if (index < 0) return;

                datas.RemoveAt(index);

                // After a removal the selection moves back onto the last remaining step. For
                // example, removing index 2 of 3 leaves index 1. An emptied list gives -1, and
                // SetData then does nothing.
                if(index >= datas.Count)
                {
                    index = datas.Count - 1;
                }
                SetData();
                break;
            case "AllRemove":
                datas.Clear();
                Reset();
                break;
            case "EditConfirm":
                // Save must run while isAdd and the traced cubes are still in place, because it
                // reads touchCubes.
                Save();

                isAdd = false;
                isTouchCube = false;

                topObj.SetActive(true);
                editObj.SetActive(false);

                SetData();
                break;
            case "EditCancel":

                // The placeholder added by "Add" sits at index, so removing it there and stepping
                // back returns the selection to the step before it.
                if(isAdd)
                {
                    datas.RemoveAt(index);
                    index--;
                }

                isAdd = false;
                isTouchCube = false;

                topObj.SetActive(true);
                editObj.SetActive(false);

                // This switches off the cubes of the abandoned trace, so that only stored paths
                // remain lit.
                foreach (var cube in touchCubes)
                {
                    if (cube != null)
                    {
                        cube.Invalid();
                    }
                }
                touchCubes.Clear();

                SetData();
                break;
            case "ResetRotate":
                // lastCubeAngle holds the angle of the last rotate step shown or played.
                stage.gameObject.transform.localRotation = Quaternion.Euler(lastCubeAngle);
                break;  
            case "Close":
                Set(false);
                break;
        }
    }

    /// <summary>
    /// Returns to the state with no step selected: texts are emptied, the trace is dropped, the
    /// stage rotation is back to identity and every cube is switched off.
    /// </summary>
    private void Reset()
    {
        index = -1;

        dataText.text = string.Empty;
        editDataText.text = string.Empty;
        data2Text.text = string.Empty;
        touchCubes.Clear();
        lastCubeAngle = Vector3.zero;

        stage.gameObject.transform.localRotation = Quaternion.identity;
        maker.cubeCreator.AllInvalid();
    }

    /// <summary>
    /// With isMove false, only the texts and edit fields are refreshed and the step is not
    /// replayed. Auto uses this after its playback.
    /// </summary>
    private void SetData(bool isMove = true)
    {
        if (index < 0) return;

        if (index < datas.Count)
        {
            DemoData data = datas[index];
            
            // The edit panel shows only the step number, while the main text also carries the type
            // name.
            string text = "工程番号：" + (index + 1) + "　操作内容：";
            editDataText.text = text;

            text += Const.DEMO_TYPE_NAMES[data.key];
            dataText.text = text;

            text = "時間：" + data.time.ToString() + "　遅延：" + data.delay.ToString();
            data2Text.text = text;

            // The dropdown position is the key's place in DEMO_TYPE_NAMES.Keys. Save maps it back
            // the same way, and the options come from Values, so this relies on Keys and Values
            // being listed in the same order.
            editTypeDD.value = new List<string>(Const.DEMO_TYPE_NAMES.Keys).IndexOf(data.key);

            editTimeField.text = data.time.ToString();
            editDelayField.text = data.delay.ToString();

            if(isMove)
            {
                switch (data.key)
                {
                    case "enclose":
                        StartCoroutine(Enclose(data));
                        break;
                    case "rotate":
                        StartCoroutine(RotateCube(data));
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void Save()
    {
        float time, delay;
        // データチェック: a step is selected and the time and delay fields hold numbers; else the
        // step is left as it was.
        if(index >= 0 && index < datas.Count && float.TryParse(editTimeField.text, out time) && float.TryParse(editDelayField.text, out delay))
        {
            // An enclose step confirmed without a new trace keeps its stored path.
            bool keepPath = touchCubes.Count == 0 && datas[index].key.Equals("enclose");

            datas[index].key = new List<string>(Const.DEMO_TYPE_NAMES.Keys)[editTypeDD.value];
            datas[index].time = time;
            datas[index].delay = delay;
            switch (datas[index].key)
            {
                case "enclose":
                    if (keepPath) break;

                    // The path is stored in tracing order as comma-separated cube indices from
                    // cubeCreator, which Enclose and TouchCube read back with SplitAndParse.
                    string[] cubeIds = new string[touchCubes.Count];

                    for (int i = 0; i < touchCubes.Count; i++)
                    {
                        var cube = touchCubes[i];
                        cubeIds[i] = maker.cubeCreator.GetIndexToName(cube.GetIndexesToName()).ToString();
                    }

                    datas[index].value = string.Join(",", cubeIds);
                    break;
                case "rotate":
                    // The rotation built with the rotate buttons is stored as the stage's local
                    // Euler angles.
                    datas[index].value = VectorBuilder.ToString(stage.gameObject.transform.localRotation.eulerAngles);
                    break;
                default:
                    break;
            }

            GameData.stage.demos = datas;
        }

        // The trace is dropped even when the checks above fail.
        touchCubes.Clear();
    }

    private IEnumerator Enclose(DemoData data, bool isAnim = false)
    {
        if(isAnim)
        {
            yield return new WaitForSeconds(data.delay);
        }

        // Each listed cube is lit in order. Indices at or past the cube count are skipped without
        // taking any of the step's time.
        int[] ids = DemoData.SplitAndParse(data.value);

        for (int i = 0; i < ids.Length; i++)
        {
            int id = ids[i];

            if (id < maker.cubeCreator.cubes.Count)
            {
                var cube = maker.cubeCreator.cubes[id];
                if (cube != null)
                {
                    cube.Active(Cube.ActiveState.nomal);
                }

                if(isAnim)
                {
                    // The step's time is spread evenly over its cubes. For example, a time of 2
                    // with 4 cubes waits 0.5 between each.
                    yield return new WaitForSeconds(data.time / ids.Length);
                }
            }
        }

        yield return null;
    }

    private IEnumerator RotateCube(DemoData data, bool isAnim = false)
    {
        // The angle is recorded before any wait, so ResetRotate can return to it even while
        // playback is running.
        lastCubeAngle = VectorBuilder.BuildV3(data.value);

        if(isAnim)
        {
            yield return new WaitForSeconds(data.delay);

            iTween.RotateTo(stage.gameObject, iTween.Hash(
                "rotation", lastCubeAngle,
                "time", data.time,
                "isLocal", true,
                "easeType", iTween.EaseType.linear));

            // Waiting for the tween's full time keeps Auto from starting the next step before this
            // rotation ends.
            yield return new WaitForSeconds(data.time);
        }
        else
        {
            stage.gameObject.transform.localRotation = Quaternion.Euler(lastCubeAngle);
        }

        yield return null;
    }

    private IEnumerator Auto(bool isAdd = false)
    {
        windowObj.SetActive(false);

        Reset();
        // Steps from 0 up to index are played. When adding, the count is lowered by one, so the
        // new placeholder is not played.
        index = datas.Count;

        if (isAdd)
        {
            index--;
        }
         
        for (int i = 0; i < index; i++)
        {
            DemoData data = datas[i];

            switch (data.key)
            {
                case "enclose":
                    // Passing !isAdd means the steps are animated during a normal playback and
                    // applied instantly when preparing an added step.
                    yield return StartCoroutine(Enclose(data, !isAdd));
                    break;
                case "rotate":
                    yield return StartCoroutine(RotateCube(data, !isAdd));
                    break;
                default:
                    break;

            }
        }

        // After a normal playback the stage is shown for one second and then reset, which leaves
        // index at -1. When adding, index stays on the new step for SetData.
        if(!isAdd)
        {
            yield return new WaitForSeconds(1f);
            Reset();
        }
        
        windowObj.SetActive(true);

        SetData(false);
    }

    public void OnClickRotateButton(string type)
    {
        Vector3 v = Vector3.zero;

        switch (type)
        {
            case "L":
                v = Vector3.forward;
                break;
            case "LF":
                v = Vector3.forward + Vector3.right;
                break;
            case "F":
                v = Vector3.right;
                break;
            case "RF":
                v = Vector3.back + Vector3.right;
                break;
            case "R":
                v = Vector3.back;
                break;
            case "RB":
                v = Vector3.back + Vector3.left;
                break;
            case "B":
                v = Vector3.left;
                break;
            case "LB":
                v = Vector3.forward + Vector3.left;
                break;
            case "U":
                v = Vector3.up;
                break;
            case "D":
                v = Vector3.down;
                break;
            default:
                break;
        }

        // Multiplying on the left turns the stage 15 degrees about a world-space axis, whatever
        // its current orientation.
        stage.gameObject.transform.rotation = Quaternion.AngleAxis(15f, v) * stage.gameObject.transform.rotation;
    }
}
