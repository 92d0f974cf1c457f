/*
 * A two-finger drag spins the camera's parent around the world Y axis through the origin. When no
 * drag is active, the parent eases back to its starting rotation.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	private const float SPEED = 0.8F;
	private Quaternion originRot;

	[HideInInspector]
	public bool isMove = false;
	[SerializeField]
	private bool canMove = true;

	private SingleTouch singleTouch = new SingleTouch();

	void Start ()
	{
		originRot = transform.parent.transform.rotation;
	}

	void Update ()
	{
		if (!MyTouch.IsTouch ()) {
            isMove = false;
		}
		if (!isMove && canMove) {
			// A lerp factor of deltaTime * 3 closes part of the remaining gap each frame, so the
			// return slows near originRot.
			transform.parent.transform.rotation = Quaternion.Lerp (transform.parent.transform.rotation, originRot, Time.deltaTime * 3);
		}

		if (MyTouch.IsMultiTouch () && canMove) {
			Move ();
		}
	}

	protected virtual void Move()
	{
		singleTouch.Set ();

		if (singleTouch.Begin (2)) {
			isMove = true;
		} else if (singleTouch.Move (2)) {
			var deltaRot = singleTouch.diffPos.x * SPEED;
			transform.parent.transform.RotateAround (Vector3.zero, Vector3.up, deltaRot);
		} else if (singleTouch.Up (2)) {
			isMove = false;
		}
	}
}
