/*
 * Runs a box enemy that, once play starts, spins its body and fires four bullets each cycle. Ready
 * starts BulletCreate and the first half-turn; each half-turn's completion starts the next one
 * through CompleteHandler. BulletCreate sets pourse around every shot, and Update pauses or
 * resumes the body's rotate tween to match.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class BulletEnemy : BoxEnemy
{
	private const float BULLET_CREATE_TIME = 4.0f;

	GameObject bulletPrefab;

	protected override void Start()
    {
        base.Start();
		bulletPrefab = Resources.Load("Prefabs/Tokens/Enemies/Bullet") as GameObject;
		StartCoroutine(Ready());
    }

	protected override void Update()
	{
		base.Update();
		if(gameObject != null && isRotate && iTween.tweens.Count > 0) {
			if(pourse) {
				iTween.Pause(gameObject, "rotate", true);
			} else {
				iTween.Resume(gameObject, "rotate", true);
			}
		}
	}

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

	IEnumerator Ready()
	{
		while(StageScene.stageState != StageScene.StageState.play)
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}
		StartCoroutine(BulletCreate());
		RotateBody();
		yield return null;
	}

	IEnumerator BulletCreate()
	{
		while(enemyState != EnemyState.death) {
			// One cycle takes 7.5 seconds: 4 idle, 2.5 of pulsing, then 1 before shrinking back
			// and resuming.
			yield return new WaitForSeconds(BULLET_CREATE_TIME);
			pourse = true;
			ScaleUpBody();
			yield return new WaitForSeconds(2.5f);
			// No bullets are made that cycle when the time scale is anything but exactly 1.
			if(Time.timeScale == 1f) {
				Vector3[] dirs = new Vector3[] { token.body.transform.forward, -token.body.transform.forward, token.body.transform.right, -token.body.transform.right };
				foreach(Vector3 dir in dirs) {
					// Each direction is turned into stage-local space. SetParent with false then
					// keeps localPosition and this rotation as the bullet's pose inside the stage.
					Quaternion quat = Quaternion.LookRotation(stageScene.stage.transform.worldToLocalMatrix.MultiplyVector(dir));
					GameObject go = GameObject.Instantiate(bulletPrefab, transform.localPosition, quat);
					go.transform.SetParent(stageScene.stage.transform, false);
				}
			}
			yield return new WaitForSeconds(1.0f);
			iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 1.0f, "easeType", iTween.EaseType.easeOutCubic));
			pourse = false;
		}
	}

	void RotateBody()
	{
		if(isRotate) {
			iTween.RotateAdd(token.body, iTween.Hash("y", 180, "time", BULLET_CREATE_TIME, "isLocal", true, "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
				"oncompleteparams", "RotateBody", "oncompletetarget", gameObject));
		}
	}

	void ScaleUpBody()
	{
		// Five staggered tweens grow and shrink the body twice at 0.3 seconds each, then grow it
		// to 1.15 from 1.5 to 2.1 seconds, all before the shot at 2.5.
		float time = 0.3f;
		iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1.05f, 1.05f, 1.05f), "time", time, "delay", time, "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", time, "delay", time * 2, "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1.05f, 1.05f, 1.05f), "time", time, "delay", time * 3, "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", time, "delay", time * 4, "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(token.body, iTween.Hash("scale", new Vector3(1.15f, 1.15f, 1.15f), "time", time * 2, "delay", time * 5, "easeType", iTween.EaseType.linear));
	}
 
	 void CompleteHandler(string message)
	 {
		 switch(message) {
			 case "RotateBody":
				 RotateBody();
				 break;
		 }
	 }
}
