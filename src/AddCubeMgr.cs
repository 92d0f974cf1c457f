/*
 * Lets the player drag an add-cube item onto a waiting cube. Pooled frame cubes preview the drop
 * spots, and releasing the touch over a frame revives a cube there. Update clears the drag and
 * hides the frames once no touch is down, then calls CarryCube during play. FixedUpdate hides the
 * creator frame while no drag is active. In multiplayer mode the component hides the item and
 * destroys itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddCubeMgr : StageUser
{
	public LayerMask cubeMask;
	public LayerMask addCubeMask;
	public GameObject addCube;
	[SerializeField]
	protected Stage stage;
	[SerializeField]
	private CubeMgr cubeMgr;
	[SerializeField]
	private GameObject frameCube;
	/// <summary>
	/// Start creates four of these under the stage. The preview fills them by index from the list
	/// of drop positions.
	/// </summary>
	private List<GameObject> frameCubes = new List<GameObject>();
	private Texture defaultTexture;
	/// <summary>
	/// Instance ID of the cube whose drop spots are shown, or 0 when none. The preview is rebuilt
	/// only when the pointed cube changes.
	/// </summary>
	private int createFrameCubeId = 0;
	protected bool isAddcube = false;

	protected SingleTouch singleTouch = new SingleTouch();

	protected override void Awake()
	{
		base.Awake ();
		if (StageScene.gameMode == StageScene.GameMode.multi) {
			addCube.SetActive (false);
			Destroy (this);
		}
	}

	protected override void Start()
	{
		base.Start ();
		for( var i = 0 ; i < 4 ; ++i ) {
			var obj = Instantiate (frameCube);
			obj.transform.SetParent ( stage.transform );
			obj.SetActive (false);
			frameCubes.Add (obj);
		}
	}

	protected override void Update ()
	{
		base.Update ();

		// Inside a Photon room, only the owning view handles input.
		if (PhotonNetwork.inRoom && !photonView.isMine) {
			return;
		}

		if (!MyTouch.IsTouch ()) {
			isAddcube = false;
			createFrameCubeId = 0;
			foreach (var obj in frameCubes) {
				if (obj.GetActive ()) {
					obj.SetActive (false);
				}
			}
		}

		if (StageScene.stageState == StageScene.StageState.play || StageScene.isWin()) {
			if (MyTouch.IsSingleTouch () && StageScene.stageState == StageScene.StageState.play) {
				CarryCube ();
			}
		}
	}

	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();

        if (StageScene.stageState == StageScene.StageState.gameOver)
        {
            return;
        }

		if (StageScene.stageState == StageScene.StageState.win || StageScene.stageState == StageScene.StageState.lose) {
			return;
		}

		if (!isAddcube && cubeMgr.creator.frame.GetActive ()) {
			cubeMgr.creator.frame.SetActive (false);
		}
	}

	protected void CarryCube()
	{
		if( stage.isMove ) { return; }

		singleTouch.Set ();
		var ray = Camera.main.ScreenPointToRay ( singleTouch.pos );
		var hit = new RaycastHit ();

		if (singleTouch.Begin (MyTouch.SINGLE_TOUCH)) {
			// A drag starts only if add-cube stock remains and the touch ray hits the addCubeMask
			// layers.
			if( stageScene.canvasMgr.getAddCubeCount() > 0 && Physics.Raycast ( ray, out hit, Mathf.Infinity, addCubeMask ) ) {
				isAddcube = true;
				cubeMgr.creator.frame.SetActive (true);
			}
		} else if (singleTouch.Move (MyTouch.SINGLE_TOUCH)) {
			if (isAddcube) {
				if (Physics.Raycast (ray, out hit, Mathf.Infinity, cubeMask)) {
					var go = hit.collider.gameObject;
					Cube cube = go.GetComponent<Cube> ();
					if (cube != null) {
						if (cube.cubeState != Cube.CubeState.wait) {
							return;
						}

						// Example: moving from cube A to cube B changes the stored ID, so all
						// frames are hidden and B's drop positions are placed. Staying on A skips
						// this work.
						if( createFrameCubeId == 0 || createFrameCubeId != cube.GetInstanceID() ) {
							createFrameCubeId = cube.GetInstanceID();

							foreach (var obj in frameCubes) {
								if (obj.GetActive ()) {
									obj.SetActive (false);
								}
							}

							var dropCubesPos = cubeMgr.CheckAdjacentDropCube (cube);

							for (var i = 0; i < cubeMgr.CheckAdjacentDropCube (cube).Count; ++i ) {
								frameCubes [i].transform.localPosition = dropCubesPos[i];
								frameCubes [i].SetActive (true);
							}

						}
					}
					// While the touch is over a cube, the item rests at its home position so the
					// frames show the placement.
					addCube.transform.localPosition = new Vector3 ( 0, -0.63F, 2F );
				} else {
					// Away from any cube the item follows the touch. The screen centre maps to
					// x=0, y=0, the right edge gives x = 0.5 * 0.8 = 0.4 and the top edge gives y
					// = 0.5 * 1.5 = 0.75.
					var x = (singleTouch.pos.x - Screen.width/2) / Screen.width * 0.8F;
					var y = (singleTouch.pos.y - Screen.height/2) / Screen.height * 1.5F;
					addCube.transform.localPosition = new Vector3 (x, y, 2F);
				}
			}
		} else if (singleTouch.Up (MyTouch.SINGLE_TOUCH)) {
			if (isAddcube) {
				if (Physics.Raycast (ray, out hit, Mathf.Infinity, cubeMask)) {
					var go = hit.collider.gameObject;
					var frameCube = go.GetComponent<FrameCube> ();
					if (frameCube != null) {
						// Releasing over a frame cube revives a cube at that frame's local
						// position, spends one add-cube and raises the creator total.
						cubeMgr.ReviveCube (go.transform.localPosition);
						stageScene.canvasMgr.addAddCubeCount (-1);
						stageScene.cubeMgr.creator.total++;
					}
				} 
			}
			// The item returns home on every release, whether or not a cube was placed.
			addCube.transform.localPosition = new Vector3 (0, -0.63F, 2F);
		}
	}
}
