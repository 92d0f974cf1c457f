/*
 * Runs a touch calibration screen. The user taps the screen centre twice, and each tap's offset
 * from the centre is stored. The two offsets are averaged into checkPos. In check state, touches
 * move a marker drawn at the touch plus checkPos so the user can try the correction. Positive
 * saves it through SingleTouch.SaveAdjustPos, Neutral restarts or saves a zero offset, and
 * Negative cancels or closes. Every state change goes through Change, which sets status and then
 * rebuilds buttons and text in SetUI.
 */
using UnityEngine.UI;
using UnityEngine;

public class TouchAdjustView : MonoBehaviour
{
	/// <summary>
	/// 説明テキスト
	/// </summary>
	[SerializeField] private Text text;

	/// <summary>
	/// 指(三角形)
	/// </summary>
	[SerializeField] private Image finger;

	/// <summary>
	/// Positiveボタン
	/// </summary>
	[SerializeField] private Button positiveButton;

	/// <summary>
	/// Neutralボタン
	/// </summary>
	[SerializeField] private Button neutralButton;

	/// <summary>
	/// Negativeボタン
	/// </summary>
	[SerializeField] private Button negativeButton;

	/// <summary>
	/// FingerのRectTransform
	/// </summary>
	[SerializeField] private RectTransform fingerRectT;

	/// <summary>
	/// Canvas
	/// </summary>
	[SerializeField] private Canvas canvas;

	/// <summary>
	/// 一度目にタッチされた位置
	/// </summary>
	private Vector2 firstTouchPos = Vector2.zero;

	/// <summary>
	/// 二度目にタッチされた位置
	/// </summary>
	private Vector2 secondTouchPos = Vector2.zero;

	/// <summary>
	/// 確認中のチェック中の指補正
	/// </summary>
	private Vector2 checkPos = Vector2.zero;

	/// <summary>
	/// Canvasのスケーラ
	/// </summary>
	private CanvasScaler canvasScaler;

	/// <summary>
	/// SingleTouch補助クラス
	/// </summary>
	private SingleTouch singleTouch = new SingleTouch();

    /// <summary>
    /// These are reference-resolution units per screen pixel, computed once in Start. A reference
    /// width of 1080 on a 540-pixel-wide screen gives 2.
    /// </summary>
    float scaleFacterX;
	float scaleFacterY;

    /// <summary>
    /// 状態定義
    /// </summary>
    private enum Status
	{
		/// <summary>
		/// The flow is ready, first, second, check and back to ready.
		/// </summary>
		ready,	// 準備中
		first,	// 一度目のタッチ
		second,	// 二度目のタッチ
		check	// チェック状態
	}

	/// <summary>
	/// 現在の感知状態
	/// </summary>
	private Status status;

    // Use this for initialization
    void Start()
	{
		// The canvas must carry a CanvasScaler. The screen size is read only here.
		canvasScaler = canvas.GetComponent<CanvasScaler>();
        scaleFacterX = canvasScaler.referenceResolution.x / Screen.width;
        scaleFacterY = canvasScaler.referenceResolution.y / Screen.height;
        Change(Status.ready);
	}

	// Update is called once per frame
	void Update()
	{
        if (!MyTouch.IsTouch()) {
        }
		// Only single-touch frames are handled. Ready and check both go to Check, while first and
		// second go to Touch.
		if (MyTouch.IsSingleTouch()) {      // シングルタッチの時のみ感知
			switch (status) {
				case Status.ready:  Check();   break;
				case Status.first: case Status.second: Touch(); break;
                case Status.check: Check(); break;
			}
		}
	}

	/// <summary>
	/// タッチ状態の管理
	/// </summary>
	private void Touch()
    {
		singleTouch.Set();									// タッチに関する状態を更新

		// Only the start of a touch records a tap. Moves and releases do nothing in these states.
		if (singleTouch.Begin(MyTouch.SINGLE_TOUCH)) {							// タッチ開始
															// 一回目のタッチ
            if (status == Status.first) {						
				// The offset is centre minus touch. On a 1080x1920 screen, a tap at (500, 900)
				// gives (540, 960) - (500, 900) = (40, 60). Screen.width / 2 is integer division,
				// so an odd width rounds down.
				firstTouchPos = new Vector2(Screen.width / 2, Screen.height / 2) - singleTouch.pos;
                Change(Status.second);
            }
            // 二回目のタッチ
            else if (status == Status.second) {
                secondTouchPos = new Vector2(Screen.width / 2, Screen.height / 2) - singleTouch.pos;
				// Offsets (40, 60) and (20, 40) average to (30, 50).
				checkPos = (firstTouchPos + secondTouchPos) / 2;
				Change(Status.check);
			}
		}
	}

	/// <summary>
	/// チェック中のタッチ状態の管理
	/// </summary>
	private void Check()
    {
		singleTouch.Set();									// タッチに関する状態を更新

		if (singleTouch.Begin(MyTouch.SINGLE_TOUCH)) {						    // タッチ開始
            // The marker goes where the corrected touch would land.
            MoveFinger(singleTouch.pos + checkPos);
        } else if (singleTouch.Move(MyTouch.SINGLE_TOUCH)) {					// タッチが動いている
            MoveFinger(singleTouch.pos + checkPos);
        }
        else if (singleTouch.Up(MyTouch.SINGLE_TOUCH)) {						// タッチが終了
			// Releasing the touch puts the marker back at the centre.
			fingerRectT.localPosition = Vector3.zero;	// FingerのPositionを初期化
		}
	}

