/*
 * Sets up the multiplayer menu with the multi stage list and starts a game. Offline play loads
 * Stage for two players at once. Online play needs a registered name and LifeMgr.Consume(1) to
 * return true; otherwise it opens the registration or movie dialog.
 */
using UnityEngine;

public class MultiSelect : SceneBase {

	protected override void Start () {
		base.Start();
		SoundMgr.setSounds("normal");
		RoundData.clear();
		GameData.stages = GameData.appData.multiStages;
		// The multi stage list must hold at least one entry, or indexing it throws.
		GameData.stage = GameData.stages[0];
	}

	/**
	 * オフラインボタンがクリックされたとき
	 * オフラインで対戦します。
	 */
	public void offlineButtle(){		
		gameMgr.setPlayerSize(2);
		gameMgr.loadScene("Stage");
	}

	/** 
	 * 対戦ボタンがクリックされたとき
	 * 対戦待機画面へ遷移します。
	 * 対戦待機画面の初期化処理中にImpactorオブジェクトなど設置されるため
	 * 画面遷移後もBGM等は連続する音楽にしておく必要がある
	 */
	public void GameStart () {
		PlayerData player = PlayerData.GetData ();

		// userがいなければ登録画面に飛ばす
		if ((player == null) || player.name.Equals ("Player1")) {
			UserRegistrationDialog.Create();
		} else {
			if((LifeMgr.Consume(1))){
				gameMgr.setPlayerSize(2);
				gameMgr.loadScene("RandomMatching");
			}else{				
				LifeMgr.OpenMovieDialog(this);
			}
		}

	}
}
