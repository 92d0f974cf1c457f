using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Horizontal scrolling list of stage rows, built from a prefab.
/// </summary>
public class StageListView : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private RectTransform prefab;
    [SerializeField] private Sprite onSprite;
    private ScrollRect scrollRect;
    private List<StageRow> rows = new List<StageRow>();

    // Awake, so the scroll rect is there before any Start: StageListEditor.Start fills the rows.
    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    public void CreateRows(int rowSize, UnityAction callback = null)
    {
        for (int i = 0; i < rowSize; i++)
        {
            RectTransform row = Instantiate(prefab);
            // Passing false keeps the prefab's layout values, so the layout group sizes the row
            // instead of keeping its world position.
            row.SetParent(content.transform, false);

            StageRow stageRow = row.GetComponent<StageRow>();

            rows.Add(stageRow);
        }
    }

    public void SetRows(List<StageData> datas)
    {
        // This expects CreateRows to have made at least datas.Count rows. Extra rows (a last page
        // of fewer stages) are hidden below, and shown again by a fuller page.
        for (int i = 0; i < datas.Count; i++)
        {
            StageData data = datas[i];

            StageRow row = rows[i];

            row.data = data;
            row.SetUI();
        }
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(i < datas.Count);
        }

        // Scroll back to the left end after filling the rows.
        scrollRect.horizontalNormalizedPosition = 0;
    }
}
