/*
 * Spawns the stage's enemies from GameData.stage.enemies. Init loads one prefab per entry into
 * objs, index-matched with datas, and Create swaps each for a placed instance once the cube block
 * is ready. In the stage maker enemies stay kinematic with Enemy disabled. GetDatas reads
 * EnemyData back from every Enemy-tagged object.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class EnemyCreator : Creator<EnemyData>
{

    public const string DIR = "Prefabs/Tokens/Enemies/";
    public const string TAG = "Enemy";

    protected override void Awake () {
        base.Awake ();
    }

    // Use this for initialization
    void Start () {
        // Init must fill objs and datas before the delayed Create reads them.
        Init ();
        StartCoroutine (StartAfterCubeCreated (() => {
            Create ();//キューブを回転させた後じゃないと位置がおかしくなる
        }));
    }

    void Init () {
        if (GameData.stage != null && GameData.stage.enemies != null) {
            objs = new List<GameObject> ();
            datas = GameData.stage.enemies;
            foreach (EnemyData data in datas) {
                objs.Add (Resources.Load (DIR + MoveStageObject.getName (data.model)) as GameObject);
            }
        }
    }

    void Create () {
        // objs and datas share indexes; after this loop each slot holds the placed instance
        // instead of the prefab.
        for (int i = 0; i < objs.Count; i++) {
            GameObject obj = objs [i];
            EnemyData data = datas [i];

            obj = Instantiate (obj, VectorBuilder.BuildV3 (data.position), Quaternion.Euler (VectorBuilder.BuildV3 (data.euler)));
            if (obj != null) {
                obj.name = obj.name.Split ('(') [0];//末尾に(clone)がついてくるので消す
                obj.transform.SetParent (parentObj.transform, false);

                //データセット
                EnemyToken script = obj.GetComponent<EnemyToken> ();
                script.data = data;

                if (isStageMaker) {
                    //キネマティクス
                    script.rigid.isKinematic = true;

                    Enemy enemy = obj.GetComponent<Enemy> ();
                    if(enemy != null)enemy.enabled = false;
                } else {
                    //名前がかぶると物理演算の影響が出るので
                    obj.name += i;
                    //動くようにする
                    script.rigid.isKinematic = false;
                }
            }
            objs [i] = obj;
        }
    }

    /// <summary>
    /// Adds an EnemyToken to any tagged object lacking one, so every Enemy-tagged object yields an
    /// entry; SetObjectData is called before its data is read.
    /// </summary>
    public static List<EnemyData> GetDatas () {
        List<EnemyData> datas = new List<EnemyData> ();
        GameObject[] enemies = GameObject.FindGameObjectsWithTag (TAG);
        foreach (GameObject enemy in enemies) {
            EnemyToken script = enemy.GetComponent<EnemyToken> ();
            if (script == null) {
                script = enemy.AddComponent<EnemyToken> ();
            }
            script.SetObjectData ();

            datas.Add (script.data);
        }
        return datas;
    }
}
