/*
 * Turns touch or mouse input into gestures. DoubleTouch tracks the midpoint, angle and spread of
 * two fingers, or emulates them with the mouse: a held button drags, Space rotates and LeftShift
 * zooms. Set refreshes the current values each frame before Begin, Move or Up compare them with
 * the saved "before" values and fill in the "diff" fields. MyTouch classifies the frame's input by
 * touch count or by mouse button 0, 1 or 2.
 */
using UnityEngine;

public class DoubleTouch: MyTouch{
    /// <summary>
    /// Updated by Set: true when the input came from the mouse, which switches Move and Up to their
    /// mouse rules.
    /// </summary>
    public bool isMouse;

    public Vector2 pos;
    public Vector2 beforePos;
    public Vector2 diffPos;

    /// <summary>
    /// Position, angle and distance each have three values: the current one, a snapshot taken in
    /// Begin or the previous Move, and the difference between the two.
    /// </summary>
    public float angle;
    public float beforeAngle;
    public float diffAngle;
    /// <summary>
    /// Pivot for Space rotation; Vector2.zero means it has not been captured yet.
    /// </summary>
    public Vector2 centerPos;

    public float distance;
    public float beforeDistance;
    public float diffDistance;
    /// <summary>
    /// Anchor for LeftShift zoom; Vector2.zero means it has not been captured yet.
    /// </summary>
    public Vector2 startPos;


	public DoubleTouch(){
        Init();
	}

    /// <summary>
    /// Resets the position, angle and distance values but leaves centerPos and startPos unchanged.
    /// </summary>
    public void Init(){
        this.isMouse = false;

        this.pos = new Vector2();
        this.beforePos = new Vector2();
        this.diffPos = new Vector2();

        this.angle = 0;
        this.beforeAngle = 0;
        this.diffAngle = 0;


        this.distance = 0;
        this.beforeDistance = 0;
        this.diffDistance = 0;
    }

    /// <summary>
    /// Call this each frame before Begin, Move or Up. With fewer than two touches and no mouse
    /// activity, the previous values are kept.
    /// </summary>
    public void Set(){
        if(MyTouch.IsMouse()){
            this.isMouse = true;
            this.pos = Input.mousePosition;

            if(Input.GetKey(KeyCode.Space)){
                if(this.centerPos == Vector2.zero){
                    // The pivot is fixed on the first Space frame at the screen's horizontal
                    // centre and the pointer's height, so moving sideways changes the angle.
                    this.centerPos = new Vector2(Screen.width/2f, this.pos.y);
                }
                this.angle = Util.GetAim(this.centerPos, this.pos);
            }else{
                if(this.centerPos != Vector2.zero){
                    this.centerPos = new Vector2();
                    this.angle = 0;
                    this.beforeAngle = 0;
                    this.diffAngle = 0;
                }
            }

            if(Input.GetKey(KeyCode.LeftShift)){ //拡大縮小
                if(this.startPos == Vector2.zero){
                    this.startPos = this.pos;
                }

                // Vertical travel since Shift was pressed: a start y of 300 and a current y of 250
                // give a distance of 50.
                this.distance = this.startPos.y - this.pos.y;
            }else{
                if(this.startPos != Vector2.zero){
                    this.startPos = new Vector2();
                    this.distance = 0;
                    this.beforeDistance = 0;
                    this.diffDistance = 0;
                }
            }
        }else{
            this.isMouse = false;
            if(Input.touchCount > 1){
                // Uses only the first two touches; any further fingers are ignored.
                this.pos = (Input.touches[0].position + Input.touches[1].position)/2;
                this.angle = Util.GetAim(Input.touches[0].position, Input.touches[1].position);
                this.distance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
            }
        }
    }

    public bool Begin(int index = 1){
        // Saves the current values when the second finger lands or the given mouse button goes
        // down, so the first Move measures from that point.
        if((!this.isMouse && Input.touchCount > 1 && Input.touches[1].phase == TouchPhase.Began) || Input.GetMouseButtonDown(index)){
            this.beforePos = this.pos;
            this.beforeAngle = this.angle;
            this.beforeDistance = this.distance;
            return true;
        }

        return false;
    }

