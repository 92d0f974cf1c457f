/*
 * Links a target object to its TargetData. Start applies stored position, rotation, scale and size
 * when data exists; otherwise SetObjectData builds data from the object as placed. Size variants
 * are children named changeObj_size, and only the one matching data.size stays active; ChangeSize
 * steps that size through 1, 2, 3 and back to 1.
 */
using UnityEngine;

public class TargetToken : Token {
	public TargetData data;

	protected override void Start () {
		base.Start ();

		if (data != null) {
			transform.localPosition = VectorBuilder.BuildV3 (data.position);
			transform.localRotation = Quaternion.Euler(VectorBuilder.BuildV3 (data.euler));
			transform.localScale = VectorBuilder.BuildV3 (data.scale);

			Transform[] tfArray = GetComponentsInChildren<Transform>(true);

			foreach (Transform tf in tfArray) {
				string[] name = tf.gameObject.name.Split ('_');

				// With changeObj "Obstacle", a child named "Obstacle_2" is active only when size
				// is "2"; passing true also reaches inactive children and this object.
				if (name.Length > 1 && name [0].Equals (data.changeObj)) {
					tf.gameObject.SetActive (name [1].Equals (data.size));
				}
			}
		} else {
			SetObjectData ();
		}
	}

	// データセット
	public void SetObjectData() {
		bool isNewData = false;
		if (data == null) {
			isNewData = true;
			data = new TargetData ();
		}

		// 初期化
		data.model = gameObject.name.Split(" ("[0])[0];
		if (isNewData) {
			// Defaults apply only to newly created data; existing speed and type are kept.
			switch (data.model) {
			case "Truck":
				data.speed = 5;
				data.type = "return";
				break;
			default:
				data.speed = 0;
				data.type = "stop";
				break;
			}
		}

		// Transformのセット
		data.position = VectorBuilder.ToString(gameObject.transform.localPosition);
		data.euler = VectorBuilder.ToString (gameObject.transform.localRotation.eulerAngles);
		data.scale = VectorBuilder.ToString (gameObject.transform.localScale);

		// 重さのセット
		if (rigid != null) {
			data.mass = Mathf.RoundToInt (rigid.mass);
		}

		// 草原の場合は変更オブジェクトをObstacleに
		if (data.model.Equals ("Grassland")) {
			data.changeObj = "Obstacle";
		}
		// ゲームオブジェクトに紐付け
		Transform[] tfArray = GetComponentsInChildren<Transform>(true);
		foreach (Transform tf in tfArray) {
			if (tf.gameObject.GetActive ()) {
				string[] name = tf.gameObject.name.Split ('_');

				if (name.Length > 1 && name [0].Equals (data.changeObj)) {
					data.size = name [1];
					break;
				}
			}
		}
	}

	// サイズを変える
	public void ChangeSize() {
		int size = 0;

		Transform[] tfArray = GetComponentsInChildren<Transform>(true);

		foreach (Transform transform in tfArray) {
			if (transform.gameObject.GetActive ()) {
				string[] name = transform.gameObject.name.Split ('_');
				if (name.Length > 1 && name [0].Equals (data.changeObj)) {
					// "Obstacle_3" gives 4, which wraps to 1; a non-numeric suffix makes int.Parse
					// throw.
					size = int.Parse (name [1]) + 1;
					if (size > 3) {
						size = 1;
					}
					data.size = size.ToString ();
					break;
				}
			}
		}

		// If no active child matched, data.size is unchanged and this pass only reapplies it.
		foreach (Transform transform in tfArray) {
			// サイズの入れ替え
			string[] name = transform.gameObject.name.Split ('_');
			if (name.Length > 1 && name [0].Equals (data.changeObj)) {
				transform.gameObject.SetActive (name [1].Equals (data.size));
			}				
		}
	}

}
