/*
 * Puts the saved player's name into a text label at start, leaving it unchanged when no player
 * data exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameScript : MonoBehaviour
{
	[SerializeField]
	private Text playerNameText;	// プレイヤーの名前表示用テキスト

	// Use this for initialization
	void Start () {
		// プレイヤーネームを初期化
		PlayerData playerData = PlayerData.GetData();
		if (playerData == null) return;
		playerNameText.text = playerData.name;
	}
}
