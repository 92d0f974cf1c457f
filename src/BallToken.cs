/*
 * Keeps a ball's BallData in step with its GameObject. If data exists at Start, it applies the
 * scale, mass and either a material swap or a colour tint. If not, SetObjectData builds a new
 * BallData from the current transform, mass, material type and colour.
 */
using UnityEngine;

public class BallToken : Token {
	public BallData data;

	[HideInInspector]
	public Collider[] cols;

	protected override void Start () {
		base.Start ();

		if (data != null) {	//初期化
			gameObject.transform.localScale = VectorBuilder.BuildV3 (data.scale);
			rigid.mass = data.mass;
			// Only models listed in CHANGE_MATERIAL_MODELS swap the whole material by type; other
			// models are tinted with the colour code.
			if (data.type != null && BallCreator.CHANGE_MATERIAL_MODELS.Contains (data.model))
				rend.material = BallCreator.materials [data.type];	
			else if (data.color != null)
				rend.material.color = MyColor.Code (data.color);	
		} else		//作成
			SetObjectData ();
	}

	//ボールの情報を送る
	public void SetObjectData(){
		if (data == null)
			data = new BallData ();	

		// The model is the first word of the object name, so "Ball (1)" gives "Ball".
		data.model = gameObject.name.Split (' ') [0];

		data.position = VectorBuilder.ToString(gameObject.transform.localPosition);
		data.euler = VectorBuilder.ToString(gameObject.transform.localRotation.eulerAngles);
		data.scale = VectorBuilder.ToString(gameObject.transform.localScale);
		
		if(rigid != null)
			data.mass = Mathf.RoundToInt(rigid.mass);

		if (rend != null && rend.materials != null && rend.materials.Length > 0) {
			if (BallCreator.CHANGE_MATERIAL_MODELS.Contains (data.model))
				data.type = rend.materials [0].name.Split (' ') [0];
			else
				data.type = string.Empty;

			if(rend.materials [0].HasProperty("_Color"))
				data.color = MyColor.hexadecimal(rend.materials[0].color);
		}
	}
}
