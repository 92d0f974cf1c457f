/*
 * Builds a stage's targets as soon as it starts, without waiting for the cube. Init loads one
 * prefab per entry of GameData.stage.targets, and Create instantiates each under parentObj with a
 * TargetToken. In play, each target gets its index as a name suffix, and two specific models get
 * an extra behaviour. In the stage maker, ChangeModel refreshes datas from the scene at the end of
 * the frame, and ChangeSize passes the call on to each TargetToken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TargetCreator : Creator<TargetData> {

    public const string DIR = "Prefabs/TargetItems/";
    public const string TAG = "Target";

    protected override void Awake() {
        base.Awake();
    }

	// Use this for initialization
	void Start () {
        Init();
        Create();
	}

    protected void Init() {
        InitVirtual(TAG, DIR);
        if (GameData.stage != null && GameData.stage.targets != null) {
            objs = new List<GameObject>();
            datas = GameData.stage.targets;
            foreach (TargetData data in datas) {
                objs.Add(Resources.Load(DIR + data.model) as GameObject);
            }
        }
    }

    void Create() {
        for (int i = 0; i < objs.Count; i++) {
            GameObject obj = objs[i];
            TargetData data = datas[i];
            // Position and rotation are parsed from the target's comma-separated text.
            obj = Instantiate(obj, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)));

            if (obj != null) {
                obj.name = obj.name.Split('(')[0];
                obj.transform.SetParent(parentObj.transform, false);
                TargetToken token = obj.AddComponent<TargetToken>();
                token.data = data;
                if (!isStageMaker) {
                    obj.name += i;
                    // Model names are matched exactly and with case; any other model gets no extra
                    // component.
                    if (data.model.Equals("Truck")) {
                        obj.AddComponent<Truck>();
                    }
                    if (data.model.Equals("IceFloeTarget")) {
                        obj.AddComponent<IceFloeTarget>();
                    }
                }
            }
            // Replaces the prefab in objs with its instance, so objs ends up holding the scene
            // objects.
            objs[i] = obj;
        }
    }

    /// <summary>
    /// Gathers the data from every object tagged Target and adds a TargetToken where one is
    /// missing; the order is whatever FindGameObjectsWithTag returns.
    /// </summary>
    public static List<TargetData> GetDatas() {
        List<TargetData> datas = new List<TargetData>();
        GameObject[] tokens = GameObject.FindGameObjectsWithTag(TAG);
        foreach (GameObject token in tokens) {
            TargetToken target = token.GetComponent<TargetToken>();
            if (target == null) {
                target = token.AddComponent<TargetToken>();
            }
            target.SetObjectData();
            datas.Add(target.data);
        }
        return datas;
    }

    public override void ChangeModel(bool isChange = true) {
        base.ChangeModel(isChange);
        // datas is refreshed at the end of the current frame rather than straight after
        // base.ChangeModel returns.
        StartCoroutine(GetDataWithWait());
    }

    IEnumerator GetDataWithWait() {
        yield return new WaitForEndOfFrame();
        datas = GetDatas();
    }

    /// <summary>
    /// Objects tagged Target without a TargetToken are skipped here, whereas GetDatas adds one.
    /// </summary>
    public void ChangeSize() {
        GameObject[] tokens = GameObject.FindGameObjectsWithTag(TAG);
        foreach (GameObject token in tokens) {
            TargetToken target = token.GetComponent<TargetToken>();
            if (target != null) {
                target.ChangeSize();
            }
        }
    }
}
