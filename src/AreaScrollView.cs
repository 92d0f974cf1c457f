/*
 * Lays out one button per area in a horizontally paged scroll view and keeps the shared page
 * number in MenuScene.areaPageIndex. Start measures how many buttons fit on a page, so it must run
 * before CreateRows, which also needs the ScrollRect it fetches. SetRows configures each released
 * area that has stages: a click selects it or reports it as not yet released. Page buttons move by
 * whole page widths and wrap at both ends.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class AreaScrollView : MonoBehaviour
{
	[SerializeField]
	private GameObject content;

	// prevボタン
	[SerializeField]
	private Button areaBackButton;

	// nextボタン
	[SerializeField]
	private Button areaNextButton;

	[SerializeField]
	private RectTransform prefab;

	[SerializeField]
	private Sprite onSprite;
	private ScrollRect scrollRect;
	private UnityAction callback;
	private UnityAction<int> noReleaseCallback;

	public bool isCantTouch = false;
	public int buttonNumForOnePage = 0;
	private float buttonWidth = 0;
	private float buttonsSpace = 0;
	private float widthOfOnePage = 0;

	private List<AreaButton> buttons = new List<AreaButton>();

	//前回プレイしたエリアのページ反映を一度だけ行うためのチェック用
	private bool checkedAreaDataTheLastTime  = false;

	private int maxPageNum = -1;

	void Start () {
		scrollRect = GetComponent<ScrollRect>();

		buttonWidth = prefab.GetComponent<LayoutElement> ().preferredWidth;
		buttonsSpace = content.GetComponent<HorizontalLayoutGroup> ().spacing;
		widthOfOnePage = gameObject.GetComponent<RectTransform> ().sizeDelta.x - buttonsSpace;
		// For example, a view 800 wide with spacing 20 and buttons 180 wide gives a page width of
		// 780 and floor(780 / 200) = 3 buttons per page.
		buttonNumForOnePage = Mathf.FloorToInt(widthOfOnePage / (buttonWidth + buttonsSpace));
	}
		
	public void CreateRows(UnityAction callback, UnityAction<int> noReleaseCallback)
	{
		//一面を解放状態にする
		if(!SaveData.CheckFlag("AREA_RELEASE_" + 1))
		{
			// Area 1 is forced to flag 2 so it is always selectable.
			PlayerPrefs.SetInt("AREA_RELEASE_" + 1, 2);
		}
			
		for (int i = 0; i < GameData.appData.areas.Count; ++i)
		{
			RectTransform obj = Instantiate(prefab);
			obj.SetParent(content.transform, false);
			AreaButton areaButton = obj.GetComponent<AreaButton>();
			// buttons[i] matches areas[i], which SetRows relies on.
			buttons.Add(areaButton);
		}

		this.callback = callback;
		this.noReleaseCallback = noReleaseCallback;

		// 1エリア目から表示
		SetRows();
		scrollRect.horizontalNormalizedPosition = 0.0f;
	}

	// newReleaseAreaNum=解除したばかりであれば番号を伝える
	public void SetRows(int newReleaseAreaNum = 0)
	{

		for(int i = 0; i < buttons.Count; ++i)
		{
			AreaData ad = GameData.appData.areas[i];
			AreaButton button = buttons[i];
			// A per-iteration copy of the 1-based area number, so each click listener keeps its
			// own value.
			int no = i + 1;

			// 解放済みでステージのあるエリアのみ表示
			if(SaveData.CheckFlag("AREA_RELEASE_" + no) && ad.stages.Count > 0)
			{
				button.button.image.sprite = onSprite;
				button.button.image.color = GameData.areaColor(ad);
				button.button.onClick.RemoveAllListeners();
				button.button.onClick.AddListener(() =>
					{
					// 操作禁止中は、操作出来ない
					if(!isCantTouch)
					{
						// 解除条件を満たしているかチェック
						// エリアを解除した場合
						if(PlayerPrefs.GetInt("AREA_RELEASE_" + no) > 1)
						{
							// Clicking the already selected area does nothing; only a change
							// updates GameData and fires callback.
							if(GameData.selectAreaNumber != no)
							{
								GameData.selectAreaNumber = no;
								GameData.area = ad;
								callback();
							}
						}
						// 解除されていない場合
						else
						{
							// The area's flag is set but not above 1, so the caller is told which
							// area needs releasing.
							noReleaseCallback(no);
						}
					}
				});
			
				button.nameText.text = ad.name;

				int clearCount = PlayerPrefs.GetInt("STAGE_CLEAR_COUNT_" + no, 0);
				// A clear count equal to or above the stage count shows "Complete"; otherwise it
				// shows, for example, "4/10".
				if (clearCount >= ad.stages.Count) {
					button.clearCountText.text = "Complete";
				} else {
					button.clearCountText.text = clearCount + "/" + ad.stages.Count;
				}
				button.clearCountText.color = GameData.areaSubColor(ad);

				if (newReleaseAreaNum == no)
				{
					BoundButton(button.gameObject);
				}
			}
			else
			{
				// Locked or empty areas get blank texts; their sprite and listeners are left as
				// they are.
				button.nameText.text = string.Empty;
				button.clearCountText.text = string.Empty;
			}
		}

	}

	private void BoundButton(GameObject obj)
	{
		// Pulses the button by 0.2 in each axis over 2 seconds to mark a freshly released area.
		iTween.PunchScale(obj, iTween.Hash(
			new object[]
			{
			"amount" , new Vector3(.2f, .2f, .2f),
			"time" , 2f
			}
		));
	}

	// ページ切り替え
	public void OnClickPageChangeButton(int index)
	{
		// On the first page change only, the page is set from the first comma-separated field of
		// the saved value, read as the area number. Paging then starts from the last played area's
		// page.
		if( !checkedAreaDataTheLastTime && PlayerPrefs.HasKey("Final_Playing_Area_Stage") )
		{
			checkedAreaDataTheLastTime = true;
			string areaStageString = PlayerPrefs.GetString("Final_Playing_Area_Stage");
			string[] areaStageArray = areaStageString.Split(',');
			SetPageIndex(int.Parse( areaStageArray[0] ));
		}

		// index is a relative step. With 3 pages, -1 from page 0 wraps to page 2, and +1 from page
		// 2 wraps to page 0.
		int newIndex = MenuScene.areaPageIndex + index;

		SetMaxPageNum ();

		if (0 <= newIndex && newIndex < maxPageNum) {
			SetContentPosAndPageIndex (newIndex);
		}
		else if (newIndex == -1) {
			newIndex = maxPageNum - 1;
			SetContentPosAndPageIndex (newIndex);
		}
		else if (newIndex >= maxPageNum) {
			SetContentPosAndPageIndex (0);
		}
	}

	//見れるページの最大値を計算.
	private void SetMaxPageNum(){
		// The page count comes from the highest released area number, not the number of released
		// areas. With area 7 released and 3 buttons per page, ceil(7 / 3) = 3 pages.
		int maxReleaseAreaNum = 0;
		for (int i = 0; i < GameData.appData.areas.Count; ++i) {
			if (SaveData.CheckFlag ("AREA_RELEASE_" + (i + 1).ToString ())) {
				maxReleaseAreaNum = i + 1;
			}
		}
		float result = (float)maxReleaseAreaNum / buttonNumForOnePage;
		maxPageNum = Mathf.CeilToInt (result);
	}

	private void SetContentPosAndPageIndex(int index){
		MenuScene.areaPageIndex = index;

		var rect = content.GetComponent<RectTransform> ();
		if (rect != null) {
			// Page 2 with a page width of 780 slides the content to x = -1560 over 0.3 seconds.
			rect.DOAnchorPos (new Vector2 (index * -widthOfOnePage, 0), 0.3f);
		}
	}

		
	//ページのIndex調整.
	public void SetPageIndex(int areaNum){
		// Converts a 1-based area number to a 0-based page. Area 4 with 3 per page gives
		// ceil(1.33) - 1 = 1.
		float result = (float)areaNum / buttonNumForOnePage;
		MenuScene.areaPageIndex = Mathf.CeilToInt (result) - 1;
	}
		
}
