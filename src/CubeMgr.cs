/*
 * Turns a single-finger drag over a grid of cubes into a path, and on release judges whether the
 * path closes back on its start; a closed path is confirmed for the current player and the regions
 * it cuts off are claimed. Start waits for CubeCreator to finish, then sizes statuses, one slot
 * per cube index, which every flood-fill helper shares as its visit table. Update calls ActiveLine
 * each frame: Begin starts FirstTouch or rotation, Move grows or shrinks the path, and Up judges
 * it. Single mode confirms cubes locally. Multi mode serializes the IDs to convert and runs
 * ConfirmCubes on every client through a Photon RPC, or calls it directly when not in a room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Enum = System.Enum;

/// <summary>
/// Cube mgr.
/// </summary>
public class CubeMgr : StageUser
{
	public const string TAG = "CubeMgr";

	public CubeCreator creator;

  /// <summary>
  /// Ordered path of selected cubes: entry 0 is the start cube and the last entry is the current
  /// tip; ResetTouch empties it.
  /// </summary>
  [HideInInspector] public List<Cube> activeCubes = new List<Cube>();
	public LayerMask touchMask;
  /// <summary>
  /// Update only reaches input handling while this is true; it is set back to true whenever no
  /// touch is down.
  /// </summary>
  [HideInInspector] public bool isReleaseTouch = true;

  //タッチの管理クラス
  protected SingleTouch singleTouch = new SingleTouch();

	[SerializeField] protected Stage stage;

  /// <summary>
  /// Result of Util.Rate for the self player's cube count against creator.total, refreshed by
  /// ServiveCubeCount in single mode.
  /// </summary>
  [HideInInspector] public float rate;

	// 3Dかどうか
	protected bool is3D;

	/// <summary>
	/// True from a touch that starts a new path until the first Move places the start cube.
	/// </summary>
	protected bool firstCube;

  protected bool isTouchCube;
	/// <summary>
	/// When true, a touch beside the current tip continues the existing path, and a failed release
	/// keeps the path instead of calling Miss.
	/// </summary>
	public bool durationTouchMode = true;
	/// <summary>
	/// Set when a multi-mode touch begins on a cube the current player owns; it waives the
	/// four-cube minimum on release and lets EncloseJudgment close on an owned cube.
	/// </summary>
	protected bool isFromTerrirory;
	/// <summary>
	/// Per-index marks shared by the flood fills: 0 unvisited, 1 visited in the current pass, 50
	/// owned or wall, 100 missing or excluded. Passes reset everything except 100 when they finish;
	/// ReviveCube clears a 100.
	/// </summary>
	protected int[] statuses;

	/// <summary>
	/// Start of the path; stays null until the first Move after a fresh touch.
	/// </summary>
	protected Cube firstTouchCube;
	/// <summary>
	/// Current tip of the path; continuing touches and adjacency checks measure from it.
	/// </summary>
	protected Cube lastTouchCube;
	/// <summary>
	/// Cube actually under the finger when an untouchable cube was swapped for a support cube, so
	/// later Move events over it are ignored.
	/// </summary>
	protected Cube supportTouchCube;

	public CubeData data;

	/// <summary>
	/// Successful closures so far, checked against the stage's dropLimit in Success.
	/// </summary>
	[HideInInspector] public int dropCount;
	[HideInInspector] public bool isDropLimit;

	/// <summary>
	/// Cleared once the drop limit is reached in the "out_content" mission; ActiveLine then ignores
	/// all input.
	/// </summary>
	private bool canActiveLine = true;
	private Vector3 diffPos = Vector3.zero;

	/// <summary>
	/// Static, so Init resets it; set true once WaitToGo has started the timer.
	/// </summary>
	public static bool isCreateCube = false;

	protected void Init()
	{
		// Statics outlive the scene, so both flags are reset here for a new stage.
		CubeMgr.isCreateCube = false;

		isRotate = false;

		dropCount = 0;
		if (GameData.stage != null && GameData.stage.cube != null)
		{
			this.data = GameData.stage.cube;
			// The drop limit only applies when the stage defines a positive dropLimit; zero or
			// less means unlimited.
			if (0 < GameData.stage.cube.dropLimit)
			{
				this.isDropLimit = true;
			}
		}
	}

  //【処理】あたり判定のリセット
  protected void ResetTouch()
  {
    // Only the anchors and the path are cleared; the cubes' own visual states are left to the
    // callers.
    this.firstTouchCube = null;
    this.lastTouchCube = null;
    this.supportTouchCube = null;

    activeCubes.Clear();
  }

	//【処理】アクティブ状態のキューブを増やす
	public void AddActiveCubes(int id)
	{
		// Adds a cube by creator index. The first becomes the start cube and each later one the
		// touch tip, and once two or more exist the previous tip drops to normal. Example: ids 5,
		// 6, 7 leave 5 start, 6 normal, 7 touch; with one cube present the start cube keeps its
		// state.
		Cube cube = this.creator.cubes[id];
		if (cube != null)
		{
			int activeCount = activeCubes.Count;
			if (activeCount == 0)
			{
				cube.Active(Cube.ActiveState.start);
			}
			else 
			{
				cube.Active(Cube.ActiveState.touch);
				if (2 <= activeCount)
				{
					this.creator.cubes[this.preId].Active(Cube.ActiveState.nomal);
				}
			}

			this.activeCubes.Add(cube);

			this.preId = id;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Init();
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine(WaitToGo());
	}

	//【処理】キャラクター生成終了まで待機
	IEnumerator WaitToGo()
	{
		// Polls every frame until the creator is done, since the grid dimensions and totalScripts
		// are not ready before that.
		while (!CubeCreator.isFinishCreateCube)
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}

		// A height above 1 switches every neighbour search to 3D: 6 face or 26 surrounding
		// neighbours instead of 4 or 8 in the x-z plane.
		if (1 < this.creator.data.height)
		{
			this.is3D = true;
		}

		// statuses is only allocated here, so any flood fill that runs before this point has no
		// table to use.
		this.statuses = new int[this.creator.totalScripts];

		yield return new WaitForSeconds(0.4f);

		if (this.stageScene.timeMgr != null)
		{
			this.stageScene.timeMgr.Go();
		}

		isCreateCube = true;
	}

	//【処理】入力更新
	protected override void Update()
	{
		// The frame is hidden in any state other than play, pause or none.
		base.Update();

		if (StageScene.stageState != StageScene.StageState.play
		    && StageScene.stageState != StageScene.StageState.pouse
		    && StageScene.stageState != StageScene.StageState.none
		    && this.creator.frame.GetActive())
		{
			this.creator.frame.SetActive(false);
		}

		// In a Photon room, only the client that owns this view processes touches.
		if (PhotonNetwork.inRoom
		    && !this.photonView.isMine)
		{
			return;
		}

		// Lifting the finger ends both drawing and rotation, so the next Begin decides afresh
		// between them.
		if (!MyTouch.IsTouch())
		{
			this.isTouchCube = false;
			this.isReleaseTouch = true;

			this.isFromTerrirory = false;

			isRotate = false;
		}

		if (!isReleaseTouch)
		{
			return;
		}

		// No input is handled while paused or while time is frozen.
		if (this.stageScene.timeMgr.pausable.pausing || Time.timeScale == 0f)
		{
			return;
		}

		if (StageScene.stageState == StageScene.StageState.play || StageScene.isWin())
		{
			if (MyTouch.IsSingleTouch() && StageScene.stageState == StageScene.StageState.play)
			{
				ActiveLine();
			}
		}
	}

	/// <summary>
	/// No end-of-game check runs once the stage has been won, lost or is over; only single mode
	/// tracks the rate.
	/// </summary>
	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (StageScene.stageState == StageScene.StageState.gameOver)
		{
			return;
		}

		if (StageScene.stageState == StageScene.StageState.win || StageScene.stageState == StageScene.StageState.lose)
		{
			return;
		}

		if (StageScene.gameMode == StageScene.GameMode.single)
		{
			ServiveCubeCount();
		}
	}

	//【処理】成功した時の処理
	public virtual void Success()
	{
		// The drop count goes up after either branch. Example: with dropLimit 3, the third success
		// gives dropsLeft 0, which ends the game or, in "out_content", blocks drawing and cuts the
		// timer to 10 seconds.
		SoundMgr.playSE("SE_cube_break");

		if (StageScene.gameMode == StageScene.GameMode.single)
		{
			SuccessSingle();
		}
		else
		{
			SuccessMulti();
		}

		this.dropCount++;

		if (this.isDropLimit)
		{
			int dropsLeft = GameData.stage.cube.dropLimit - this.dropCount;
			if (dropsLeft <= 0)
			{
        ServiveCubeCount ();
				if (StageScene.stageState == StageScene.StageState.play)
				{
					if (GameData.stage.mission == "out_content")
					{
						this.canActiveLine = false;

						this.stageScene.timeMgr.hurryTime = 10.0f;
						this.stageScene.timeMgr.timer = this.stageScene.timeMgr.hurryTime;
					}
					else
					{
						this.stageScene.ChangeStageState(StageScene.StageState.gameOver);
					}
				}
			}
		}
  }

	/// <summary>
	/// The order matters. The path cubes are confirmed first so they act as walls in
	/// CheckInsideTerritory. CheckTerritory then runs, and its final reset clears the 50 marks that
	/// CheckInsideTerritory leaves behind. The path is cleared before the turn moves on.
	/// </summary>
	protected virtual void SuccessSingle()
	{
		for (int i = 0; i < activeCubes.Count; i++)
		{
			Cube activeCube = activeCubes[i];
			activeCube.Confirmed(stageScene.currentPlayer);
		}

		CheckInsideTerritory();

		CheckTerritory();

		ResetTouch();

	    this.stageScene.CheckNextTurn();
	}

	/// <summary>
	/// Multi mode claims territory through GetTerritory, which ends in ConfirmCubes on every
	/// client.
	/// </summary>
	protected virtual void SuccessMulti()
	{
		this.GetTerritory();
		this.stageScene.CheckNextTurn();
	}

	//【処理】失敗したときの処理
	public void Miss()
	{
    // Every active cube in the grid is invalidated, not just those in activeCubes.
    foreach (Cube cube in this.creator.cubes) {

      if(cube != null && cube.IsActive()){
        cube.Invalid();
      }
    }

    // With an empty path the anchors are left untouched.
    if (this.activeCubes == null || this.activeCubes.Count == 0)
    {
      return;
    }

		ResetTouch();
	}

	IEnumerator FirstTouch (RaycastHit hit)
	{
		//連打対策に短めの間隔を空ける
    yield return new WaitForSeconds(0.05f);
    
    // Touches are ignored while the stage is moving.
    if (this.stage.isMove)
    {
      yield break;
    }

    GameObject hitCube = hit.collider.gameObject;
		Cube touchCube = hitCube.GetComponent<Cube>();


		// lastTouchCube 有効
		// firstTouchCube 無効
		bool isFirst = true;
		if (this.durationTouchMode)
		{
			// Continuing only applies to an established path. EncloseJudgment returns the old tip
			// when the touched cube lies in its 8 or 26 neighbourhood; otherwise the old path is
			// discarded and a new one may start below.
			if (this.lastTouchCube != null && !this.firstCube)
			{
				Cube tipsCube = this.EncloseJudgment(this.lastTouchCube, touchCube, false);
				if (tipsCube == null)
				{
					// 繋がれていないので、間を
					Miss();
				}
				else
				{
					// lastTouchCube が有効
					isTouchCube = true;
					isFirst = false;
				}
			}
		}

		// A fresh path clears every anchor; the start cube itself is only placed on the first
		// Move.
		if (isFirst && touchCube.IsCanTouch())
		{
			// lastTouchCube が無効
			// firstTouchCube が無効

			this.firstCube = true;

			this.isTouchCube = true;

			this.lastTouchCube = null;
			this.supportTouchCube = null;
			this.firstTouchCube = null;

			if (StageScene.gameMode == StageScene.GameMode.multi && touchCube.playerId == this.stageScene.currentPlayer.data.id)
			{
				this.isFromTerrirory = true;
			}
			else
			{
				this.isFromTerrirory = false;
			}
		}
	}

  //【処理】押した場所にある対象物に応じた処理

  public static bool isRotate = false;
  
	/// <summary>
	/// A Begin that misses every collider in touchMask sets the static isRotate, so later Move
	/// events rotate the grid instead of drawing until the finger lifts.
	/// </summary>
	protected void ActiveLine()
	{
    if (DemoMgr.IsDemo(true))
    {
      return;
    }
    if (this.stage.isMove)
    {
      return;
    }
    if (!this.canActiveLine)
    {
      return;
    }

    if (this.stageScene.isTutorial)
		{
			return;
		}

    // Refreshes singleTouch, whose position and delta the ray and RotateCube read.
    singleTouch.Set();

		Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
		RaycastHit hit = new RaycastHit();

    if (singleTouch.Begin(MyTouch.SINGLE_TOUCH))
    {
      if (Physics.Raycast(ray, out hit, Mathf.Infinity, this.touchMask))
      {
				StartCoroutine(this.FirstTouch(hit));
      }
      else
      {
        isRotate = true;
				RotateCube();
      }
    }
    else if (singleTouch.Move(MyTouch.SINGLE_TOUCH))
    {
			if (!isRotate && Physics.Raycast(ray, out hit, Mathf.Infinity, this.touchMask))
			{
				if (!this.isTouchCube)
				{
					return;
				}

				GameObject hitCube = hit.collider.gameObject;
				Cube currentCube = hitCube.GetComponent<Cube>();

				// Re-entering the tip or the support cube would add it twice.
				if (currentCube == this.lastTouchCube || currentCube == this.supportTouchCube)
				{
					return;
				}

				if (currentCube.cubeState == Cube.CubeState.none)
				{
					if (!currentCube.IsCanTouch())
					{
						// An untouchable cube under the finger is replaced by a touchable normal
						// cube that neighbours both it and the tip, when one exists.
						Cube supportTouch = EncloseJudgment(this.lastTouchCube, currentCube, false, true, true);
						if (supportTouch != null)
						{
							this.supportTouchCube = currentCube;
							currentCube = supportTouch;
						}
						else
						{
							return;
						}
					}

					// The new cube must lie in the tip's neighbourhood, so fast swipes that skip
					// cells are dropped.
					if (this.lastTouchCube != null && EncloseJudgment(this.lastTouchCube, currentCube, false) == null)
					{
						// 繋がれていないので、間を
						return;
					}

					// Returns the cube itself for a straight step, a filler cube for a diagonal
					// step, or null when no filler exists.
					Cube diagonalCube = CheckDiagonalCube(this.lastTouchCube, currentCube);
					if (diagonalCube == null)
					{
						return;
					}

					// 始点以外が斜めにならないように
					// mb_min_tips_2
					if (this.firstCube && this.lastTouchCube == diagonalCube)
					{
						return;
					}

					// The old tip is kept so it can be set back to normal once the new tip takes
					// over.
					Cube tipsCube = this.lastTouchCube;

					this.lastTouchCube = currentCube;

					if (this.lastTouchCube != null && this.lastTouchCube.cubeState == Cube.CubeState.none)
					{
						if (firstCube)
						{
							SoundMgr.playSE("SE_cube_touch");

							this.lastTouchCube.Active(Cube.ActiveState.start);
							this.firstTouchCube = this.lastTouchCube;

							this.firstCube = false;
						}
						else
						{
							SoundMgr.playSE("SE_cube_select");

							tipsCube.Active(Cube.ActiveState.nomal);

							// A diagonal step adds the filler before the new tip, so each
							// consecutive pair in activeCubes shares a face.
							if (this.lastTouchCube != diagonalCube)
							{
								diagonalCube.Active(Cube.ActiveState.nomal);
								activeCubes.Add(diagonalCube);
							}

							this.lastTouchCube.Active(Cube.ActiveState.touch);
						}

						activeCubes.Add(this.lastTouchCube);
					}

					// Recolours the path each time it changes.
					CheckEnclose();
				}
				else if (currentCube.cubeState == Cube.CubeState.active
					|| currentCube.cubeState == Cube.CubeState.active_start
					|| currentCube.cubeState == Cube.CubeState.active_touch)
				{
					// 一つ前のキューブに戻ったら最後のキューブを解除
					if (1 < activeCubes.Count
						&& currentCube == activeCubes[activeCubes.Count - 2]
						&& this.lastTouchCube == activeCubes[activeCubes.Count - 1])
					{
						// Going back onto the second-to-last cube undoes the last one, so the tip
						// moves back a step.
						this.lastTouchCube.Invalid();
						activeCubes.Remove(this.lastTouchCube);
						this.lastTouchCube = currentCube;
						CheckEnclose();
					}
				}
	        }
	        else if (isRotate)
	        {
				RotateCube();
			}
		}
		else if (singleTouch.Up(MyTouch.SINGLE_TOUCH))
		{
			// The release fails when the tip is not next to the start, when either end is missing,
			// when the path is shorter than 4 (unless it began on owned territory), or when the
			// closing step is diagonal with no filler. Example: a 2x2 ring of four cubes is the
			// smallest loop that passes.
			bool isFaild = false;
			if (EncloseJudgment(this.firstTouchCube, this.lastTouchCube, true) == null)
			{
				isFaild = true;
			}

			if (this.firstTouchCube == null || this.lastTouchCube == null)
			{
				isFaild = true;
			}

			if (activeCubes.Count < 4 && !isFromTerrirory)
			{
				isFaild = true;
			}

			// mb_min_tips_2
			Cube diagonalCube = CheckDiagonalCube(this.firstTouchCube, this.lastTouchCube);
			if (diagonalCube == null)
			{
				isFaild = true;
			}

			if (!isFaild)
			{
				Success();
			}
			else if (!durationTouchMode)
			{
				// A failed release only discards the path when continuing is turned off.
				SoundMgr.playSE("SE_cube_unbroken");
				Miss();
			}
		}
	}

  //【処理】画面の回転
  private void RotateCube()
  {
    // Demo mode and a saved setting flag can both turn rotation off.
    if (DemoMgr.IsDemo(true))
    {
      return;
    }

		//シングルタッチの回転機能がオンの時だけ回転
    if (!SaveData.CheckFlag("SETTING_USE_SINGLE_TOUCH_ROTATE"))
    {
      return;
    }

    // Swapping the axes maps a horizontal drag to a turn about Y and a vertical drag to a turn
    // about X, scaled by 21.
    diffPos = new Vector3(singleTouch.diffPos.y, -singleTouch.diffPos.x, 0) * 7 * 3;

    //Y軸の回転だけを取り出す
    Quaternion cameraRotation = Camera.main.gameObject.transform.rotation;
    // Only the camera's yaw is kept, so the drag axes follow the camera heading but not its pitch.
    cameraRotation = Quaternion.Euler(new Vector3(0, cameraRotation.eulerAngles.y, 0));

    // With Time.deltaTime as the interpolation factor, each frame applies a share of the drag
    // vector that follows the frame time.
    Vector3 rotate = Vector3.Slerp(Vector3.zero, cameraRotation * diffPos, Time.deltaTime);

    gameObject.transform.Rotate(rotate, Space.World);
  }

	//【処理】囲んでいるかチェック
	private void CheckEnclose()
	{
		// With more than 3 cubes, the whole path turns "Enclose" when the tip is close enough to
		// the start to close it; otherwise every cube is reset and the start and tip get their
		// highlight materials.
		if (this.firstTouchCube != null && 3 < this.activeCubes.Count)
		{
			if (EncloseJudgment(this.firstTouchCube, this.lastTouchCube, false, true, true) != null)
			{
				foreach (Cube activeCube in activeCubes)
				{
					activeCube.ChangeMaterial("Enclose");
				}
			}
			else
			{
				foreach (Cube activeCube in activeCubes)
				{
					activeCube.ChangeMaterial("Active");
				}
			
				firstTouchCube.ChangeMaterial("ActiveStart");
                lastTouchCube.ChangeMaterial("ActiveTouch");
			}
		}
	}

	//【処理】囲んでいるか判定
	protected Cube EncloseJudgment(Cube first, Cube last, bool isFinish, bool isEncloseCheck = false, bool isSuport = false)
	{
		// The neighbourhood of last includes last itself, because CheckAdjacentCube lists the
		// checked cube first. Without the enclose check, finding first in it returns first. With
		// it, the two neighbourhoods are overlapped: a shared touchable normal cube is returned
		// (with isSuport it must also share a face with last), or first is returned when the
		// overlap is big enough.
		List<Cube> checkCubes = new List<Cube> { last };
		List<int> adjacents = CheckAdjacentCube(checkCubes, true);
		for (int i = 0; i < adjacents.Count; i++)
		{
			int index = adjacents[i];
			Cube adjacentCube = this.creator.cubes[index];
			if (adjacentCube == first)
			{
				if (!isEncloseCheck)
				{
					return adjacentCube;
				}

				checkCubes = new List<Cube> { first };
				List<int> firstAdjacents = CheckAdjacentCube(checkCubes, true);

				// For interior cells, 2D orthogonal neighbours share a 2x3 block of six indexes
				// (both cells included) and diagonal ones share four; in 3D, face neighbours share
				// 18, edge neighbours 12 and corner neighbours 8. The thresholds of 6 and 12 rest
				// on these counts.
				int matchCount = 0;
				foreach (int firstAdjacent in firstAdjacents)
				{
					foreach (int lastAdjacent in adjacents)
					{
						if (firstAdjacent == lastAdjacent)
						{
							matchCount++;

							Cube adjacentMatchCube = this.creator.cubes[firstAdjacent];
							if (adjacentMatchCube != null
								&& adjacentMatchCube.IsCanTouch()
								&& adjacentMatchCube.cubeState == Cube.CubeState.none
								&& adjacentMatchCube.type == Cube.Type.nomal)
							{
                if (!isSuport)
								{
									return adjacentMatchCube;
								}

								// lastに隣接したキューブを作る
								checkCubes = new List<Cube> { last };
								List<int> lastAdjacents = CheckAdjacentCube(checkCubes, true, false);
								for (int j = 0; j < lastAdjacents.Count; j++)
								{
									int lastAdjacentID = lastAdjacents[j];
									Cube lastAdjacentCube = this.creator.cubes[lastAdjacentID];
									if(lastAdjacentCube == adjacentMatchCube)
									{
										return adjacentMatchCube;
									}
								}
							}
						}
					}
				}

				if ((this.is3D && 12 <= matchCount) || (!this.is3D && 6 <= matchCount))
				{
					return first;
				}
			}

			// On the final check, a path that started on owned territory may also close on any
			// owned, untouched normal cube around last.
			if (isFinish)
			{
        if (isFromTerrirory
          && adjacentCube != null
          && adjacentCube.IsCanTouch()
          && adjacentCube.playerId == this.stageScene.currentPlayer.data.id
          && adjacentCube.cubeState == Cube.CubeState.none
          && adjacentCube.type == Cube.Type.nomal)
        {
					// オフセットが自分のキューブ
					return adjacentCube;
				}
			}
		}

		return null;
	}

	//【処理】キューブが斜めにないかチェック
	private Cube CheckDiagonalCube(Cube first, Cube last)
	{
		// Only axes that differ by exactly one count, since a difference of 0 or 2 or more is
		// skipped. Two or more such axes mean a diagonal step. For each of them, the cell at
		// last's coordinates with that axis taken from first is tried. Example: first (2,0,3) and
		// last (3,0,4) try (2,0,4), then (3,0,3).
		Cube diagonalLast = last;
		if (first != null && last != null)
		{
			int[] firstIndexs = first.GetIndexesToName();
			int[] lastIndexs = last.GetIndexesToName();

			List<int> oneStepAxes = new List<int>();
			for (int i = 0; i < firstIndexs.Length; i++)
			{
				if (firstIndexs[i] != lastIndexs[i])
				{
					int sub = 0;
					if (firstIndexs[i] < lastIndexs[i])
					{
						sub = lastIndexs[i] - firstIndexs[i];
					}
					else
					{
						sub = firstIndexs[i] - lastIndexs[i];
					}

					if (sub < 2)
					{
						oneStepAxes.Add(i);
					}
				}
			}

			// mb_hallow_2
			// mb_min_tips_2
			if (2 <= oneStepAxes.Count)
			{
				foreach (int oneStepAxis in oneStepAxes)
				{
          int[] checkIndexes = new int[] {
            lastIndexs[0],
            lastIndexs[1],
            lastIndexs[2]
          };

					checkIndexes[oneStepAxis] = firstIndexs[oneStepAxis];

					int holoowCubeIndex = this.creator.GetIndexToName(checkIndexes);
					// A filler must be unvisited, unowned, touchable, untouched and normal, and
					// must share a face with first; a cell that fails sets the result to null
					// before the next axis is tried.
					if (this.statuses[holoowCubeIndex] == 0
						&& this.creator.cubes[holoowCubeIndex] != null
						&& this.creator.cubes[holoowCubeIndex].playerId == 0
						&& this.creator.cubes[holoowCubeIndex].IsCanTouch()
						&& this.creator.cubes[holoowCubeIndex].cubeState == Cube.CubeState.none
						&& this.creator.cubes[holoowCubeIndex].type == Cube.Type.nomal)
					{
						// 隣接したキューブを作る
						List<int> checkCubes = CheckAdjacentCube(new List<Cube> { this.creator.cubes[holoowCubeIndex] }, true, false);
						for (int j = 0; j < checkCubes.Count; j++)
						{
							int checkCubeIndex = checkCubes[j];
							Cube checkCube = this.creator.cubes[checkCubeIndex];
							if (checkCube == first)
							{
								diagonalLast = this.creator.cubes[holoowCubeIndex];
								return diagonalLast;
							}
						}
					}
					else
					{
						diagonalLast = null;
					}
				}
			}
		}

		// A straight step returns last unchanged.
		return diagonalLast;
	}

	//【処理】囲まれた領土チェック
	protected void CheckTerritory()
	{
		List<List<int>> territorys = new List<List<int>>();

		// index0
		List<int> invalids = new List<int>();
		// Index 0 collects excluded cells and each later entry is one connected region of
		// untouched cubes found by the flood fill.
		territorys.Add(invalids);

		// index1
		for (int i = 0; i < statuses.Length; i++)
		{
			// Cells already marked 1 or 50 in this pass belong to a region that has been
			// collected, so they are skipped.
			if (statuses[i] > 0)
			{
				if (statuses[i] == 100)
				{
					territorys[0].Add(i);
				}
			}
			else
			{
				Cube checkCube = this.creator.cubes[i];
				if (checkCube == null
					|| checkCube.gameObject == null
					|| checkCube.cubeState != Cube.CubeState.none)
				{
					territorys[0].Add(i);
					statuses[i] = 100;
				}
				else
				{
					territorys.Add(CheckAdjacentCube(new List<Cube> { checkCube }, false));
				}
			}
		}

		// Each step confirms the smaller of entries 1 and 2 for the current player, so only the
		// largest region survives, with ties keeping the earlier one. Example: sizes 10, 3, 7
		// confirm 3, then 7, and 10 remains.
		while (territorys != null && 2 < territorys.Count)
		{
			List<int> targetIDs;
			if (territorys[1].Count < territorys[2].Count)
			{
				targetIDs = territorys[1];
				territorys.RemoveAt(1);
			}
			else
			{
				targetIDs = territorys[2];
				territorys.RemoveAt(2);
			}
			for (int i = 0; i < targetIDs.Count; i++)
			{
				this.creator.cubes[targetIDs[i]].Confirmed(stageScene.currentPlayer);
			}
		}

		for (int i = 0; i < statuses.Length; i++)
		{
			if (this.statuses[i] != 100)
			{
				this.statuses[i] = 0;
			}
		}
	}

	//【処理】本体からキューブの個数を取得
	protected void GetTerritory()
	{
		// Index 0 holds missing cells, index 1 owned cells, index 2 the cubes on the path, and
		// index 3 onward the flood-filled regions. The local list named activeCubes is separate
		// from the field.
		List<List<int>> territorys = new List<List<int>>();

		// index0
		List<int> convertInvalids = new List<int>();
		territorys.Add(convertInvalids);

		// index1
		List<int> convertSelfs = new List<int>();
		territorys.Add(convertSelfs);

		// index2
		List<int> activeCubes = new List<int>();
		territorys.Add(activeCubes);

		for (int i = 0; i < this.statuses.Length; i++)
		{
			if (this.statuses[i] > 0)
			{
				if (this.statuses[i] == 50)
				{
					territorys[1].Add(i);
				}
			}
			else
			{
				Cube checkCube = this.creator.cubes[i];
				if (checkCube == null
					|| checkCube.gameObject == null)
				{
					territorys[0].Add(i);
					this.statuses[i] = 100;
					continue;
				}
				else if (checkCube.playerId == this.stageScene.currentPlayer.data.id)
				{
					territorys[1].Add(i);
					this.statuses[i] = 50;
					continue;
				}
				else if (checkCube.cubeState == Cube.CubeState.active_touch
						   || checkCube.cubeState == Cube.CubeState.active_start
						   || checkCube.cubeState == Cube.CubeState.active)
                {
					territorys[2].Add(i);
					this.statuses[i] = 50;
					continue;
				}
				else
				{
					territorys.Add(CheckAdjacentCube(new List<Cube> { checkCube }, false));
				}
			}
		}

		List<int> convertIDs = new List<int>();
		// The path list at index 2 takes part in the same smaller-of-two comparison as the
		// regions, so every entry from index 2 on except the largest is queued for conversion.
		while (territorys != null && 3 < territorys.Count)
		{
			if (territorys[2].Count < territorys[3].Count)
			{
				convertIDs.AddRange(territorys[2]);
				territorys.RemoveAt(2);
			}
			else
			{
				convertIDs.AddRange(territorys[3]);
				territorys.RemoveAt(3);
			}
		}

		for (int i = 0; i < statuses.Length; i++)
		{
			if (statuses[i] != 100)
			{
				statuses[i] = 0;
			}
		}

		string json = JsonMapper<List<int>>.ToJson(convertIDs, true);
		// In a room the RPC targets all players, this client included, so ConfirmCubes runs once
		// everywhere.
		if (PhotonNetwork.inRoom)
		{
			photonView.RPC("ConfirmCubes", PhotonTargets.All, json, this.stageScene.currentPlayer.data.id);
		}
		else
		{
			ConfirmCubes(json, this.stageScene.currentPlayer.data.id);
		}
	}

	//【処理】東大数をチェック
	protected void ServiveCubeCount()
	{
		// HPバーの数から比率を算出する
		this.rate = Util.Rate(StageScene.selfPlayer.cubeCount, this.creator.total);
		if (StageScene.stageState == StageScene.StageState.play && this.rate >= 100)
		{
		}
	}

	//【処理】プレイヤーごとのキューブ数を取得
	protected void PlayerCubeCount()
	{
		// Recounts ownership from scratch for every player, by scanning all cubes once per player.
		foreach (PlayerUI playerUI in this.stageScene.playerMgr.players)
		{
			playerUI.cubeCount = 0;
			foreach (Cube cube in this.creator.cubes)
			{
				if (cube == null)
				{
					continue;
				}

				if (cube.playerId == playerUI.data.id)
				{
					playerUI.cubeCount++;
				}
			}
		}
	}

	//【処理】隣接のキューブが無いかをチェック
	public List<int> CheckAdjacentCube(List<Cube> checkCubes, bool onryOnce, bool isAll = true)
	{
		// With onryOnce, nothing is marked and there is no recursion. The result is the cube's own
		// index followed by its in-range neighbours: all 8 or 26 when isAll is set, otherwise the
		// 4 or 6 that share a face. Without onryOnce, this is a flood fill: it marks each cell 1,
		// marks owned cubes 50 and skips them, and recurses through face neighbours that are
		// untouched or dropped.
		List<int> returnCubes = new List<int>();
		for (int i = 0; i < checkCubes.Count; i++)
		{
			Cube checkCube = checkCubes[i];
			if (checkCube == null)
			{
				continue;
			}

			int[] indexes = checkCube.GetIndexesToName();
			int checkIndex = this.creator.GetIndexToName(indexes);

			// mb_min_tips_2
			if (this.statuses[checkIndex] == 0)
			{
				if (!onryOnce)
				{
					if (checkCube.playerId == this.stageScene.currentPlayer.data.id)
					{
						this.statuses[checkIndex] = 50;
						continue;
					}

					this.statuses[checkIndex] = 1;
				}

				returnCubes.Add(checkIndex);

				// mb_min_tips_2
				List<int> indexesSrc = new List<int>();
				// The 27 indexes are ordered y, then z, then x, so slot = (dy+1)*9 + (dz+1)*3 +
				// (dx+1); slot 13 is the cube itself and slots 4, 10, 12, 14, 16 and 22 are its
				// face neighbours.
				for (int j = -1; j < 2; j++)
				{
					for (int k = -1; k < 2; k++)
					{
						for (int l = -1; l < 2; l++)
						{
							indexesSrc.Add(this.creator.GetIndexToName(new int[] { indexes[0] + l, indexes[1] + j, indexes[2] + k }));
						}
					}
				}

				// mb_min_tips_2
				int[] offsets;
				if (this.is3D)
				{
					if (onryOnce && isAll)
					{
						indexesSrc.RemoveAt(13);
						offsets = indexesSrc.ToArray();
					}
					else
					{
						offsets = new int[] {
							indexesSrc[4],
							indexesSrc[10],
							indexesSrc[12],
							indexesSrc[14],
							indexesSrc[16],
							indexesSrc[22]
						};
					}
				}
				else
				{
					if (onryOnce && isAll)
					{
						indexesSrc.RemoveAt(13);
						// After slot 13 is removed, slots 9 to 16 are the eight cells that share
						// the cube's y level.
						offsets = indexesSrc.GetRange(9, 8).ToArray();
					}
					else
					{
						offsets = new int[]
						{
							indexesSrc[10],
							indexesSrc[12],
							indexesSrc[14],
							indexesSrc[16]
						};
					}
				}

				List<Cube> chekOffsets = new List<Cube>();
				for (int j = 0; j < offsets.Length; j++)
				{
					int offset = offsets[j];
					// Indexes outside 0 to totalScripts-1 are skipped.
					if (0 <= offset && offset < this.creator.totalScripts)
					{
						if (onryOnce)
						{
							returnCubes.Add(offset);
						}
						else
						{
							Cube offsetCube = this.creator.cubes[offset];
							
							// mb_min_tips_2
							if (offsetCube != null)
							{
								// A status of 0 here keeps a cell from being queued twice; the
								// status check at entry stops a repeated visit.
								if (offsetCube.cubeState == Cube.CubeState.none || offsetCube.cubeState == Cube.CubeState.drop)
								{
									int offsetStatus = this.statuses[offset];
									if (offsetStatus == 0)
									{
										chekOffsets.Add(offsetCube);
									}
								}
							}
						}
					}
				}

				if (chekOffsets != null && 0 < chekOffsets.Count)
				{
					returnCubes.AddRange(CheckAdjacentCube(chekOffsets, onryOnce, isAll));
				}
			}
		}

		return returnCubes;
	}

	//【処理】復活できるキューブをチェック
	public List<Vector3> CheckAdjacentDropCube(Cube checkCube)
	{
		// Returns the positions of face neighbours whose GameObject is inactive, and only when the
		// cube itself is still unvisited.
		List<Vector3> returnCubes = new List<Vector3>();

		int[] indexes = checkCube.GetIndexesToName();
		int checkIndex = this.creator.GetIndexToName(indexes);

		if (this.statuses[checkIndex] == 0)
		{
			List<int> indexesSrc = new List<int>();
			for (int j = -1; j < 2; j++)
			{
				for (int k = -1; k < 2; k++)
				{
					for (int l = -1; l < 2; l++)
					{
						indexesSrc.Add(this.creator.GetIndexToName(new int[] { indexes[0] + l, indexes[1] + j, indexes[2] + k }));
					}
				}
			}

			int[] offsets;
			if (this.is3D)
			{
				offsets = new int[]
				{
					indexesSrc[4],
					indexesSrc[10],
					indexesSrc[12],
					indexesSrc[14],
					indexesSrc[16],
					indexesSrc[22]
				};
			}
			else
			{
				offsets = new int[]
				{
					indexesSrc[10],
					indexesSrc[12],
					indexesSrc[14],
					indexesSrc[16]
				};
			}

			foreach (int offset in offsets)
			{
				if (0 <= offset && offset < this.creator.totalScripts)
				{
					if (this.creator.cubes[offset] != null && !this.creator.cubes[offset].gameObject.GetActive())
					{
						returnCubes.Add(this.creator.cubes[offset].pos);
					}
				}
			}
		}

		return returnCubes;
	}

	//【処理】復活
	public void ReviveCube(Vector3 pos)
	{
		// A revived cube goes back under the cube holder, and its status is cleared so the flood
		// fills see it again, even if it was marked 100.
		foreach (Cube cube in this.creator.cubes)
		{
			if (cube != null && cube.pos == pos)
			{
				cube.gameObject.transform.SetParent(creator.cubeHolder.transform);
				cube.Revive();
				this.statuses[this.creator.GetIndexToName(cube.GetIndexesToName())] = 0;
			}
		}
	}

	/// <summary>
	/// Creator index of the cube most recently added by AddActiveCubes.
	/// </summary>
	int preId;

	//【処理】プレイヤーのキューブ情報を更新
	[PunRPC]
	public void ConfirmCubes(string jsonSt, int playerId)
	{
		PlayerUI player;
		// Any id other than the self player's resolves to players[1].
		if (playerId == StageScene.selfPlayer.data.id)
		{
			player = StageScene.selfPlayer;
		}
		else
		{
			player = this.stageScene.playerMgr.players[1];
		}

		List<int> convertIDs = JsonMapper<int>.createInts(jsonSt);

		for (int i = 0; i < convertIDs.Count; i++)
		{
			int convertID = convertIDs[i];
			// Out-of-range IDs, missing cubes and cubes the player already owns are all skipped.
			if (convertID < 0 || this.creator.totalScripts <= convertID)
			{
				continue;
			}

			Cube confirmdCube = this.creator.cubes[convertID];
			if (confirmdCube == null)
			{
				continue;
			}

			if (confirmdCube.playerId != player.data.id)
			{
				confirmdCube.Confirmed(player);
			}
		}

		// Every client clears its path and recounts after applying the conversion.
		ResetTouch();

        PlayerCubeCount();
	}

	// 内側の領土をチェック
	protected void CheckInsideTerritory()
	{
		// Index 0 holds missing cells and index 1 the walls (cubes neither untouched nor dropped,
		// marked 50); each later entry is a region found by CheckAdjacentCubeNew.
		List<List<int>> territorys = new List<List<int>>();

		// index0
		List<int> invalids = new List<int>();
		territorys.Add(invalids);

		// index1
		List<int> confirmedAdjacents = new List<int>();
		territorys.Add(confirmedAdjacents);

		for (int i = 0; i < statuses.Length; i++)
		{
			if (statuses[i] > 0)
			{
				if (statuses[i] == 100)
				{
					territorys[0].Add(i);
				}
			}
			else
			{
				Cube checkCube = this.creator.cubes[i];
				if (checkCube == null
					|| checkCube.gameObject == null)
				{
					territorys[0].Add(i);
					statuses[i] = 100;
				}
				else if (checkCube.cubeState != Cube.CubeState.none && checkCube.cubeState != Cube.CubeState.drop)
				{
					territorys[1].Add(i);
					statuses[i] = 50;
				}
				else
				{
					territorys.Add(CheckAdjacentCubeNew(new List<Cube> { checkCube }, false));
				}
			}
		}

		// index 0 100
		// index 1 確定して次ゾーン以下
		// index n 以下チェック以降　全部

		while (territorys != null && (this.is3D ? 3 : 2) < territorys.Count)
		{
			// In 3D, the smaller-of-two comparison runs from index 2, so only the largest region
			// stays unclaimed. In 2D, each region is claimed only when its first cell is walled in
			// on all four sides.
			List<int> targetIDs = new List<int>();

			if (this.is3D)
			{
				if (territorys[2].Count < territorys[3].Count)
				{
					targetIDs = territorys[2];
					territorys.RemoveAt(2);
				}
				else
				{
					targetIDs = territorys[3];
					territorys.RemoveAt(3);
				}
			}
			else
			{
				if (CheckInside2D(territorys[2][0]))
				{
					targetIDs = territorys[2];
				}
				territorys.RemoveAt(2);
			}

			for (int i = 0; i < targetIDs.Count; i++)
			{
				this.creator.cubes[targetIDs[i]].Confirmed(stageScene.currentPlayer);
			}
		}

		// Only 1 marks are cleared here; the 50 marks are left for CheckTerritory's final reset.
		for (int i = 0; i < statuses.Length; i++)
		{
			if (this.statuses[i] == 1)
			{
				this.statuses[i] = 0;
			}
		}
	}

	/// <summary>
	/// Scans +x, -x, +z and -z from the cell until the grid edge. Each direction counts once when
	/// it meets a cube that is neither untouched nor dropped. Example: walls in all four directions
	/// give 4 and true; one open side gives 3 and false.
	/// </summary>
	private bool CheckInside2D(int cubeIndex)
	{
		Cube cube = this.creator.cubes[cubeIndex];
		int[] indexes = cube.GetIndexesToName();

		int wallCounter = 0;

		int start = indexes[0] + 1;
		for (int i = start; i < this.creator.data.width; i++)
		{
			int index = this.creator.GetIndexToName(new int[] { i, indexes[1], indexes[2] });
			if (0 <= index)
			{
				Cube wall = this.creator.cubes[index];
				if (wall != null && wall.cubeState != Cube.CubeState.none && wall.cubeState != Cube.CubeState.drop)
				{
					wallCounter++;
					break;
				}
			}
		}

		start = indexes[0] - 1;
		for (int i = start; 0 <= i; i--)
		{
			int index = this.creator.GetIndexToName(new int[] { i, indexes[1], indexes[2] });
			if (0 <= index)
			{
				Cube wall = this.creator.cubes[index];
				if (wall != null && wall.cubeState != Cube.CubeState.none && wall.cubeState != Cube.CubeState.drop)
				{
					wallCounter++;
					break;
				}
			}
		}

		start = indexes[2] + 1;
		for (int i = start; i < this.creator.data.dipth; i++)
		{
			int index = this.creator.GetIndexToName(new int[] { indexes[0], indexes[1], i });
			if (0 <= index)
			{
				Cube wall = this.creator.cubes[index];
				if (wall != null && wall.cubeState != Cube.CubeState.none && wall.cubeState != Cube.CubeState.drop)
				{
					wallCounter++;
					break;
				}
			}
		}

		start = indexes[2] - 1;
		for (int i = start; 0 <= i; i--)
		{
			int index = this.creator.GetIndexToName(new int[] { indexes[0], indexes[1], i });
			if (0 <= index)
			{
				Cube wall = this.creator.cubes[index];
				if (wall != null && wall.cubeState != Cube.CubeState.none && wall.cubeState != Cube.CubeState.drop)
				{
					wallCounter++;
					break;
				}
			}
		}

		if (4 <= wallCounter)
		{
			return true;
		}

		return false;
	}

	// 隣接したキューブを調べる(新ルール)
	public List<int> CheckAdjacentCubeNew(List<Cube> checkCubes, bool onryOnce)
	{
		// The same flood fill as CheckAdjacentCube without the owned-cube case. Neighbours are
		// marked as they are met: 100 for missing and 50 for walls, and only unvisited untouched
		// or dropped cubes are expanded.
		List<int> returnCubes = new List<int>();
		for (int i = 0; i < checkCubes.Count; i++)
		{
			Cube checkCube = checkCubes[i];

			int[] indexes = checkCube.GetIndexesToName();
			int checkIndex = this.creator.GetIndexToName(indexes);

			if (statuses[checkIndex] == 0)
			{
				if (!onryOnce)
				{
					statuses[checkIndex] = 1;
				}

				returnCubes.Add(checkIndex);

				// mb_min_tips_2
				List<int> indexesSrc = new List<int>();
				for (int j = -1; j < 2; j++)
				{
					for (int k = -1; k < 2; k++)
					{
						for (int l = -1; l < 2; l++)
						{
							indexesSrc.Add(this.creator.GetIndexToName(new int[] { indexes[0] + l, indexes[1] + j, indexes[2] + k }));
						}
					}
				}

				// mb_min_tips_2
				int[] offsets;
				if (this.is3D)
				{
					if (onryOnce)
					{
						indexesSrc.RemoveAt(13);
						offsets = indexesSrc.ToArray();
					}
					else
					{
						offsets = new int[] {
							indexesSrc[4],
							indexesSrc[10],
							indexesSrc[12],
							indexesSrc[14],
							indexesSrc[16],
							indexesSrc[22]
						};
					}
				}
				else
				{
					if (onryOnce)
					{
						indexesSrc.RemoveAt(13);
						offsets = indexesSrc.GetRange(9, 8).ToArray();
					}
					else
					{
						offsets = new int[]
						{
							indexesSrc[10],
							indexesSrc[12],
							indexesSrc[14],
							indexesSrc[16]
						};
					}
				}

				List<Cube> chekOffsets = new List<Cube>();
				for (int j = 0; j < offsets.Length; j++)
				{
					int offset = offsets[j];
					if (0 <= offset && offset < this.creator.totalScripts)
					{
						if (onryOnce)
						{
							returnCubes.Add(offset);
						}
						else
						{
							Cube offsetCube = this.creator.cubes[offset];
							
							if (offsetCube == null
								|| offsetCube.gameObject == null)
							{
								statuses[offset] = 100;
							}
							else if (offsetCube.cubeState != Cube.CubeState.none && offsetCube.cubeState != Cube.CubeState.drop)
							{
								statuses[offset] = 50;
							}
							else if (statuses[offset] == 0)
							{
								chekOffsets.Add(offsetCube);
							}
						}
					}
				}

				if (chekOffsets != null && 0 < chekOffsets.Count)
				{
					returnCubes.AddRange(CheckAdjacentCubeNew(chekOffsets, onryOnce));
				}
			}
		}

		return returnCubes;
	}

	/// <summary>
	/// Counts down from time (5 seconds by default) while play lasts, updating the display each
	/// frame, then hides it; the game ends if the stage is still in play.
	/// </summary>
	IEnumerator CountDown(float time = 5.0f)
	{
		while (0 < time && StageScene.stageState == StageScene.StageState.play)
		{
			time -= Time.deltaTime;
			this.stageScene.timeMgr.ShowCount(true, time);
			yield return new WaitForSeconds(Time.deltaTime);
		}

		this.stageScene.timeMgr.ShowCount(false, 0);

		if (StageScene.stageState == StageScene.StageState.play)
		{
			this.stageScene.ChangeStageState(StageScene.StageState.gameOver);
		}
	}
}
