/*
 * Shows a short message dialog that destroys itself after timer seconds. The text travels through
 * the static message field, which OnDestroy clears.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MessageDialog : DialogBase {

	public float timer = 2.0f;

	[SerializeField] Text messageText;

	public static string message = string.Empty;

	public static MessageDialog Create(float timer = 2.0f){

		// Returns null and shows nothing when the message is empty or a dialog tagged
		// MessageDialog already exists.
		if (message == null || message.Length == 0) {
			return null;
		}

		GameObject obj = GameObject.FindGameObjectWithTag("MessageDialog");
		if(obj != null){ return null; }

		string path = "Prefabs/UI/Dialog/MessageDialog";
		GameObject prefab = Resources.Load(path) as GameObject;
		obj = Instantiate(prefab);

		MessageDialog dialog = obj.GetComponent<MessageDialog>();

		dialog.Init(message, timer);

		return dialog;
	}

	/// <summary>
	/// Stores the text in the static field first, so the timer-only Create reads it.
	/// </summary>
	public static MessageDialog Create(string message, float timer = 2.0f) {

		MessageDialog.message = message;

		return Create(timer);
	}

	public void Init(string message, float timer){
		messageText.text = message;
		this.timer = timer;
	}

	protected override void Start(){

		StartCoroutine(Timer());
	}

	private void OnDestroy() {
		message = string.Empty;
	}

	IEnumerator Timer(){
		yield return new WaitForSeconds(timer);
		DestroySelf();
	}
}
