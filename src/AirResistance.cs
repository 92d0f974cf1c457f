/*
 * Applies linear drag each physics step, pushing the own Rigidbody, or the first child Rigidbody
 * if there is none, with a force of -coefficient times its velocity.
 */
using UnityEngine;

public class AirResistance : MonoBehaviour
{
	// 空気抵抗係数.
	public float coefficient = 0f;

	Rigidbody rigid = null;

	void Start() {
		rigid = GetComponent<Rigidbody>();
		if (rigid == null) {
			Rigidbody[] rs = GetComponentsInChildren<Rigidbody>();
			if (rs != null && rs.Length > 0) {
				rigid = rs[0];
			}
		}
	}

	void FixedUpdate()
	{
		if (rigid != null) {
			rigid.AddForce(-coefficient * rigid.velocity);
		}
	}
}
