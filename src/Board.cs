/*
 * Shows per-player, per-round cube scores in multi mode; in any other mode the object deactivates
 * itself. Start colours each board's texts with that player's material colour and fills them. When
 * another script sets the static updateFlg, the next Update advances roundNum and refreshes the
 * scores.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Board : StageUser {

	public static bool updateFlg = false;

	public int roundNum = 1;
	[SerializeField]
	private List<GameObject> boards = new List<GameObject>();
    private List<Text[]> scoreTexts = new List<Text[]>();

	protected override void Start () {

		if (StageScene.gameMode != StageScene.GameMode.multi){
			gameObject.SetActive(false);
			return;
		}

		for (int i = 0; i < boards.Count ; i++){
			Text[] texts = boards[i].GetComponentsInChildren<Text>();
			foreach( Text text in texts){
				text.color = stageScene.playerMgr.players[i].material.color;
			}
			scoreTexts.Add(texts);
		}

		roundNum = RoundData.roundNum;

		setScore();

	}

	protected override void Update () {

		if (updateFlg){
			updateFlg = false;
			roundNum++;
			setScore();
		}
	}


	public void setScore () {

		for(int i = 0; i < RoundData.datas.Count; i ++){

			PlayData[] datas = RoundData.datas[i];

			for(int j = 0; j < datas.Length ; j++ ){
				// Only finished rounds are shown: with roundNum 3, slots 0 and 1 show cube counts
				// and later slots are blank.
				if (j >= roundNum - 1){
					scoreTexts[i][j].text = string.Empty;
				}
				else{
					scoreTexts[i][j].text = datas[j].cube.ToString();
				}
			}

		}


	}
}
