/*
 * Shows the androidSprites entry chosen by index on this object's Image, starting with index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeSprite : MonoBehaviour
{
	[SerializeField]
	private Sprite[] androidSprites;

	[SerializeField]
	private Sprite[] iosSprites;

	private Image image;

	void Start()
	{
		image = GetComponent<Image>();
		SetSprite(0);
			
	}

	public void SetSprite(int num){
		if (image != null) {
			image.sprite = androidSprites [num];
		}
	}
}