	/// <summary>
	/// 指を移動させる
	/// </summary>
	/// <param name="v"></param>
	private void MoveFinger(Vector2 v)
    {
        // Canvasのリサイズ区分取得
        float scale = Screen.height / canvasScaler.referenceResolution.y;
        // width is the reference width scaled as if the canvas matched by height. up is how much
        // wider the real screen is than that.
        float width = canvasScaler.referenceResolution.x * scale;
        float up = Screen.width / width;

        // Screen pixels are turned into reference units, and half the reference size is subtracted
        // so the screen centre maps to zero. Only x is stretched by up. With a 1080x1920 reference
        // on a 540x960 screen, v = (270, 480) gives (0, 0).
        float x = (v.x * scaleFacterX - canvasScaler.referenceResolution.x / 2) * up;
        float y = v.y * scaleFacterY - canvasScaler.referenceResolution.y / 2;

       fingerRectT.localPosition = new Vector3(x, y, 0);	// FingerのPositionを設定
	}

	/// <summary>
	/// ボタンクリック時
	/// </summary>
	/// <param name="type"></param>
	public void OnClickButton(string type)
	{
		// type is expected to be "Positive", "Neutral" or "Negative". Any other string does
		// nothing.
		switch (type) {
			case "Positive":                                    // 現在のボタンを適用
				switch (status) {
					case Status.ready:							// 準備中のOKボタンは開始
						Change(Status.first);
						break;

					case Status.check:							// チェック時のOKボタンは適応して終了
						// Saving is followed by ready, which clears both taps.
						SingleTouch.SaveAdjustPos(checkPos);
						Change(Status.ready);
						break;
				}
				break;

			case "Neutral":                                     // 初期状態に戻す
				if (status == Status.ready) {						// 準備中のNeutralボタンは初期状態に戻す
					// In ready, Neutral saves a zero offset, which removes any correction.
					SingleTouch.SaveAdjustPos(Vector2.zero);
				}
				else {												// 準備中以外のNeutralボタンは(基本)やり直し
					// In other states Neutral restarts. Going back to ready lets the Positive path
					// move straight on to first for a new pair of taps.
					Change(Status.ready);
					OnClickButton("Positive");
				}
				break;

			case "Negative":                                    // キャンセル
				if (status == Status.ready) {
					// Negative closes the view only from ready. In other states it just cancels
					// back to ready.
					gameObject.SetActive(false);
				}
				Change(Status.ready);
				break;
		}
	}

	/// <summary>
	/// ステータスを変更して、画面を更新する
	/// </summary>
	/// <param name="status"></param>
	private void Change(Status status)
	{
		this.status = status;
		SetUI();
	}

	/// <summary>
	/// ボタンと説明テキストの表示・非表示
	/// </summary>
	private void SetUI()
    {
		switch (status) {
			case Status.ready:  // 準備中
                text.text = "ゲーム中の画面を\n"    +
                                     "タッチする位置を調整します";
				positiveButton.gameObject.SetActive(true);
				neutralButton.gameObject.SetActive(true);
				negativeButton.gameObject.SetActive(true);
				// Ready sets its own labels here because first overwrote them.
				positiveButton.GetComponentInChildren<Text>().text = "開始";
				neutralButton.GetComponentInChildren<Text>().text = "初期状態\nに戻す";
				negativeButton.GetComponentInChildren<Text>().text = "閉じる";
				fingerRectT.localPosition = Vector3.zero;
				// The marker stays hidden and centred while waiting.
				fingerRectT.gameObject.SetActive(false);
				// Both taps are cleared for the next measurement.
				firstTouchPos = Vector2.zero;
				secondTouchPos = Vector2.zero;
				break;

			case Status.first:  // 一回目のタッチ感知
				text.text = "中心の丸をタッチしてください";
				// These labels change while the buttons are hidden. Check does not set labels, so
				// it shows these.
				positiveButton.GetComponentInChildren<Text>().text = "決定";
				neutralButton.GetComponentInChildren<Text>().text = "やり直す";
				positiveButton.gameObject.SetActive(false);
				neutralButton.gameObject.SetActive(false);
				negativeButton.gameObject.SetActive(false);
				fingerRectT.gameObject.SetActive(true);
				fingerRectT.localPosition = Vector3.zero;
				// The marker object is active, but its image stays off until check turns it on.
				finger.enabled = false;
				break;

			case Status.second: // 二回目のタッチ感知
				text.text = "もう一度タッチしてください";
				// Second keeps first's layout, and only the prompt changes.
				negativeButton.gameObject.SetActive(false);
				break;

			case Status.check:  // 適用確認
				text.text = "タッチして確認してください";
				positiveButton.gameObject.SetActive(true);
				neutralButton.gameObject.SetActive(true);
				negativeButton.gameObject.SetActive(true);
				finger.enabled = true;
				break;
		}
	}
}
