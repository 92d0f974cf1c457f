/*
 * Lists collected cards. The stored "GET_ITEM" count n hides the empty-state text and instantiates
 * cards 1 to n. Each card's child Image named "Card" gets the sprite "Sprites/Card/girl_" plus its
 * number.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionListView : MonoBehaviour {
	// ここにカードを表示していく
	[SerializeField]
	private GameObject content;

	// カードのプレハブ形式
	[SerializeField]
	private RectTransform prefab;

	// まだ入手していないとき表示される
	[SerializeField]
	private Text noDataText;

	[SerializeField]
	private GameMgr gameMgr;

	ScrollRect scrollRect;

	void Start(){
		scrollRect = GetComponent<ScrollRect> ();
		//入手カード数(入手のたびに＋1されていく)
		int getCollectionCount = PlayerPrefs.GetInt ("GET_ITEM");
		Debug.Log ("取得カード数：　" + getCollectionCount);
		if (getCollectionCount > 0) {
			noDataText.enabled = false;
			// 取得した分だけ順にコレクションアイテムカードを表示させる
			SetRow (getCollectionCount);
		}
	}



	private void SetRow(int count){
		for (int i = 1; i <= count; ++i) {
			RectTransform obj = Instantiate(prefab);
			obj.SetParent(content.transform, false);
			// カードの番号順にカードを表示させていく

			//まず子の集合を取得.
			Image[] imgs = obj.GetComponentsInChildren<Image> ();
			foreach (Image img in imgs ){
				switch (img.name) {
				case "Card":
					Debug.Log ("spriteにセット: " + i);
					img.sprite = Resources.Load<Sprite> ("Sprites/Card/girl_" + i);
					break;
				default:
					break;
				}
			}

			// indexを取得している
			int index = i;
			obj.GetComponentInChildren<Button>().onClick.AddListener(() => {
				Debug.Log(index + "番目のカード");
			});
		}
		scrollRect.horizontalNormalizedPosition = 0.0f;
	}
}
