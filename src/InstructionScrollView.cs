/*
 * On start, scrolls the ScrollRect on the same object to its leftmost position, which is
 * normalized 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionScrollView : MonoBehaviour
{
    [SerializeField]
    private GameObject content;

    private ScrollRect scrollRect;
    // Use this for initialization
    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();

        scrollRect.horizontalNormalizedPosition = 0;
    }
}
