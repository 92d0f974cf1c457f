/*
 * Builds the stage's balls from GameData.stage.balls once the cube grid is finished, and reads
 * them back from the scene. Init loads one prefab per data entry into objs, parallel by index to
 * datas. It also loads a shared material table. Create then swaps each prefab entry for its
 * instance, and ChangeModel rebuilds datas from every object tagged Ball.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class BallCreator : Creator<BallData>
{
    public static readonly List<string> CHANGE_MATERIAL_MODELS = new List<string>() { "Billiard", "Bowling" };
    public const string DIR = "Prefabs/Balls/";
    public const string TAG = "Ball";

    /// <summary>
    /// Static, so it is filled once and shared by every BallCreator; keys are material names under
    /// Resources/Materials/Ball, so a repeated name makes Add throw.
    /// </summary>
    public static Dictionary<string, Material> materials;
    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        Init();
        // Create is held back until the base coroutine sees the cube flag set.
        StartCoroutine(StartAfterCubeCreated(() => {
            Create();
        }));
    }

    void Init()
    {
        InitVirtual(TAG, DIR);
        if (GameData.stage != null && GameData.stage.balls != null)
        {
            objs = new List<GameObject>();
            datas = GameData.stage.balls;

            foreach (var data in datas)
            {
                // Index i of objs is the prefab for index i of datas, which Create relies on when
                // pairing them.
                objs.Add(Resources.Load(DIR + data.model) as GameObject);
            }
        }
    
        if (materials == null)
        {
            materials = new Dictionary<string, Material>();
            Material[] mats = Resources.LoadAll<Material>("Materials/Ball");
            foreach (var mat in mats)
            {
                materials.Add(mat.name, mat);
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
                // Drops the "(Clone)" suffix Instantiate appends, so "Bowling(Clone)" becomes
                // "Bowling".
                obj.name = obj.name.Split('(')[0];
                obj.transform.SetParent(parentObj.transform, false);
                var ball = obj.AddComponent<BallToken>();
                ball.data = data;

                // In the stage maker balls are frozen in place for editing; in play each gets an
                // indexed name such as Bowling0 and the Ball behaviour.
                if (isStageMaker)
                {
                    ball.rigid.isKinematic = true;
                }
                else
                {
                    obj.name = obj.name + i;
                    ball.rigid.isKinematic = false;
                    obj.AddComponent<Ball>();
                }
            }
            objs[i] = obj;
        }
    }
    public static List<BallData> GetDatas()
    {
        var datas = new List<BallData>();
        var balls = GameObject.FindGameObjectsWithTag(TAG);
        foreach (var ball in balls)
        {
            var token = ball.GetComponent<BallToken>();
            if (token == null)
            {
                token = ball.AddComponent<BallToken>();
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
    /// Destroy in the base ChangeModel only takes effect after the frame's updates, so reading the
    /// tags immediately would still return the replaced objects.
    /// </summary>
    IEnumerator GetDataWithWait()
    {
        yield return new WaitForEndOfFrame();
        datas = GetDatas();
    }
}
