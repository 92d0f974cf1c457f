/*
 * Holds references to an area button's UI parts; Awake fills rectTF from this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AreaButton : MonoBehaviour {
	public Button button;
	public Text nameText;
	public Text clearCountText;
	public RectTransform rectTF;

	void Awake () {
		rectTF = GetComponent<RectTransform> ();
	}
}
