/*
 * Base for items. It reads time from token data and moves the item between the stage and the
 * stage's parent as cube contact starts and ends.
 */
using UnityEngine;

public class Item : StageObject
{
	public ItemToken token;

	private Transform stayObjTF;
	private Transform releaseObjTF;

	[HideInInspector]
	public float time;

	protected override void Start()
	{
		base.Start();

		token = GetComponent<ItemToken>();
		if (token.data != null) {
            time = token.data.time;
        }
        // stayObjTF is the stage and releaseObjTF its parent, so the stage must have a parent when
        // Start runs.
        stayObjTF = stageScene.stage.gameObject.transform;
        releaseObjTF = stayObjTF.parent.transform;
	}

	protected override void Update()
	{
		base.Update();
	}

    private void OnCollisionStay(Collision other)
    {
        if (other.gameObject.tag.Equals("Cube")) {
			Cube cube = other.gameObject.GetComponent<Cube>();
			// Contact with a non-dropping cube, or with a Cube-tagged object lacking Cube, keeps
			// the item under the stage so it follows the stage. Leaving such a cube hands it to
			// the parent; SetParent keeps the world pose.
			if (cube == null || cube.cubeState != Cube.CubeState.drop) {
				if(transform.parent != stayObjTF) {
					transform.SetParent(stayObjTF);
				}
			}
		}
    }

	private void OnCollisionExit(Collision other)
	{
		if (other.gameObject.tag.Equals("Cube")) {
			Cube cube = other.gameObject.GetComponent<Cube>();
			if (cube == null || cube.cubeState != Cube.CubeState.drop) {
				if(transform.parent != releaseObjTF) {
					transform.SetParent(releaseObjTF);
				}
			}
		}
	}
}
