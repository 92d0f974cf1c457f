/*
 * Tints this cube red while a single touch drags over it and restores its look otherwise. Start
 * saves the default colour and texture. Update calls Touch on each single-touch frame. Touch
 * raycasts from the touch point through the layers in mask and feeds the result to IsTouch, which
 * changes the material only when the touched state flips.
 */
using UnityEngine;

public class FrameCube : Token
{
	[HideInInspector]
	public const string PREFAB_NAME = "FrameCube";
	[HideInInspector]
	public const string PREFAB_PATH = "Prefabs/Tokens/FrameCube";
	public enum CubeState
	{
		nomal = 0,
		active = 1
	}
	[HideInInspector]
	public CubeState state;

	public LayerMask mask;

    Color defaultColor;
    Texture defaultTexture;

	protected SingleTouch singleTouch = new SingleTouch ();

    bool isTouch;

	protected override void Start()
	{
		base.Start();
        // Saved once so the highlight can be undone. The texture is cleared while red so the
        // colour shows alone.
        defaultColor = rend.material.color;
        defaultTexture = rend.material.mainTexture;
    }

	protected override void Update()
    {
        base.Update();
		if (!MyTouch.IsTouch()) {
			
		}
		if(MyTouch.IsSingleTouch()) {
			Touch();
            return;
        }
    }

    /// <summary>
    /// The isTouch flag makes repeats do nothing: three drag frames over the cube change the
    /// material only on the first, and leaving or lifting restores it once.
    /// </summary>
    void IsTouch(bool touch)
    {
        if(touch) {
            if(!isTouch) {
                isTouch = true;
                rend.material.mainTexture = null;
                rend.material.color = MyColor.Red;
            }
        } else {
            if(isTouch) {
                isTouch = false;
                rend.material.mainTexture = defaultTexture;
                rend.material.color = defaultColor;
            }
        }
    }

	protected void Touch()
    { 
		singleTouch.Set();
		Ray ray = Camera.main.ScreenPointToRay(singleTouch.pos);
		RaycastHit hit;
		hit = new RaycastHit ();
		// Checked while the touch is held, and its end restores the look. The raycast uses mask, so
		// layers outside it cannot block the hit.
		if (singleTouch.Move(MyTouch.SINGLE_TOUCH)) {
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
                if(hit.collider.gameObject == gameObject) {
                    IsTouch(true);
                } else {
                    IsTouch(false);
                }
			} else {
                IsTouch(false);
            }
		} else if (singleTouch.Up(MyTouch.SINGLE_TOUCH)) {
			IsTouch(false);
		}
	}
}
