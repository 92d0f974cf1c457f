/*
 * Provides scene and progress actions called from buttons and other scripts. It picks single or
 * multi mode, loads stages and scenes while recording the previous scene name for backScene,
 * pauses by toggling Time.timeScale, and restarts stages through reloadStage. StageClear writes
 * first-clear counts, area completion, area unlock and star bonus flags, and does nothing during
 * demos. StageClearAll applies it in bulk. The remaining methods apply settings, wipe saved data,
 * play sound effects, open the store page and upload stage data to a web API.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;

public class GameMgr : MonoBehaviour
{

    public void setPlayerSize(int size)
    {
        if (size <= 1)
        {
            StageScene.gameMode = StageScene.GameMode.single;
        }
        else
        {
            StageScene.gameMode = StageScene.GameMode.multi;
        }
    }

    /// <summary>
    /// The scene switches only when GameData.SetStage reports success.
    /// </summary>
    public void loadStage(int stageNumber, int areaNum = 0, string sceneName = "Stage")
    {
		if (GameData.SetStage (stageNumber, areaNum, false)) {
			loadSceneFadeOut(sceneName, true);
		}
    }

	public void loadNextStage() {
		loadStage (GameData.stage.number + 1, 0);
	}

    public void loadScene(string name)
    {
        saveSceneName(name);
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }

	/// <summary>
	/// An empty name falls back to the recorded previous scene.
	/// </summary>
	public void backScene(string name) {
		if (name.Length == 0) {
			name = GameData.preScene;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene( name );
	}

    /// <summary>
    /// The current scene is recorded as the previous one only when moving to a different scene, so
    /// reloading the same scene keeps the earlier back target.
    /// </summary>
    private static void saveSceneName(string sceneName)
    {
        if (sceneName != UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            GameData.preScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    public static void loadSceneFadeOut(string name, bool beforeSceneSave = true, float fadeTime = 0.3f)
    {
        if (beforeSceneSave)
            saveSceneName(name);

        // Uses SceneFade's fading load when its instance exists. Otherwise it loads immediately.
        if( SceneFade.Instance != null )
        {
            SceneFade.Instance.LoadLevel(name, fadeTime);
			return;
		}
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }

	/// <summary>
	/// Restarts the current stage and can also be invoked as an RPC. Demo replays are not counted
	/// as failures. If time is stopped, pause() flips it back to 1 first.
	/// </summary>
	[PunRPC]
    public void reloadStage(bool forDemoPlay = false)
    {
        if(!forDemoPlay) {
	        StageScene.failureCount++;
		}
		if(Time.timeScale == 0) {
			pause ();
		}
		GameData.isReload = true;

		// Demo replays and area 1 restart with no further checks. In a Photon room only the master
		// client reloads, and other clients forward the call to it. Offline, a reload costs one
		// life unless chapture mode is on. With no life left, the Result scene loads instead.
		if (forDemoPlay || GameData.stage.areaNum == 1) {
			GoToStage();
			return;
		}

		if(PhotonNetwork.inRoom) {
            if (PhotonNetwork.isMasterClient)
			{
				GoToStage();
			}
			else
			{
                PhotonView view = GetComponent<PhotonView>();
                view.RPC("reloadStage", PhotonTargets.MasterClient);
            }
		} else {
			if ( GameData.isChaptureMode || LifeMgr.Consume()) {
				GoToStage();
                UnityEngine.Analytics.Analytics.CustomEvent("Stage Reload " + GameData.StageName, new Dictionary<string, object>
                {
                });
            } else {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Result");
			}
        }
        
    }

    /// <summary>
    /// A negative timeScale, the default, means the current one is used. Zero is treated as paused
    /// and any other value as running, so pause() toggles. pause(0) always resumes.
    /// </summary>
    public void pause(float timeScale = -1)
    {
		if( timeScale < 0 ) {
        	timeScale = Time.timeScale;
		}

        if (timeScale == 0)
        {
            Time.timeScale = 1f;
            SoundMgr.audioUnPause();
        }
        else
        {
            Time.timeScale = 0f;
            SoundMgr.audioPause();
        }
    }

    /// <summary>
    /// Wipes every PlayerPrefs key, not only game progress, then returns to Title.
    /// </summary>
    public void DataReset()
    {
        Toast.Create("データを削除しました。", 2.0f).Show();
        GameData.Reset();
		Pgs.isShowed = false;
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
    }

    public void playSE(string se)
    {
        GameObject sound = GameObject.FindGameObjectWithTag("Sound");
        if( sound != null ) {
			SoundMgr soundMgr = sound.GetComponent <SoundMgr> ();
			soundMgr.mAudios [SoundMgr.SE].PlayOneShot (soundMgr.ses_def [se]);				
		}else{
			Debug.Log("サウンドマネージャー null");
		}

    }

	/// <summary>
	/// Records one clear of sd. The first clear updates area progress and unlocks, and every clear
	/// adds a star count.
	/// </summary>
	public void StageClear(StageData sd, bool isDebug = false) {
		if (DemoMgr.IsDemo ()) {
			return;
		}

		/// 新規クリアの場合の処理
		int clearCount = SaveData.GetClearCount (sd);
		// Only on a stage's first clear is the per-area counter raised.
		if (clearCount == 0) {
			int currentAreaClearCount = PlayerPrefs.GetInt ("STAGE_CLEAR_COUNT_" + sd.areaNum) + 1;
			PlayerPrefs.SetInt ("STAGE_CLEAR_COUNT_" + sd.areaNum, currentAreaClearCount);

			// areas is zero-based while areaNum starts at 1.
			AreaData areaData = GameData.appData.areas [sd.areaNum - 1];
			int areaStagesCount = areaData.stages.Count;
			// When the first-clear count equals the area's stage count, the area is flagged
			// complete and its achievement is reported at 100. Areas other than 1 also set the
			// completion bonus flag.
			if (currentAreaClearCount == areaStagesCount) {
				SaveData.SetFlag ("AREA_COMPLETE_" + sd.areaNum, 1);
				if (sd.areaNum != 1) {
					SaveData.SetFlag ("AREA_COMPLETE_BONUS", 1);
					if (sd.areaNum == 26) {
						MenuScene.clearZStage = true;
					}
				}
				UnityEngine.Social.ReportProgress(areaData.androidAchievementId, 100, (success) => {
				});
			}

			int releaseAreaNum = sd.areaNum + 1;
			// エリア１はただのチュートリアルエリア扱いなので条件が少し違う
			if ((sd.areaNum != 1 && currentAreaClearCount >= (areaStagesCount * 8 / 10)) || (sd.areaNum == 1 && currentAreaClearCount == areaStagesCount)) {
				// A stored release value of 2 is left alone. Otherwise the next area gets 1, or 2
				// when the current area is area 1, the call is a debug one, or the current area is
				// complete. newReleaseAreaNumber becomes -1 when the next area is missing or has
				// no stages.
				if (PlayerPrefs.GetInt ("AREA_RELEASE_" + releaseAreaNum) != 2) {
					if( GameData.appData.areas.Count >= releaseAreaNum ) {
						if (GameData.appData.areas [releaseAreaNum - 1].stages != null && GameData.appData.areas [releaseAreaNum - 1].stages.Count > 0) {
							int releaseCount = 1;
							if( sd.areaNum == 1 || isDebug ) {
								releaseCount = 2;
							}else if( SaveData.CheckFlag( "AREA_COMPLETE_" + sd.areaNum ) ) {
								releaseCount = 2;
							}
							SaveData.SetFlag ("AREA_RELEASE_" + releaseAreaNum, releaseCount);
							MenuScene.newReleaseAreaNumber = releaseAreaNum;
						} else {
							MenuScene.newReleaseAreaNumber = -1;
						}
					}else{
						MenuScene.newReleaseAreaNumber = -1;
					}
				}
			}
			CheckAllStageClear();
		}

		/// 星獲得時の処理
		clearCount += 1;
		SaveData.SetClearCount (sd, clearCount);
		if (GameData.selectAreaNumber != 1) {
			if (clearCount == 10) {
				SaveData.SetFlag ("STAGE_COMPLETE_BONUS", 1);
			} else if (clearCount == 5) {
				SaveData.SetFlag ("FIVE_STAR_BONUS", 1);
			}
		}
	}

	/// <summary>
	/// Area 1 is skipped: with lastAreaNumber 26, flags AREA_COMPLETE_2 through AREA_COMPLETE_26
	/// are checked, and any missing one stops the check.
	/// </summary>
	private void CheckAllStageClear() {
		for (int i = 1; i < MenuScene.lastAreaNumber; i++) {
			if (!SaveData.CheckFlag ("AREA_COMPLETE_" + (i + 1))) {
				return;
			}
		}
		MenuScene.allStageClear = true;
	}

	/// <summary>
	/// "All" and "Area" pass isDebug true, so their unlocks use release value 2. "AreaNoReward"
	/// clears the first seven stages of the current area, and "Self" clears only the current stage.
	/// </summary>
	public void StageClearAll (string type) {
		if (!SaveData.CheckFlag ("LOOK_TUTORIAL")) {
			SaveData.SetFlag ("LOOK_TUTORIAL", 1);
		}
		switch (type) {
		case "All":
			if (GameData.stages == null || GameData.stages.Count <= 0 || GameData.appData == null) {
				GameData.Init ();
			}
			GameData.stages = GameData.appData.stages;
			foreach (StageData sd in GameData.stages) {
				StageClear (sd, true);
			}
			Toast.Create ("すべてのステージをクリア", 1.0f).Show (); 
			break;
		case "Area":
			foreach (StageData sd in GameData.area.stages) {
				StageClear (sd, true);
			}
			Toast.Create ("エリア内のステージをクリア", 1.0f).Show (); 
			break;
		case "AreaNoReward":
			for (int i = 0; i < 7; i++) {
				StageClear (GameData.area.stages [i]);
			}
			Toast.Create ("エリア内のステージをクリア", 1.0f).Show (); 
			break;
		case "Self":
			StageClear (GameData.stage);
			break;
		}
	}

	/// <summary>
	/// Multiplayer returns to MultiSelect. Single play resets the failure count and marks the
	/// return for the menu.
	/// </summary>
	public static void ExitStage() {
        SoundMgr.playSE("SE_back_btn");

        if (StageScene.gameMode == StageScene.GameMode.multi)
        {
            loadSceneFadeOut("MultiSelect");
        }
        else
        {

			StageScene.failureCount = 0;

			/// ステージから戻った盛を表すフラグ
			MenuScene.isBackToStage = true;
			loadSceneFadeOut("Menu");
        }
	}

	public void Setting() {
		SettingDialog.Create ();
	}

	/// <summary>
	/// Applies the saved setting to the JairoRotate on the object named CenterPoint, when both
	/// exist.
	/// </summary>
	public static void SetJairo() {
		GameObject centerPoint = GameObject.Find ("CenterPoint");
		if (centerPoint != null) {
			JairoRotate jairoScript = centerPoint.GetComponent <JairoRotate> ();
			if (jairoScript != null) {
				jairoScript.canMove = SaveData.CheckFlag ("SETTING_USE_JAIRO");
			}
		}
	}

	/// <summary>
	/// durationTouchMode is the inverse of the saved flag.
	/// </summary>
	public static void SetDurationEnclose() {
		GameObject stage = GameObject.Find ("Stage");
		if (stage != null) {
			CubeMgr cmScript = stage.GetComponent <CubeMgr> ();
			if (cmScript != null) {
				cmScript.durationTouchMode = !SaveData.CheckFlag ("SETTING_USE_DURATION_ENCLOSE");
			}
		}
	}

	/// <summary>
	/// Opens the store page on Android or iOS. Other platforms only log the address.
	/// </summary>
	public static void Rate() {
		if (Util.IsAndroid () || Util.IsIOS ()) {
			Application.OpenURL ("market://details?id=com.example.Cubedrop");
		} else {
			Debug.Log ("StoreURL: market://details?id=com.example.Cubedrop");
		}
	}

    /// <summary>
    /// Blocks touches with the CantTouchView prefab, then reloads after one second of scaled time.
    /// </summary>
    public IEnumerator reloadStageWait()
    {
        GameObject obj = Resources.Load<GameObject>("Prefabs/UI/CantTouchView");
        Instantiate(obj);
		yield return new WaitForSeconds (1.0f);

		GoToStage();
	}

	private void GoToStage() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Reload");
		UnityEngine.SceneManagement.SceneManager.LoadScene("Stage");
	}

	/// <summary>
	/// A registration dialog opens instead when there is no player data or the name is still
	/// Player1. Otherwise, after confirmation, the user name and the JSON of all stages or the
	/// current stage are posted. An "OK" result shows its message, and any other result lists its
	/// errors one per line.
	/// </summary>
	public void SendData(bool isAll) {
		PlayerData pd = PlayerData.GetData ();
		if (pd == null || pd.name.Equals ("Player1")) {
			UserRegistrationDialog.Create ();
		} else {
			string questionMsg = "ステージデータを\n送信しますか？";
			string url = "http://stage-api.example/api/";

			if (isAll) {
				questionMsg = "すべての" + questionMsg;
				url += "stage_regist_all";
			} else {
				url += "stage_regist";
			}

			Dialog dialog = Dialog.Create ("API送信", questionMsg, false);
			dialog.SetPositiveButton ("送信", () => {
				Dictionary<string, string> postData = new Dictionary<string, string>();
				postData.Add("user_name", pd.name);
				if (isAll) {
					postData.Add ("data", JsonMapper<List<StageData>>.ToJson (GameData.stages, true));
				} else {
					postData.Add ("data", JsonMapper<StageData>.ToJson (GameData.stage, true));
				}
				StartCoroutine (WWWApi.Request (url, postData, (result, error) => {
					Debug.Log (result);
					if (error != null) {
						Dialog.Create ("エラー", error).Open (0.5f);
					} else {
						ResultData data = JsonMapper<ResultData>.createModel (result);
						if (data != null) {
							/// OK
							if( data.result.Equals ("OK") ) {
								Toast.Create (data.message).Show ();
							} else {
								string errorMsg = string.Empty;
								foreach (string eraorData in data.errors) {
									errorMsg += eraorData + "\n";
								}
								Dialog.Create (data.message, errorMsg).Open (0.5f);
							}
						}
					}
				}));
			});
			dialog.SetNegativeButton ("キャンセル", () => {
			});
			dialog.Open (0.5f);
		}
	}

	/// <summary>
	/// A new, non-copied stage inherits the current stage's cube prefab. It is then appended and
	/// saved with SetData.
	/// </summary>
	public static void CreateStage(bool isCopy = false) {
		StageData stageData = GameData.CreateStage (isCopy);
		if (!isCopy) {
			stageData.cube.prefabName = GameData.stage.cube.prefabName;
		}
		GameData.stages.Add (stageData);
		GameData.SetData ();
	}

}
