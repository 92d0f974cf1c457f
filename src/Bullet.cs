/*
 * Runs a projectile enemy that removes itself through DestroyCustom when it hits a Wall-tagged
 * object, or 7 seconds after Awake.
 */
using UnityEngine;
using System.Collections;

public class Bullet : BallEnemy
{
	protected override void Awake()
	{
		base.Awake();
		StartCoroutine(destroyTimer());
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
		if(collision.gameObject.tag == "Wall") {
			DestroyCustom();
		}
	}

	IEnumerator destroyTimer()
	{
		yield return new WaitForSeconds(7.0f);
		DestroyCustom();
	}
}
