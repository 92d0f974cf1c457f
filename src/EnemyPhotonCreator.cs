/*
 * Spawns a stage's enemies either locally or over Photon, then binds each spawned object to its
 * EnemyData. Init loads one prefab per entry of GameData.stage.enemies into objs. After the cube
 * exists, the master client, or a client that is not in a room, instantiates them; in a room it
 * creates scene objects that carry their list index. SetEnemyComplete then runs on every client.
 * Clients other than the master put each received enemy back into objs by that index, every client
 * reparents the enemies under parentObj, and SetData attaches the data. GetDatas reads enemy data
 * back out of the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyPhotonCreator : PhotonCreator<EnemyData>{

    public const string DIR = "Prefabs/Tokens/Enemies/";
    public const string TAG = "Enemy";

    protected override void Awake(){
        base.Awake();
    }

	protected override void Start () {
        base.Start();
        Init();
        // Only the master client creates network scene objects, so the other clients in a room
        // spawn nothing and wait for the RPC; offline play always creates.
        if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient) {
            StartCoroutine(StartAfterCubeCreated(() => {
                Create();
            }));
        }
	}

    void Init() {
        if (GameData.stage != null && GameData.stage.enemies != null) {
            objs = new List<GameObject>();
            datas = GameData.stage.enemies;
            foreach (EnemyData data in datas) {
                // At this point objs holds prefabs in the same order as datas, and the model name
                // is passed through MoveStageObject.getName to form the path.
                objs.Add(Resources.Load(DIR + MoveStageObject.getName(data.model)) as GameObject);
            }
        }
    }

    void Create() {
        for (int i = 0; i < objs.Count; i++) {
            GameObject obj = objs[i];
            EnemyData data = datas[i];

            if (PhotonNetwork.inRoom) {
                if (PhotonNetwork.isMasterClient) {
                    // The instantiation data carries the index i, so every client can match this
                    // network object to datas[i].
                    obj = PhotonNetwork.InstantiateSceneObject(DIR + obj.name, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)), 0, new object[] { i });
                }
            } else {
                obj = Instantiate(obj, VectorBuilder.BuildV3(data.position), Quaternion.Euler(VectorBuilder.BuildV3(data.euler)));
            }

            if (obj != null) {
                // Strips Unity's "(Clone)" suffix so the name matches the prefab, e.g. "X(Clone)"
                // becomes "X".
                obj.name = obj.name.Split('(')[0];
            }
            objs[i] = obj;
        }
        if (PhotonNetwork.inRoom) {
            // Sent to all clients, the master included, so every client reparents and binds data
            // the same way.
            photonView.RPC("SetEnemyComplete", PhotonTargets.All);
        } else {
            SetEnemyComplete();
        }
    }

    [PunRPC]
    void SetEnemyComplete() {
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag(TAG)) {
            if (PhotonNetwork.inRoom) {
                if (!PhotonNetwork.isMasterClient) {
                    // Recovers the list slot from the index the master put in the instantiation
                    // data.
                    int index = (int)enemy.GetComponent<PhotonView>().instantiationData[0];
                    enemy.name = enemy.name.Split('(')[0];
                    objs[index] = enemy;
                }
                stageScene.network.photonObjs.Add(enemy);
            }
            // With worldPositionStays false, the spawned position is kept as a local offset from
            // parentObj.
            enemy.transform.SetParent(parentObj.transform, false);
        }
        SetData();
    }

    /// <summary>
    /// Pairs objs[i] with datas[i]. In the stage maker each enemy is made kinematic and its Enemy
    /// behaviour is turned off. In play the index is appended to the name (e.g. "X" becomes "X0")
    /// and physics is on.
    /// </summary>
    void SetData() {
        for (int i = 0; i < objs.Count; i++) {
            GameObject obj = objs[i];
            EnemyData data = datas[i];
            EnemyToken token = obj.GetComponent<EnemyToken>();
            token.data = data;
            if (isStageMaker) {
                token.rigid.isKinematic = true;
                Enemy enemy = obj.GetComponent<Enemy>();
                if (enemy != null) {
                    enemy.enabled = false;
                }
            } else {
                obj.name += i;
                token.rigid.isKinematic = false;
            }
            objs[i] = obj;
        }
    }

    /// <summary>
    /// Collects the current data of every object tagged Enemy and adds an EnemyToken where one is
    /// missing, so placed objects without one are included; the order is whatever
    /// FindGameObjectsWithTag returns.
    /// </summary>
    public static List<EnemyData> GetDatas() {
        List<EnemyData> datas = new List<EnemyData>();
        GameObject[] tokens = GameObject.FindGameObjectsWithTag(TAG);
        foreach (GameObject token in tokens) {
            EnemyToken enemy = token.GetComponent<EnemyToken>();
            if (enemy == null) {
                enemy = token.AddComponent<EnemyToken>();
            }
            enemy.SetObjectData();
            datas.Add(enemy.data);
        }
        return datas;
    }
}
