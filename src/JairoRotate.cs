/*
 * While canMove is set, rotates this object each frame by the gyroscope rotation rate on the
 * enabled axes, with the Y rate negated.
 */
using UnityEngine;

public class JairoRotate : MonoBehaviour
{
	public bool canMove = false;
	public bool isMoveX = false;
	public bool isMoveY = false;
	public bool isMoveZ = false;

	void Start () {
		Input.gyro.enabled = true;
	}

	void Update () {
		if (canMove) {
			var x = isMoveX ? Input.gyro.rotationRate.x : 0;
			var y = isMoveY ? -Input.gyro.rotationRate.y : 0;
			var z = isMoveZ ? Input.gyro.rotationRate.z : 0;

			var euler = new Vector3 (x, y, z);
			gameObject.transform.Rotate (euler);
		}
	}
}
