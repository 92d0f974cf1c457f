/*
 * Receives reward-video status callbacks and turns them into on-screen log lines, analytics
 * events, a saved watch counter and pausing or resuming of game audio. Awake finds the component
 * on the object named AdfurikunMovieRewardUtility. Start registers this GameObject with that
 * component, and MovieRewardCallback is then called with a status code, network name and message.
 * Each log line is prepended to logText, which OnGUI draws only in debug builds with isDebug
 * ticked.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using System;

/*
	Adfurikun 動画リワード用クラス
*/
public class AdfurikunMovieRewardBehaviour : MonoBehaviour {
	[SerializeField] protected bool isDebug = false;
	/// <summary>
	/// Stays null when no object named AdfurikunMovieRewardUtility exists at Awake; Start then
	/// skips registration and the first log line.
	/// </summary>
	protected AdfurikunMovieRewardUtility au;
	protected string logText = string.Empty;

	/*
		Awake
	*/
	public virtual void Awake () {

		// Reward設定
		GameObject obj = GameObject.Find ("AdfurikunMovieRewardUtility");
		if (obj != null){
			au = obj.GetComponent<AdfurikunMovieRewardUtility>();
		}
	}
	/*
		Start
	*/
	public virtual void Start () {

		if ( au != null){

			// MovieRewardSrcObject設定
			au.setMovieRewardSrcObject(gameObject);
			addLog("読込開始");
		}
	}
	/*
		Pause
	*/
	void OnApplicationPause (bool pauseStatus) {
		//一定の長さで復帰すると向きが治らない
		if (pauseStatus) { // アプリがバックグラウンドで実行されているか
		} else {
			// Every resume forces portrait orientation; going to background changes nothing.
			Screen.orientation = ScreenOrientation.Portrait;
		}
	}

	/*
		OnGUI
	*/
	public virtual void OnGUI () {
		if (Debug.isDebugBuild && isDebug){
			GUIStyle style = new GUIStyle ();
			style.fontSize = 0x18;
			style.alignment = TextAnchor.UpperLeft;
			style.normal.textColor = Color.white;
			Rect rect = new Rect (0, Screen.height-300, Screen.width, 300);
			GUI.Box (rect, string.Empty);
			GUI.Box (rect, this.logText,style);
		}
	}

	/*
		ログ出力
	*/
	protected void addLog (string str) {
		// Newest line first, wrapped in a rich-text size tag; logText is only ever prepended to.
		logText = "<size=18>"+System.DateTime.Now.ToString("HH:mm:ss: ")+str+"</size>"+"\n" + logText;
	}

	/*
		MovieRewardCallback
	*/
	public virtual void MovieRewardCallback (ArrayList vars) {
		// vars must hold the status code, network name and message in that order, with those
		// types, or the casts throw.
		int value = (int)vars[0];
		string adnetwork_name = (string)vars[1];

		string message = (string)vars[2];
		// Audio is paused only on PLAYING and resumed on NOT_PREPARED, FINISHED_PLAYING and
		// INVALID_STATE; PREPARED and CLOSED leave it alone, and unknown codes are ignored.
		switch (value) {
		case 0: //NOT_PREPARED:
			addLog(string.Empty+adnetwork_name+":準備が未完了");
			Analytics.CustomEvent("MovieReward NotPrepared", new Dictionary<string, object>());
			SoundMgr.audioUnPause();
			break;
		case 1: //PREPARED:
			addLog(string.Empty+adnetwork_name+":準備完了");
			break;
		case 2: //PLAYING:
			addLog(string.Empty+adnetwork_name+":再生開始("+message+")");
			SoundMgr.audioPause();
			break;
		case 3: //FINISHED_PLAYING:
			addLog(string.Empty+adnetwork_name+":再生完了");
			// With no saved key the default 0 makes the first finished video count 1.
			int watchCount = PlayerPrefs.GetInt("MOVIE_WATCH_COUNT", 0) + 1;
			PlayerPrefs.SetInt("MOVIE_WATCH_COUNT", watchCount);
			Debug.Log("動画閲覧回数： " + watchCount + "回");
			Analytics.CustomEvent("MovieReward FinishedPlaying", new Dictionary<string, object>());

			SoundMgr.audioUnPause();
			break;
		case 4: //INVALID_STATE:
			addLog(string.Empty+adnetwork_name+":再生失敗");
			SoundMgr.audioUnPause();
			break;
		case 5: //CLOSED:
			addLog(string.Empty+adnetwork_name+":動画を閉じた");
			break;
		default:
			break;
		}
	}
}
