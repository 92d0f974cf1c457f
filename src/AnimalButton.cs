/*
 * Reveals images in array order as Release is called, after Awake hides every non-null entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimalButton : MonoBehaviour {
	public string animalName = string.Empty;
	public Image[] images;
	[HideInInspector]
	public int releaseCount;

	/// <summary>
	/// イメージの非活性化
	/// </summary>
	private void Awake () {
		foreach (Image image in images) {
			if (image != null) {
				image.gameObject.SetActive (false);
			}
		}
	}
	/// <summary>
	/// 動物のイメージの解放
	/// </summary>
	public void Release (int releaseSize) {
		for (int i = 0; i < releaseSize; i++) {
			releaseCount++;
			// Counts past the array length keep growing but show nothing more; Release(5) on three
			// images shows all three and leaves releaseCount at 5.
			if (releaseCount <= images.Length) {
				images [releaseCount - 1].gameObject.SetActive (true);
			}
		}
	}
}
