/*
 * Connects to Photon, joins or creates a two-player room, and moves both clients to the Stage
 * scene once the room is full. Awake checks reachability, starts the connection and starts a watch
 * that polls the network. Start sets the Photon player name and a "user_id" custom property. Once
 * in the lobby the client tries a random room and creates one if that fails. When the room fills,
 * each client stores its opponent in GameData, shows the opponent's name, and after two seconds
 * only the master client loads the stage. A network loss opens one dialog whose button disconnects
 * and returns to MultiSelect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// ランダムマッチングシーン
/// </summary>
public class RandomMatchingScene : Photon.PunBehaviour
{
	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text messageText;

	private Dialog leaveDialog;

	/// <summary>
	/// Set by Matched; once it is true, OnGUI rewrites both texts every frame.
	/// </summary>
	bool isMatched = false;

	private GameMgr gameMgr;

	public void Awake()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			ShowLeaveDialog ("ネットワークが見つかりません", "ネットワークが見つかりません。\n電波の良い場所でリトライしてください。");
		} else {
			PhotonNetwork.automaticallySyncScene = true;
			PhotonNetwork.autoJoinLobby = true;
			// Only a fresh peer connects; any other state is just logged.
			if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated) {
				PhotonNetwork.ConnectUsingSettings ("0.1");
			} else {
				Debug.Log ("Photon接続状態: " + PhotonNetwork.connectionStateDetailed);
			}

			StartCoroutine (CheckNetwork());
		}
			
	}

	void Start () {
		gameMgr = GetComponent<GameMgr> ();
		// ユーザデータの取得
		PlayerData player = PlayerData.GetData ();

		if ((player == null) || player.name.Length == 0) {
			gameMgr.loadScene("MultiSelect");
		} else {
			PhotonNetwork.playerName = player.name;

			// カスタムプロパティを定義
			ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
			customProperties.Add("user_id", player.id);
			PhotonNetwork.SetPlayerCustomProperties(customProperties);
		}
	}
		
	/// <summary>
	/// ゲームのインストラクションを表示する
	/// </summary>
	public void OnGUI()
	{
		if (this.isMatched) {	
			titleText.text = "対戦相手が見つかりました !!";
			// In a full two-player room the single other player is the opponent.
			messageText.text = PhotonNetwork.otherPlayers [0].name;

			return;
		}
	}	

	public void Exit ()
	{
		PhotonNetwork.Disconnect ();
		SceneManager.LoadScene("MultiSelect");
	}

	/// <summary>
	/// 対戦相手を検出したときに呼ばれるコールバック
	/// </summary>
	/// <param name="player">対戦相手</param>
	private void MatchingOpponent(PhotonPlayer player) 
	{
		ExitGames.Client.Photon.Hashtable customProperties = player.customProperties;
		// Slot 1 holds the opponent; its id is read from the "user_id" property that the other
		// client set in Start.
		GameData.SetPlayer (new PlayerData (){ name = player.name, id = (int)customProperties ["user_id"] }, 1);
		StartCoroutine (Matched());
	}

	/// <summary>
	/// マッチングした時の処理
	/// </summary>
	/// <returns>The matched.</returns>
	private IEnumerator Matched()
	{
		this.isMatched = true;

		// インストラクションを表示させるため、終了を遅延させる
		yield return new WaitForSeconds (2.0f);
		LifeMgr.Consume (1);
		// Only the master loads the level; because automaticallySyncScene was set in Awake, the
		// other client follows.
		if(PhotonNetwork.isMasterClient) {
			PhotonNetwork.LoadLevel ("Stage");
		}


	}

	/// <summary>
	/// ネットワークの状態を監視する
	/// </summary>
	/// <returns>The network.</returns>
	private IEnumerator CheckNetwork() {
		// Polls every three seconds and falls through to the dialog only once the network becomes
		// unreachable.
		while(Application.internetReachability != NetworkReachability.NotReachable){
			yield return new WaitForSeconds (3f);
		}
		ShowLeaveDialog ("ネットワークが見つかりません", "ネットワークが見つかりません。\n電波の良い場所でリトライしてください。");	
	}

	private void ShowLeaveDialog(string title, string message)
	{
		// Awake and CheckNetwork can both call this, so a second call is ignored while a dialog
		// exists.
		if (this.leaveDialog != null) {
			return;
		}

		this.leaveDialog = Dialog.Create(title, message, true);
		this.leaveDialog.SetNegativeButton("閉じる", () => { Exit(); }, true);
		this.leaveDialog.Open(0.5f);
	}

	/// <summary>
	/// サーバーとの接続完了時のコールバック
	/// </summary>
	public override void OnJoinedLobby()
	{
		// ランダムマッチ開始
		PhotonNetwork.JoinRandomRoom ();
	}

	/// <summary>
	/// ランダムマッチが失敗したときのコールバック
	/// </summary>
	public void OnPhotonRandomJoinFailed()
	{
		// A null name lets the server name the room. With maxPlayers 2, the second player to join
		// fills the room, which fires OnPhotonPlayerConnected on the creator. The room also starts
		// with turnCount set to 1.
		PhotonNetwork.CreateRoom (null, 
			new RoomOptions(){
				maxPlayers = 2, 
				customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "turnCount", 1 }}
			}, 
			TypedLobby.Default
			);
	}
		

	/// <summary>
	/// ゲーム開始の初期化。
	/// ※この時点ではMasterClient以外はPlayer情報がnull
	/// </summary>
	public override void OnJoinedRoom()
	{
		// The joiner that fills the room takes the master as its opponent, and the creator learns
		// of it in OnPhotonPlayerConnected, so each side calls MatchingOpponent once.
		if(!PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers){
			// 途中から参加の場合
			this.MatchingOpponent (PhotonNetwork.masterClient);
		}
	}

	/// <summary>
	/// プレイヤー入室時のコールバック
	/// </summary>
	/// <param name="player">入室したプレイヤー</param>
	public override void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if(PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers) {
			// 全員入室したらマッチング! 対戦相手決定
			this.MatchingOpponent (player);
		}
	}
}
