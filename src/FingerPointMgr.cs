/*
 * Draws a finger indicator on a canvas that follows touch input during play, outside tutorials,
 * and while time is not stopped. A single touch shows the one-finger image at the touch point. A
 * double touch shows the two-finger image, moves it and rotates it by the change in the touches'
 * angle. isMove is set while a double touch is active and blocks single-touch movement until that
 * touch lifts. MoveFinger converts touch pixels into canvas-local units using the CanvasScaler
 * reference resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerPointMgr : MonoBehaviour
{
    [SerializeField]
    private Image oneFinger;
    [SerializeField]
    private Image twoFinger;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private StageScene stageScene;

    private RectTransform fingerRectT;
    private SingleTouch singleTouch = new SingleTouch();
    private DoubleTouch doubleTouch = new DoubleTouch();

    private bool isMove;
    private CanvasScaler canvasScaler;
    private float scaleFacterX;
    private float scaleFacterY;

    private void Start()
    {
        oneFinger.enabled = twoFinger.enabled = false;
        fingerRectT = GetComponent<RectTransform>();
        canvasScaler = canvas.GetComponent<CanvasScaler>();
        
        // These ratios convert screen pixels to reference units and are computed only once. For
        // example, a reference width of 1080 on a 1440-pixel-wide screen gives 0.75.
        scaleFacterX = canvasScaler.referenceResolution.x / Screen.width;
        scaleFacterY = canvasScaler.referenceResolution.y / Screen.height;
    }

    private void Update()
    {
        // Both images are hidden whenever no touch is held, whatever the stage state.
        if(!MyTouch.IsTouch()){
            oneFinger.enabled = twoFinger.enabled = false;
        }

        if (StageScene.stageState == StageScene.StageState.play 
            && !stageScene.isTutorial
            && Time.timeScale != 0f) {
            if(MyTouch.IsSingleTouch()){
                MoveFingerPoint();
            }else if(MyTouch.IsDoubleTouch()){
                RotateFingerPoint();
            }
        }
    }

    protected void MoveFingerPoint() {
        if (isMove) return;
        singleTouch.Set();
        if (singleTouch.Begin())
        {
            oneFinger.enabled = true;
            twoFinger.enabled = false;
            fingerRectT.localRotation = Quaternion.Euler(0f, 0f, 0f);
            MoveFinger(singleTouch.pos.x, singleTouch.pos.y);
        }
        else if (singleTouch.Move())
        {
            MoveFinger(singleTouch.pos.x, singleTouch.pos.y);
        }
        else if (singleTouch.Up())
        {

        }
    }

    protected void RotateFingerPoint(){
        doubleTouch.Set();
        // The indicator's rotation is reset to zero at the start of each gesture, so rotation
        // accumulates only within one double touch.
        if (doubleTouch.Begin())
        {
            isMove = true;
            oneFinger.enabled = false;
            twoFinger.enabled = true;
            fingerRectT.localRotation = Quaternion.Euler(0f, 0f, 0f);
            MoveFinger(doubleTouch.pos.x, doubleTouch.pos.y);
        }
        else if (doubleTouch.Move())
        {
            if (isMove)
            {
                // The angle change is multiplied by 7 twice, giving 49 times diffAngle. The Slerp
                // from zero then scales it by Time.deltaTime to this frame's share before the
                // rotation is applied.
                Vector3 euler = new Vector3 (0f, 0f, doubleTouch.diffAngle * 7f) * 7f;
				Vector3 frameEuler = Vector3.Slerp (Vector3.zero, euler, Time.deltaTime);
				fingerRectT.Rotate (frameEuler);
                MoveFinger(doubleTouch.pos.x, doubleTouch.pos.y);
            }
        }
        else if (doubleTouch.Up())
        {
            isMove = false;
        }
    }

    /// <summary>
    /// The origin is moved to the canvas centre by subtracting half the reference size. X gets a
    /// further correction when the screen's aspect differs from the reference. Example: reference
    /// 1080x1920 and screen 1440x1920 give scaleFacterX 0.75, facter 1, resolutionX 1080 and
    /// addScaleFacterX 1.333. A touch at x 1440 then maps to (1080 - 540) * 1.333 = 720, and a
    /// touch at x 720 maps to 0.
    /// </summary>
    private void MoveFinger(float touchX, float touchY) {
        float facter = Screen.height / canvasScaler.referenceResolution.y;
        float resolutionX = canvasScaler.referenceResolution.x * facter;
        float addScaleFacterX = Screen.width / resolutionX;
        float pointX = (touchX * scaleFacterX - canvasScaler.referenceResolution.x / 2) * addScaleFacterX;
        float pointY = touchY * scaleFacterY - canvasScaler.referenceResolution.y / 2;
        fingerRectT.localPosition = new Vector3 (pointX, pointY, 0f);
    }
}
