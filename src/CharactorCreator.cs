/*
 * Spawns the stage's characters from GameData.stage.charactors after the cubes exist, and can read
 * the current characters back into data. Init pairs each data entry with a prefab in objs by
 * index. Create replaces each prefab with a parented instance carrying a CharactorToken. In play
 * mode it also adds one of two movement components, chosen by model. ChangeModel swaps models
 * through the base class, then refreshes datas a frame later.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class CharactorCreator : Creator<CharactorData>
{
    public const string DIR = "Prefabs/Tokens/Charactors/";
    public const string TAG = "Charactor";

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        Init();
        StartCoroutine(StartAfterCubeCreated(() => {
            Create();
        }));
    }

    void Init()
    {
        InitVirtual(TAG, DIR);
        if (GameData.stage != null && GameData.stage.charactors != null)
        {
            objs = new List<GameObject>();
            datas = GameData.stage.charactors;

            foreach (var data in datas)
            {
                // The resource path uses the result of MoveStageObject.getName rather than the raw
                // model string.
                objs.Add(Resources.Load(DIR + MoveStageObject.getName(data.model)) as GameObject);
            }
        }
    }

    void Create()
    {
        for (var i = 0; i < objs.Count; i++)
        {
            var obj = objs[i];
            var data = datas[i];
            obj = Instantiate(obj, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)));

            if (obj != null)
            {
                obj.name = obj.name.Split('(')[0];
                obj.transform.SetParent(parentObj.transform, false);
                CharactorToken charactor = obj.AddComponent<CharactorToken>();
                charactor.data = data;

                if (isStageMaker)
                {
                    charactor.rigid.isKinematic = true;
                }
                else
                {
                    // Appending the index keeps names distinct when the same model appears twice,
                    // e.g. two entries at indices 0 and 3 become name0 and name3.
                    obj.name = obj.name + i;
                    charactor.rigid.isKinematic = false;

                    // Only the DogShibaRasen model gets Charactor2 with gravity; every other model
                    // gets Charactor with gravity turned off.
                    if (new List<string>() { "DogShibaRasen" }.Contains(data.model))
                    {
                        obj.AddComponent<Charactor2>();
                        charactor.rigid.useGravity = true;   // Charactor2 needs gravity
                    }
                    else
                    {
                        obj.AddComponent<Charactor>();
                        charactor.rigid.useGravity = false;
                    }
                }
            }
            objs[i] = obj;
        }
    }
    /// <summary>
    /// Every object tagged Charactor is included, adding a token where one is missing;
    /// SetObjectData is called before its data is read so the list matches the scene.
    /// </summary>
    public static List<CharactorData> GetDatas()
    {
        var datas = new List<CharactorData>();
        var charactors = GameObject.FindGameObjectsWithTag(TAG);
        foreach (var charactor in charactors)
        {
            var token = charactor.GetComponent<CharactorToken>();
            if (token == null)
            {
                token = charactor.AddComponent<CharactorToken>();
            }
            token.SetObjectData();
            datas.Add(token.data);
        }
        return datas;
    }   

    public override void ChangeModel(bool isChange = true)
    {
        base.ChangeModel(isChange);
        StartCoroutine(GetDataWithWait());
    }
    /// <summary>
    /// Waits for the end of the frame so objects destroyed by the base ChangeModel no longer turn
    /// up in the tag search.
    /// </summary>
    IEnumerator GetDataWithWait()
    {
        yield return new WaitForEndOfFrame();
        datas = GetDatas();
    }
}
