/*
 * Lets the user toggle the types of the edited stage's cubes by touch and turn the cube holder
 * with buttons. Update passes a single touch to TouchCube unless a UI object is selected.
 * TouchCube raycasts against maker.touchMask, remembers the cube hit when the touch begins in
 * firstTouchCube, and toggles it. While dragging, it also toggles any cube whose type differs from
 * that first cube. ChangeCubeType holds the toggle rule shared by touches and the "AllChangeCube"
 * button, and each frame writes the holder's local Euler angles to rotateText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/*! \class CubeEdit
* \brief キューブ配置
*/
public class CubeEdit : MonoBehaviour {

	/*! \brief カスタムマネージャー*/
	[SerializeField]
	StageMaker maker;

	/*! \brief ロテーションテキスト*/
	[SerializeField]
	Text rotateText;

	/*! \brief プレハブ変更用ボタン*/
	[SerializeField]
	Button changePrefabButton;

	/// <summary>
	/// Cube hit at touch start; it is compared after its own toggle, so dragging paints its new
	/// type: a material first cube becomes cantDrop, and a dragged material cube then turns
	/// cantDrop and matches.
	/// </summary>
	Cube firstTouchCube;
	protected SingleTouch singleTouch = new SingleTouch();

	void Update () {
		if(MyTouch.IsSingleTouch()) {
			// A selected UI object blocks the touch so that pressing a button is not also read as
			// a cube touch.
			if(EventSystem.current.currentSelectedGameObject != null){ return; }
			TouchCube();
		}
		rotateText.text = "rotate " + VectorBuilder.ToString(maker.cubeCreator.cubeHolder.transform.localRotation.eulerAngles);
	}

	/*! \brief アクティブにするかどうか*/
	public void Set(bool active){
		maker.isEditCube = active;
		gameObject.SetActive(active);
		// The prefab button is shown only when the creator's data has a non-empty prefabName.
		changePrefabButton.gameObject.SetActive(maker.cubeCreator.data.prefabName.Length > 0);
	}

	/*! \brief タッチしたキューブの種類を入れ替える*/
	void TouchCube(){
		// While the stage moves, touches are ignored; a remembered cube is toggled once more and
		// forgotten.
		if(maker.stage.isMove){
			if(firstTouchCube != null){
				ChangeCubeType(firstTouchCube);
				firstTouchCube = null;
			}
			return;
		}

		singleTouch.Set();
		Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
		RaycastHit hit = new RaycastHit();

		// タッチ開始時
		if (singleTouch.Begin(MyTouch.SINGLE_TOUCH)){
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask)) {//Rayが当たったオブジェクトの情報を入れる箱
				GameObject go = hit.collider.gameObject;
				firstTouchCube = go.GetComponent<Cube>();
				ChangeCubeType(firstTouchCube);
			}

		// タッチ中
		}else if (singleTouch.Move(MyTouch.SINGLE_TOUCH)) {
			// 初めてタッチしたキューブ以外に触れた時の処理
			if (firstTouchCube != null && Physics.Raycast(ray, out hit, Mathf.Infinity, maker.touchMask)) {
				GameObject go = hit.collider.gameObject;
				Cube cube = go.GetComponent<Cube>();
				if(firstTouchCube.type != cube.type){
					ChangeCubeType(cube);
				}
			}

		// タッチ終了時
		}else if (singleTouch.Up(MyTouch.SINGLE_TOUCH)){ 
			firstTouchCube = null;
		}
	}

	/// <summary>
	/// A material cube becomes cantDrop; any other type, cantDrop included, becomes nomal.
	/// </summary>
	void ChangeCubeType(Cube cube){
		if(cube.type == Cube.Type.material){
			cube.SetType(Cube.Type.cantDrop, string.Empty);
		}else{
			cube.SetType(Cube.Type.nomal, string.Empty);
		}
	}

	/*! \brief ボタンをクリックした時*/
	public void OnClickButton(string type){
		switch(type){
			case "AllChangeCube":
				foreach(Cube cube in maker.cubeCreator.cubes){
					// Entries in cubes may be null and are skipped.
					if(cube != null){
						ChangeCubeType(cube);
					}
				}
				break;
			case "ChangePrefab":
				maker.cubeCreator.ChangeModel(true);
				break;
			case "CantDropCubesNextMaterial":
				maker.cubeCreator.CantDropCubesNextMaterial();
				break;
			case "ResetRotate":
				maker.cubeCreator.cubeHolder.transform.localRotation = Quaternion.identity;
				break;
			case "Close":
				Set(false);
				break;
		}
	}

	/*! \brief 回転ボタンをクリックした時*/
	public void OnClickRotateButton(string type){
		float rotVal = 90f;
		Vector3 rot = Vector3.zero;
		switch(type){
			case "X":
				rot.x = rotVal;
				break;
			case "Y":
				rot.y = rotVal;
				break;
			case "Z":
				rot.z = rotVal;
				break;
			case "-X":
				rot.x = -rotVal;
				break;
			case "-Y":
				rot.y = -rotVal;
				break;
			case "-Z":
				rot.z = -rotVal;
				break;
		}
		// Turns 90 degrees about a local axis; Space.Self makes "X" then "Y" turn about the
		// already-turned Y, and an unknown type leaves rot zero.
		maker.cubeCreator.cubeHolder.transform.Rotate(rot, Space.Self);
	}
}
