/*
 * Builds a stage's items locally. Init loads one prefab per entry of GameData.stage.items. Once
 * the cube has been created, Create instantiates each item at its saved position and rotation
 * under parentObj and attaches an ItemToken holding its data. Items are kinematic in the stage
 * maker and receive the Item behaviour only in play, and GetDatas reads item data back from every
 * tagged object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemCreator : Creator<ItemData> {

    public const string DIR = "Prefabs/Tokens/Items/";
    public const string TAG = "Item";

    protected override void Awake() {
        base.Awake();
    }

    void Start() {
        Init();
        // Creation waits until the cube exists, the same as for enemies.
        StartCoroutine(StartAfterCubeCreated(() => {
            Create();
        }));
    }

    void Init() {
        InitVirtual(TAG, DIR);
        if (GameData.stage != null && GameData.stage.items != null) {
            objs = new List<GameObject>();
            datas = GameData.stage.items;
            foreach (ItemData data in datas) {
                // The model name is used directly as the prefab path under DIR, without going
                // through MoveStageObject.getName as enemies do.
                objs.Add(Resources.Load(DIR + data.model) as GameObject);
            }
        }
    }

    void Create() {
        for (int i = 0; i < objs.Count; i++) {
            GameObject obj = objs[i];
            ItemData data = datas[i];
            // Position and rotation are parsed from the item's comma-separated text.
            obj = Instantiate(obj, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)));

            if (obj != null) {
                // Strips the "(Clone)" suffix, then parents with worldPositionStays false, so the
                // saved position is used as a local offset.
                obj.name = obj.name.Split('(')[0];
                obj.transform.SetParent(parentObj.transform, false);
                ItemToken token = obj.AddComponent<ItemToken>();
                token.data = data;
                if (isStageMaker) {
                    token.rigid.isKinematic = true;
                } else {
                    // Appends the index so that items of the same model get distinct names in
                    // play, e.g. the entry at index 1 gets "1" added.
                    obj.name += i;
                    token.rigid.isKinematic = false;
                    obj.AddComponent<Item>();
                }
            }
        }
    }

    /// <summary>
    /// Gathers the data from every object tagged Item and adds an ItemToken where one is missing;
    /// the order is whatever FindGameObjectsWithTag returns.
    /// </summary>
    public static List<ItemData> GetDatas() {
        List<ItemData> datas = new List<ItemData>();
        GameObject[] tokens = GameObject.FindGameObjectsWithTag(TAG);
        foreach (GameObject token in tokens) {
            ItemToken item = token.GetComponent<ItemToken>();
            if (item == null) {
                item = token.AddComponent<ItemToken>();
            }
            item.SetObjectData();
            datas.Add(item.data);
        }
        return datas;
    }
}
