using UnityEngine;

/// <summary>
/// One-finger drag, with the mouse button of the same index standing in for the finger. pos
/// carries the touch offset the player sets in Settings, except while TouchAdjustView is open: it
/// measures the bare touch to find that offset.
/// </summary>
public class SingleTouch : MyTouch {
    private const string ADJUST_POS_X = "TOUCH_ADJUST_POS_X";
    private const string ADJUST_POS_Y = "TOUCH_ADJUST_POS_Y";

    public Vector2 pos;
    public Vector2 beforePos;
    public Vector2 diffPos;
    public bool isDragging;

    private RectTransform touchRectTF;
    private bool isInRect = true;

    public static void SaveAdjustPos(Vector2 adjustPos) {
        PlayerPrefs.SetFloat(ADJUST_POS_X, adjustPos.x);
        PlayerPrefs.SetFloat(ADJUST_POS_Y, adjustPos.y);
    }

    /// <summary>
    /// Only touches that begin inside rectTF count.
    /// </summary>
    public void SetTouchRectTF(RectTransform rectTF) {
        this.touchRectTF = rectTF;
    }

    /// <summary>
    /// Call this every frame before Begin, Move or Up.
    /// </summary>
    public void Set() {
        Vector2 touchPos = Input.touchCount > 0 ? Input.touches[0].position : (Vector2)Input.mousePosition;
        bool adjusting = Object.FindObjectOfType<TouchAdjustView>() != null;
        this.pos = adjusting ? touchPos : touchPos + new Vector2(PlayerPrefs.GetFloat(ADJUST_POS_X), PlayerPrefs.GetFloat(ADJUST_POS_Y));
    }

    public bool Begin(int index = 0) {
        if (!IsPhase(index, TouchPhase.Began, Input.GetMouseButtonDown(index))) {
            return false;
        }
        this.isInRect = this.touchRectTF == null || RectTransformUtility.RectangleContainsScreenPoint(this.touchRectTF, this.pos, null);
        this.beforePos = this.pos;
        this.diffPos = Vector2.zero;
        this.isDragging = false;
        return this.isInRect;
    }

    public bool Move(int index = 0) {
        if (!this.isInRect || !IsPhase(index, TouchPhase.Moved, Input.GetMouseButton(index))) {
            return false;
        }
        this.diffPos = this.pos - this.beforePos;
        this.beforePos = this.pos;
        if (this.diffPos != Vector2.zero) {
            this.isDragging = true;
        }
        return true;
    }

    /// <summary>
    /// diffPos keeps the last move, and isDragging stays until the next Begin.
    /// </summary>
    public bool Up(int index = 0) {
        return this.isInRect && IsPhase(index, TouchPhase.Ended, Input.GetMouseButtonUp(index));
    }

    /// <summary>
    /// Touch screens check the finger of that index, the mouse its button.
    /// </summary>
    private static bool IsPhase(int index, TouchPhase phase, bool mouse) {
        return Input.touchCount == 0 ? mouse : Input.touchCount > index && Input.touches[index].phase == phase;
    }
}
