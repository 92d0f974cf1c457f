/*
 * A name registration dialog. Create instantiates the prefab and wires the enter button. Update
 * enables the button only while the name is non-empty. ClickEnter saves player data built from the
 * name and a time-based id, sends them to Photon while in a room, stores them in GameData, flags
 * the status panel to refresh, and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using ExitGames.Client.Photon;

public class UserRegistrationDialog : DialogBase {

	[SerializeField] private InputField nameField;
	[SerializeField] private Button enterButton;

	public static UserRegistrationDialog Create() {
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/UserRegistrationDialog") as GameObject);
		UserRegistrationDialog dialog = obj.GetComponent<UserRegistrationDialog>();

		// コールバックを登録
		dialog.enterButton.onClick.AddListener(() => dialog.ClickEnter());

		// Dialogを返す
		return dialog;
	}

	protected override void Update() {
		base.Update();

		if (nameField.text.Length == 0) {
			// Disabling the Button component blocks clicks while the field is empty. ClickEnter
			// repeats the check for direct calls.
			enterButton.enabled = false;
		} else {
			enterButton.enabled = true;
		}
	}

	public void ClickEnter() {
		if (nameField.text.Length == 0)
			return;

		// ユーザIDは 時間から設定
		string timeString = System.DateTime.Now.ToString("yyyyMMddHHmmss");
		long id = long.Parse(timeString);

		// ユーザデータの作成
		PlayerData data = PlayerData.GetData();
		// An existing saved record is reused, so registering again overwrites its id and name.
		if (data == null) {
			data = new PlayerData();
		}

		data.id = (int)id;
		data.name = nameField.text;
		data.Save();

		// Photon is updated only while in a room, with the same id stored under "user_id".
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.playerName = nameField.text;

			PhotonNetwork.SetPlayerCustomProperties(new ExitGames.Client.Photon.Hashtable {
				{ "user_id", (int)id },
			});
		}

		// データ保持
		GameData.SetPlayer(data, 0);

		// 他のシーン上のPlayerStatusも修正
		GameObject panelObj = GameObject.Find("PlayerStatusPanel");
		if (panelObj != null) {
			PlayerStatusPanel panel = panelObj.GetComponent<PlayerStatusPanel>();
			// If no panel named PlayerStatusPanel exists, this step is skipped.
			panel.isReset = true;
		}

		// ダイアログを消す
		DestroySelf();
	}

	public void OnClickSkip()
	{
		// Skip closes the dialog without saving anything.
		DestroySelf();
	}
}
