/*
 * Drops each child text object from y=1000 to a target height with iTween, one after another, then
 * flashes the letters. StartFall launches the staggered tweens. Each finished tween calls
 * CompleteHandler, which counts them and runs the caller's callback once all children have landed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class FallingText : MonoBehaviour
{
	private List<GameObject> objs;
	private int fallCount;


	void Start () {
		string uiText = "";
		objs = new List<GameObject> ();
		for (int i = 0; i < transform.childCount; ++i) {
			var obj = transform.GetChild (i).gameObject;
			objs.Add (obj);
			uiText += obj.name;
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 1000f, obj.transform.localPosition.z);
		}
	}

	void Update () {
		
	}

	/// <summary>
	/// Stops any tweens still running on this object when it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if (gameObject != null && iTween.Count (gameObject) > 0) {
			iTween.Stop (gameObject);
		}
	}

	private UnityEngine.Events.UnityAction callback;

	/// <summary>
	/// This overload always falls to y=0 over 2 seconds.
	/// </summary>
	public void StartFall(int [] order = null, float [] waitTimes = null, UnityEngine.Events.UnityAction callback = null)
	{
		this.callback = callback;
		StartCoroutine (StartFallCoroutine (0, 2F, order, waitTimes));
	}

	public void StartFall(int yPos = 0, float fallTime = 2F, int [] order = null, float [] waitTimes = null, UnityEngine.Events.UnityAction callback = null)
	{
		this.callback = callback;
		StartCoroutine (StartFallCoroutine (yPos, fallTime, order, waitTimes));
	}

	private IEnumerator StartFallCoroutine(int yPos, float fallTime, int [] order, float [] waitTimes)
	{
		fallCount = 0;
		for (var i = 0; i < objs.Count; ++i) {
			// Each step waits waitTimes[i] if given, or else 0.1 seconds. order[i] picks which
			// child falls at step i; without it, children fall in sibling order.
			var waitTime = (waitTimes != null && i < waitTimes.Length) ? waitTimes [i] : 0.1F;
			yield return new WaitForSeconds (waitTime);
			var index = (order != null && i < order.Length) ? order [i] : i;
			iTween.MoveTo (objs[index], 
				iTween.Hash("y", yPos, 
					"time", fallTime, 
					"isLocal" , true,
					"easeType", iTween.EaseType.easeInCubic,
					"oncomplete", "CompleteHandler",
					"oncompleteparams", "Falled",
					"oncompletetarget", gameObject));
			
		}
	}


	/// <summary>
	/// iTween calls this with "Falled". When the count reaches the child count, the callback runs
	/// and the flash starts.
	/// </summary>
	void CompleteHandler ( string message ) {
		switch (message) {
		case "Falled":
			fallCount++ ;
			if (fallCount >= objs.Count) {
				if (callback != null) {
					callback.Invoke ();
        }

        StartCoroutine(kirari());
      }
      break;
		}
	}

    /// <summary>
    /// After one second, each letter turns white and then red 0.02 seconds later, sweeping through
    /// the children in order.
    /// </summary>
    private IEnumerator kirari()
    {
        yield return new WaitForSeconds( 1.0F );

        for (var i = 0; i < objs.Count; ++i) {
          var text = objs[i].GetComponent<Text>();

          text.color = Color.white;
          yield return new WaitForSeconds( 0.02F );
          text.color = Color.red;
        }
    }
}
