/*
 * Shared base for stage components. Awake finds the StageScene and CubeCreator by their object
 * tags, and either reference stays null when its tagged object is absent. Two coroutines delay a
 * callback until the cubes are built or the stage reaches play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class StageUser : Photon.MonoBehaviour {

    protected StageScene stageScene;
    protected CubeCreator cubeCreator;

    protected virtual void Awake()
    {
        GameObject scene = GameObject.FindGameObjectWithTag ("GameController");
        if (scene != null)
        {
            stageScene = scene.GetComponent<StageScene>();
        }

        GameObject creatorObj = GameObject.FindGameObjectWithTag ("Creator");
        if (creatorObj != null)
        {
            cubeCreator = creatorObj.GetComponent<CubeCreator>();
        }
    }
    
    // Use this for initialization
    protected virtual void Start () 
    {
    }
    
    protected virtual void Update() 
    {
        // Both update methods return at once while the game is paused. Since nothing follows,
        // overrides must repeat the check themselves if they need it.
        if (Time.timeScale == 0.0f)
        {
            return;
        }
    }
    
    protected virtual void FixedUpdate()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
    }
    
    protected virtual void Setting()
    {
    }

    protected IEnumerator StartAfterCubeCreated(UnityAction create)
    {
        // Polls every 0.2 s. The callback runs once and only after the flag turns true, so it may
        // be up to 0.2 s late.
        while(!CubeCreator.isFinishCreateCube)
        {
            yield return new WaitForSeconds(0.2f);
        }
        
        create ();
        yield return null;
    }

    protected IEnumerator StartAfterGo(UnityAction create)
    {
        while(StageScene.stageState != StageScene.StageState.play)
        {
            yield return new WaitForSeconds(0.2f);
        }
        
        create ();
        yield return null;
    }
}
