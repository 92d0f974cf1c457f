/*
 * Places the stage's content objects from GameData.stage.contents once the cube grid is ready, and
 * collects them back into data. Init builds objs as prefabs matched to datas by index. Create
 * instantiates each into parentObj with a ContentToken. ChangePose restarts the motion on every
 * tagged content object. ChangeModel defers rereading datas until the replaced objects are gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContentCreator : Creator<ContentData>
{
    public const string DIR = "Prefabs/Contents/";
    public const string TAG = "Content";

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
        if (GameData.stage != null && GameData.stage.contents != null)
        {
            objs = new List<GameObject>();
            datas = GameData.stage.contents;

            foreach (var data in datas)
            {
                objs.Add(Resources.Load(DIR + data.model) as GameObject);
            }
        }
    }

    void Create()
    {
        for (var i = 0; i < objs.Count; i++)
        {
            var obj = objs[i];
            var data = datas[i];
            // Unlike the other creators, a missing prefab is checked before Instantiate; its slot
            // in objs simply stays null.
            if (obj != null)
            {
                obj = Instantiate(obj, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)));
                obj.name = obj.name.Split('(')[0];
                obj.transform.SetParent(parentObj.transform, false);
                ContentToken content = obj.AddComponent<ContentToken>();
                content.data = data;

                if (isStageMaker)
                {
                    content.rigid.isKinematic = true;
                }
                else
                {
                    // Play mode gives each instance an index suffix and the Content behaviour; the
                    // stage maker keeps it kinematic.
                    obj.name = obj.name + i;
                    content.rigid.isKinematic = false;
                    obj.AddComponent<Content>();
                }
            }
            objs[i] = obj;
        }
    }
    /// <summary>
    /// Builds the list from the live scene, not from datas, adding a ContentToken to any tagged
    /// object without one.
    /// </summary>
    public static List<ContentData> GetDatas()
    {
        var datas = new List<ContentData>();

        var contents = GameObject.FindGameObjectsWithTag(TAG);
        foreach (var content in contents)
        {
            var ctr = content.GetComponent<ContentToken>();
            if (ctr == null)
            {
                ctr = content.AddComponent<ContentToken>();
            }
            ctr.SetObjectData();
            datas.Add(ctr.data);
        }

        return datas;
    }

    public override void ChangeModel(bool isChange = true)
    {
        base.ChangeModel(isChange);
        StartCoroutine(GetDataWithWait());
    }

    /// <summary>
    /// tagName comes from InitVirtual, so this finds nothing until Init has run; objects without a
    /// ContentToken are skipped.
    /// </summary>
    public void ChangePose()
    {
        var contents = GameObject.FindGameObjectsWithTag(tagName);
        foreach (var content in contents)
        {
            var token = content.GetComponent<ContentToken>();
            if (token != null)
            {
                // Each token gets its own coroutine, always started with -1.
                StartCoroutine(token.ChangeMotion(-1));
            }
        }
    }

    IEnumerator GetDataWithWait()
    {
        yield return new WaitForEndOfFrame();
        datas = GetDatas();
    }
}