    public bool Move(int index = 1){
        if((!this.isMouse && Input.touchCount > 1 && (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)) || (this.isMouse && Input.GetMouseButton(index))){
            this.diffPos = this.pos - this.beforePos;

            this.beforePos = this.pos;

            if(this.isMouse){
                // Mouse drags are scaled by 3 compared with touch movement.
                this.diffPos *= 3f;
                this.diffAngle = 0;
                this.diffDistance = 0;

                if (Input.GetKey (KeyCode.Space)) {
                    this.diffAngle = this.angle - this.beforeAngle;
                    this.beforeAngle = this.angle;
                    this.diffPos = Vector3.zero;
                    this.beforePos = Vector3.zero;
                }
                //上下でContollerXYのz値を編集する
                if(Input.GetKey(KeyCode.LeftShift)){
                    this.diffDistance = this.distance - this.beforeDistance;
                    // The sign is flipped: a distance of 50 after 40 gives a diffDistance of -10.
                    this.diffDistance = -this.diffDistance;
                    this.beforeDistance = this.distance;
                    this.diffPos = Vector3.zero;
                    this.beforePos = Vector3.zero;
                }
            }else{
                this.diffAngle = this.angle - this.beforeAngle;
                this.beforeAngle = this.angle;
                this.diffDistance = this.distance - this.beforeDistance;
                this.beforeDistance = this.distance;
            }

            // Keeps diffAngle within -180..180 when the angle wraps around: -350 becomes 10 and
            // 350 becomes -10.
            if(this.diffAngle < -180){
                this.diffAngle = 360 + this.diffAngle;
            }
            if(this.diffAngle > 180){
                this.diffAngle = -360 + this.diffAngle;
            }
            return true;
        }

        return false;
    }

    public bool Up(int index = 1){

        if((!this.isMouse && Input.touchCount > 1 && (Input.touches[0].phase == TouchPhase.Ended || Input.touches[1].phase == TouchPhase.Ended)) || (this.isMouse && Input.GetMouseButtonUp(index))){
            // Clears the pivot and anchor so the next Space or Shift press captures new ones.
            this.centerPos = Vector2.zero;
            this.startPos = Vector2.zero;
            return true;
        }
        return false;
	}

}

public class MyTouch{
	// The mouse button that stands in for one finger.
	public const int SINGLE_TOUCH = 0;

	public MyTouch(){

	}

	public static bool IsSingleTouch(){
		// True for exactly one touch, or, with no touches, when the left mouse button is held or
		// was released this frame.
		if(Input.touchCount == 1 || (Input.touchCount == 0 && (Input.GetMouseButton(SINGLE_TOUCH) || Input.GetMouseButtonUp(SINGLE_TOUCH)))){
            return true;
		}else{
            return false;
		}
	}

	public static bool IsDoubleTouch(){
		// True for exactly two touches, or, with no touches, for the right mouse button (1).
		if(Input.touchCount == 2 || (Input.touchCount == 0 && (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1)))){
            return true;
		}else{
            return false;
		}	
	}

	public static bool IsMultiTouch(){
		// True for three or more touches, or, with no touches, for the middle mouse button (2).
		if(Input.touchCount > 2 || (Input.touchCount == 0 && (Input.GetMouseButton(2) || Input.GetMouseButtonUp(2)))){
			return true;
		}else{
            return false;
		}	
	}  
  
    //touchがどれか一つでも
    public static bool IsTouch(){
        if (Input.touchCount > 0
            || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)
            || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)
            || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2)){
            return true;
        } else{
            return false;
        }
    }

	//mouseで動かしてるかどうか
    public static bool IsMouse(){
        // Touches take precedence: any active touch makes this false even while a mouse button is
        // pressed.
        if (Input.touchCount == 0) {
            if (Input.GetMouseButton (0) || Input.GetMouseButton (1) || Input.GetMouseButton (2) || Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1) || Input.GetMouseButtonDown (2) || Input.GetMouseButtonUp (0) || Input.GetMouseButtonUp (1) || Input.GetMouseButtonUp (2)) {
				return true;
			} else {
				return false;
			}	
		} else {
			return false;
		}

	}
}
