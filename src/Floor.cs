/*
 * Places and textures the floor from the first floor entry of the loaded stage, or destroys the
 * object and component when there is none.
 */
using UnityEngine;
using LitJson;

public class Floor : CubeUser
{
    public const string DIR = "Textures/Floor/";

	public FloorData data;
	MeshRenderer mr;

    protected override void Awake()
    {
        base.Awake();
		Init();
	}

	protected void Init()
	{
		if (GameData.stage != null && GameData.stage.floors != null && GameData.stage.floors.Count > 0) {
			mr = GetComponent<MeshRenderer> ();
			data = GameData.stage.floors [0];
			transform.localPosition = VectorBuilder.BuildV3 (data.position);
			transform.localRotation = Quaternion.Euler (VectorBuilder.BuildV3 (data.euler));
			transform.localScale = VectorBuilder.BuildV3(data.scale);
			// The texture is loaded from Textures/Floor/ plus the floor type.
			mr.material.mainTexture = Resources.Load<Texture> (DIR + data.type);
			if (data.type.Equals ("sea")) {
				MeshCollider mCollider = GetComponent<MeshCollider> ();
				// Unity needs a MeshCollider to be convex before it can act as a trigger. A sea
				// floor therefore raises trigger events but does not hold objects up.
				mCollider.convex = true;
				mCollider.isTrigger = true;
			}
		} else {
			Destroy (gameObject);
			Destroy (this);
		}
	}
    
	void OnTriggerEnter (Collider other)
	{
	}
}
