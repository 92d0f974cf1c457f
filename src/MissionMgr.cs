/*
 * Judges the stage's mission against tagged objects for the "in_ball", "out_content" and "target"
 * missions. Start sizes a trigger BoxCollider on collisionBoxObj from the cube's dimensions for
 * the two box missions. After the cube exists, a coroutine polls every 0.4 s until play starts,
 * collects the mission's objects once, and removes the component if none are found. From then on,
 * Judgement counts finished objects every frame and sets the stage state to clear or game over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionMgr : StageUser
{
    
    private GameObject[] objs;
    [SerializeField]
    private GameObject collisionBoxObj;

    private MeshRenderer meshRen;

    public bool showMeshRenderer;

    protected override void Start()
    {
        base.Start();

        StartCoroutine(StartAfterCubeCreated(()=>{
            StartCoroutine(FindModelFromWait());
        }));
        
        meshRen = collisionBoxObj.GetComponent<MeshRenderer>();

		if( GameData.stage != null && GameData.stage.mission != null ) {
	        if (GameData.stage.mission.Equals("in_ball"))
	        {
	            BoxCollider bc = collisionBoxObj.AddComponent<BoxCollider>();
	            bc.isTrigger = true;
	            // The in_ball box is 2.9 smaller than the cube on each axis: a width of 10 gives
	            // 7.1.
	            bc.size = new Vector3(stageScene.cubeMgr.data.width - 2.9f, stageScene.cubeMgr.data.height - 2.9f, stageScene.cubeMgr.data.dipth - 2.9f);
	            
	            // With a mesh present, the extent moves from the collider to the transform scale.
	            // A unit collider under that scale covers the same space, and the visible mesh
	            // matches it.
	            if (meshRen != null)
	            {
	                bc.size = new Vector3(1, 1, 1);
	                collisionBoxObj.transform.localScale = new Vector3(stageScene.cubeMgr.data.width - 2.9f, stageScene.cubeMgr.data.height - 2.9f, stageScene.cubeMgr.data.dipth - 2.9f);
	                if(showMeshRenderer){ 
	                    meshRen.enabled = true;
	                }
	            }
	        }
	        
	        if (GameData.stage.mission.Equals("out_content"))
	        {
	            BoxCollider bc = collisionBoxObj.AddComponent<BoxCollider>();
	            bc.isTrigger = true;
	            // out_content uses the full cube size.
	            bc.size = new Vector3(stageScene.cubeMgr.data.width, stageScene.cubeMgr.data.height, stageScene.cubeMgr.data.dipth);
	        }
		}
    }

    protected override void Update()
    {
        base.Update();
        if(objs != null && objs.Length > 0){
            Judgement();
        }
    }

    private IEnumerator FindModelFromWait()
    {
        while (true)
        {
            // Objects are gathered only once, at the first poll in play state, so objects spawned
            // later are not judged.
            if (StageScene.stageState == StageScene.StageState.play)
            {
				if (GameData.stage != null) {
					
					switch( GameData.stage.mission ) {
					case "in_ball":
						objs = GameObject.FindGameObjectsWithTag ("Ball");
						break;
					case "out_content":
						objs = GameObject.FindGameObjectsWithTag ("Content");
						break;
					case "target":
						objs = GameObject.FindGameObjectsWithTag ("Charactor");
						break;
					}
				}
                
                if (objs == null || objs.Length == 0)
                {
                    // Only this component is removed; its GameObject stays.
                    Destroy(this);
                }
                yield break;
            }

            yield return new WaitForSeconds(0.4f);
        }
    }

    private void Judgement()
    {
		// Cleared objects count toward the total and a miss ends the game. A destroyed object
		// fails in_ball and target but counts as done for out_content. For example, 3 balls with 2
		// cleared and 1 destroyed give count 2 < 3, which is game over. Both state changes can be
		// requested in one frame, with game over last.
		if (StageScene.stageState == StageScene.StageState.play) {
			int count = 0;
			bool isGameover = false;

			foreach (GameObject go in objs) {
				if (go != null) {
					StageObject so = go.GetComponent <StageObject> ();
					if (so != null) {
						switch (so.state) {
						case StageObject.State.clear:
							count++;
							break;
						case StageObject.State.miss:
							isGameover = true;
							break;
						}
					}
				} else {
					switch (GameData.stage.mission) {
					case "in_ball":
					case "target":
						isGameover = true;
						break;
					case "out_content":
						count++;
						break;
					}
				}
			}

			if (objs.Length <= count) {
				stageScene.ChangeStageState (StageScene.StageState.clear);
			}

			if (isGameover) {
				stageScene.ChangeStageState (StageScene.StageState.gameOver);
			}
        }
    }
}
