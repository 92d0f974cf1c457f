/*
 * Base for the Photon creators. It holds prefabs or instances in objs, paired by index with datas,
 * the parent object for spawned tokens, and a stage-maker flag that is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotonCreator<T> : StageUser {

    public List<GameObject> objs;
    public List<T> datas;
    public GameObject parentObj;
    protected bool isStageMaker;

	// Use this for initialization
	protected override void Awake () {
        base.Awake();
        GameObject controller = GameObject.FindGameObjectWithTag("GameController");
        // isStageMaker becomes true only when an object tagged GameController has a StageMaker
        // component.
        if (controller != null && controller.GetComponent<StageMaker>() != null) {
            isStageMaker = true;
        }
	}
}
