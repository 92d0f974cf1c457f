/*
 * Adds a page indicator to a horizontal ScrollRect and passes single touches through a SingleTouch
 * tracker. Start scrolls to the beginning. If isUsePageControl is set, it also creates one
 * indicator per child of content and subscribes to scroll changes, mapping the normalized
 * horizontal position to the nearest page and swapping the sprites. Update calls Drag on each
 * frame with a single touch, and Drag checks begin, move and up in turn, stopping at the first
 * that returns true.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageScroll : MonoBehaviour
{

    [SerializeField]
    private ScrollRect scrollRect;                      // ScrollRect
    [SerializeField]
    private GameObject content;                         // コンテンツ
    [SerializeField]
    private GameObject pageControlParent;               // ページ切り替えボタンの親
    [SerializeField]
    private GameObject pageControlItemPrefab;           // ページ切り替えボタン（プレハブ）
    [SerializeField]
    private Sprite itemOn;                              // ページ切り替えボタン画像(On)
    [SerializeField]
    private Sprite itemOff;                             // ページ切り替えボタン画像(Off)
    private Image[] pageControlItems;                   // ページ切り替えボタン
    /// <summary>
    /// Starts at 0, so the first indicator is drawn with itemOn.
    /// </summary>
    int currentPage;                                    // 現在のページ
    [SerializeField]
    private bool isUsePageControl;                      // ページ切り替えボタンを使用しているか
    private SingleTouch singleTouch = new SingleTouch();

    // Use this for initialization
    void Start()
    {

        // スクロール位置を先頭に
        scrollRect.horizontalNormalizedPosition = 0;

        // ページ数が複数ある場合は、ページ切り替えボタンを表示（何番目のページか分かるようにする）
        if (isUsePageControl)
        {
            int itemCount = content.transform.childCount;
            pageControlItems = new Image[itemCount];
            for (int i = 0; i < itemCount; ++i)
            {
                GameObject pageControlItem = Instantiate<GameObject>(pageControlItemPrefab);
                Image image = pageControlItem.GetComponent<Image>();
                // SetParent with worldPositionStays false keeps this value as the local offset
                // under the parent. With a width of 20, the indicators sit at 0, 20, 40 and so on.
                pageControlItem.transform.position = new Vector3(image.rectTransform.rect.width * i, 0, 0);
                pageControlItem.transform.SetParent(pageControlParent.transform, false);
                pageControlItems[i] = pageControlItem.GetComponent<Image>();
                pageControlItems[i].sprite = (i == currentPage) ? itemOn : itemOff;
            }

            scrollRect.onValueChanged.AddListener((value) =>
            {
                // For example, with 5 pages and value.x 0.6, round(2.4) gives page 2, the third.
                // With a single page the factor is 0, so the page is always 0.
                int page = Mathf.RoundToInt((itemCount - 1) * value.x);
                // Sprites are updated only when the rounded page actually changes, not on every
                // scroll event.
                if (currentPage == page)
                {
                    return;
                }

                currentPage = page;
                for (int i = 0; i < pageControlItems.Length; i++)
                {
                    pageControlItems[i].sprite = (i == currentPage) ? itemOn : itemOff;
                }

            });

        }

    }

    // Update is called once per frame
    void Update()
    {
        if (MyTouch.IsSingleTouch())
        {
            Drag();
        }
    }
    /**
    * ドラック時の処理
    */
    protected virtual void Drag()
    {
        // Set must run before the phase checks, which all read the same touch.
        singleTouch.Set();

        // タッチ開始

        if (singleTouch.Begin(MyTouch.SINGLE_TOUCH)) { return; }

        // ドラッグ中
        if (singleTouch.Move(MyTouch.SINGLE_TOUCH)) { return; }

        // 終了
        if (singleTouch.Up(MyTouch.SINGLE_TOUCH)) { return; }

    }
}
