/*
 * Replaces the label of the first child Text with question marks when the plate is marked
 * unidentified; the property setter triggers the rewrite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimalNamePlate : MonoBehaviour {
	private Text animalNameText;
	private bool isIdentifiedAnimal;
	public bool IsIdentifiedAnimal {
		get {
			return isIdentifiedAnimal;
		}
		set {
			isIdentifiedAnimal = value;
			RewriteAnimalName ();
		}
	}

	/// <summary>
	/// 動物の名前に関するコンポーネントを格納
	/// </summary>
	void Awake () {
		animalNameText = gameObject.GetComponentInChildren<Text> ();
	}
	/// <summary>
	/// 名前の書き換え
	/// </summary>
	private void RewriteAnimalName () {
		// Setting the flag to true leaves the label as it is, so this code never restores masked
		// text.
		if (!isIdentifiedAnimal && animalNameText != null) {
			animalNameText.text = "？？？";
		}
	}
}
