using UnityEngine;
using UnityEngine.UI;

/*! \class StageDialog
* \brief ステージ選択の際のダイアログ
*/
public class StageDialog : MonoBehaviour {

	/*! \brief タイトルテキスト*/
	public Text titleText;
	/*! \brief サブタイトルテキスト*/
	public Text subTitleText;
	/*! \brief メッセージテキスト*/
	public Text messageText;
	/*! \brief はいボタン*/
	public Button button;

	/*! \brief ダイアログを生成する*/
	public static StageDialog Create(string title, string subTitle, string message, Button button){
		// Needs the prefab at Resources/Prefabs/UI/StageDialog with a StageDialog component on its
		// root.
		GameObject dialogObj = Instantiate(Resources.Load("Prefabs/UI/StageDialog")) as GameObject;
		StageDialog dialog = dialogObj.GetComponent<StageDialog>();

		dialog.titleText.text = title;
		dialog.subTitleText.text = subTitle;
		dialog.messageText.text = message;
		// Replaces the reference to the passed-in button; the prefab's own button is not changed.
		dialog.button = button;
		return dialog;
	}
}
