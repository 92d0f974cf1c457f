/*
 * Shows one tutorial panel by putting the given sprite in the photo and the given string in the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialInfoView : MonoBehaviour {
	[SerializeField] private Image photoImage;
	[SerializeField] private Text fukidashiText;

	public void Set (Sprite photo, string fukidashi) {
		photoImage.sprite = photo;
        fukidashiText.text = fukidashi;
	}
}
