/*
 * Shows the stages one page at a time in a list view. Start creates PAGE_STAGE_SIZE rows and shows
 * page 0. The next and back buttons change the page field before SetData checks it. The other
 * buttons load scenes; the Chapture case sets GameData.isChaptureMode and starts Stage at the
 * first stage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageListEditor : SceneBase {

	[SerializeField]
	private StageListView listView;

	private List<StageData> datas;

	private int page = 0;

	protected override void Awake () {
		base.Awake();
		AdMgr.Banner(false);
	}

	protected override void Start () {
		base.Start();
		gameMgr.setPlayerSize(1);
		listView.CreateRows(GameData.PAGE_STAGE_SIZE);
		SetData(page);
	}
	
	protected override void Update() {
		base.Update();
		AppUtil.DeviceBackButton("Title");
	}

	void OnDestroy () {
		AdMgr.Banner(true);
	}

	public void OnClickBottom(string type){
		switch(type){
		case "NextArea":
			SetData(++page);
			break;
		case "BackArea":
			SetData(--page);
			break;
		case "StageBuilder":
		case "Title":
			gameMgr.loadScene(type);
			break;
		case "Chapture":
			GameData.isChaptureMode = true;
			GameData.stage = GameData.stages[0];
			gameMgr.loadScene("Stage");
			break;
		case "Build":
			break;
		}
	}

	/// <summary>
	/// Pages hold nine stages; the last one may hold fewer. An out-of-range page undoes the ++ or
	/// -- on the field, so the shown page stays as it was.
	/// </summary>
	private void SetData(int page){
		if(page < 0){
			this.page++;
			return;
		} else if(page * GameData.PAGE_STAGE_SIZE >= GameData.stages.Count){
			this.page--;
			return;
		}
		datas = new List<StageData>();
		for(int i = 0; i < GameData.PAGE_STAGE_SIZE; i++) {
			// Page 2 starts at index 2 × PAGE_STAGE_SIZE, and the loop stops early at the end of
			// the list.
			int stagNum = i + GameData.PAGE_STAGE_SIZE * page;
			if(stagNum >= GameData.stages.Count) break;
			datas.Add(GameData.stages[stagNum]);
		}
		listView.SetRows(datas);
	}
}
