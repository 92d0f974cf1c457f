/*
 * Shows the current GameData.stage in one panel, using the same rules as the stage buttons. Start
 * sets status to clear when the saved clear count is above zero or the stage type is "debug", then
 * calls Setting. Setting fills the stage label, mission title, message, clear text, ten clear
 * marks and start time. When GameData.stage is null, Start returns before Setting, so the texts
 * keep their scene values.
 */
using UnityEngine;
using UnityEngine.UI;

/*! \class StageDataUI
* \brief ステージデータをUI表示する
*/
public class StageDataUI : MonoBehaviour {

	/*! \brief 表示中のステージのステータス*/
	public Status status = Status.nomal;

	[SerializeField]
	Text stageNumText;

	[SerializeField]
	Text missionTitleText;

	[SerializeField]
	Text missionText;

	[SerializeField]
	Text clearText;

	[SerializeField]
	Text timeText;

	[SerializeField]
	Image[] clearCountImages;

	[SerializeField]
	Sprite[] clearCountSprites;

	/// <summary>
	/// Saved clear count read in Start; Setting fills this many marks.
	/// </summary>
	int clearCount;

	/*! \brief ステージデータの状態を表す列挙型*/
	public enum Status{
		clear,/**< クリアしている状態*/
		nomal,/**< それ以外の状態*/
	}

	/*! \brief 起動時*/
	void Start () {
		this.status = Status.nomal;
		// Returns early with status nomal when there is no current stage.
		if(GameData.stage == null){ return; }
		clearCount = SaveData.GetClearCount(GameData.stage);
		if(clearCount > 0 || GameData.stage.type == "debug"){
			this.status = Status.clear;
		}

		Setting();
	}
	
	/*! \brief セットする*/
	public void Setting(){
		stageNumText.text = string.Empty;
		missionTitleText.text = string.Empty;

		// Needs ten images and two sprites; with clearCount 4, marks 0 to 3 take sprite 0 and the
		// rest sprite 1, and all marks are hidden when the stage is not cleared.
		for(int i = 0; i < 10; i++){
			if(this.status == Status.clear){
				this.clearCountImages[i].enabled = true;
				if(i < clearCount){
					this.clearCountImages[i].sprite = clearCountSprites[0];
				}else{
					this.clearCountImages[i].sprite = clearCountSprites[1];
				}
			}else{
				this.clearCountImages[i].enabled = false;
			}
		}

		if(GameData.stage == null){ return; }

		stageNumText.text = GameData.area.name + GameData.stage.number.ToString("0");
		missionTitleText.text = GameData.stage.message;
		missionText.text = GameData.stage.message;

		if(this.status == Status.clear){
			clearText.text = "Cleared !!";
		}else{
			clearText.text = "Not Clear";
		}

		// When the mission is empty, the title keeps the stage message.
		if(GameData.stage.mission.Length > 0){
			string missionTitle = Const.MISSION_NAMES[GameData.stage.mission];
			missionTitleText.text = missionTitle;
		}

		// The start time is shown with no decimals.
		timeText.text = GameData.GetStartTime(GameData.stage).ToString("f0");
	}
}
