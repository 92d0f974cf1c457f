/*
 * Start launches four endless coroutines, each waiting one frame first. The animator state cycles
 * 1, 2, 0; the object tweens to an offset and back with iTween; the face image fades in and out;
 * and both finger images fade together. Every cycle lasts 9 s (2+4+3, 2+5+2, 4.5+4.5, 5.5+3.5), so
 * the four loops stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrainMorphing : MonoBehaviour {

    [SerializeField]
    private FadeImageScript faceImage;
    [SerializeField]
    private FadeImageScript fingerLightImage;
    [SerializeField]
    private FadeImageScript fingerPointImage;

    // Use this for initialization
    void Start () {
        StartCoroutine(Anim());
        StartCoroutine(Move());
        StartCoroutine(FadeFace());
        StartCoroutine(FadeFingerLight());
    }
	
    private IEnumerator Anim() {
        yield return new WaitForEndOfFrame();
        // Looked up after the first frame wait; the loop needs an Animator on this object or a
        // child.
        Animator animator = GetComponentInChildren<Animator>();
        while (true) {
            yield return new WaitForSeconds(2);
            animator.SetInteger("state", 1);
            yield return new WaitForSeconds(4);
            animator.SetInteger("state", 2);
            yield return new WaitForSeconds(3);
            animator.SetInteger("state", 0);
        }
    }
    private IEnumerator Move() {
        yield return new WaitForEndOfFrame();
        while (true) {
			yield return new WaitForSeconds(2);
			// The 2 s tween runs during the following 5 s wait, so the object rests 3 s at the
			// offset before returning.
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0.255f, 0f, -0.1f), "time", 2.0f, "easeType", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(5);
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0f, 0f, 0f), "time", 2.0f, "easeType", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(2);
        }
    }

	private IEnumerator FadeFace() {
		yield return new WaitForEndOfFrame();
		while (true) {
			faceImage.FadeIn();
			yield return new WaitForSeconds(4.5f);
			faceImage.FadeOut();
			yield return new WaitForSeconds(4.5f);
		}
	}

	private IEnumerator FadeFingerLight() {
		yield return new WaitForEndOfFrame();
		while (true) {
			fingerLightImage.FadeIn();
			fingerPointImage.FadeIn();
			yield return new WaitForSeconds(5.5f);
			fingerLightImage.FadeOut();
			fingerPointImage.FadeOut();
			yield return new WaitForSeconds(3.5f);
		}
	}
}
