/*
 * Base for scenes: Awake takes the GameMgr from the same object and reinitialises GameData before
 * subclass code runs.
 */
using UnityEngine;
using UnityEngine.UI;


public class SceneBase : MonoBehaviour {

	protected GameMgr gameMgr;
	
	protected virtual void Awake(){
		gameMgr = GetComponent<GameMgr>();
		GameData.isReload = false;
		GameData.Init();
	}

	protected virtual void Start () {
		
	}
	
	protected virtual void Update () {
		
	}

}
