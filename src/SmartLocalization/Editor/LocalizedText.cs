using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

namespace SmartLocalization.Editor
{
	// The script applied to any game object which is to display localized text.
	// Not mandatory but it calls the localized object for things like replacing
	// the text based on the specific platform.
	[RequireComponent (typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		// This is a reference to the UI text component that will be changed at runtime.
		private Text textObject;
		// The key for the localized text from the loaded language Resource file.
		public string localizedKey = "INSERT_KEY_HERE";

		// Look for the UI text component, listen for language changes & update the text
		void Start ()
		{
			// Cache the text component
			textObject = GetComponent<Text>();

			// Get instance of language manager
			LanguageManager languageManager = LanguageManager.Instance;
			// Register the delegate for changing language
			languageManager.OnChangeLanguage += OnChangeLanguage;
			// Run the delegate immediately for the first time to assign text
			OnChangeLanguage(languageManager);
		}

		// Remove listener
		void OnDestroy ()
		{
			// Checking HasInstance first means teardown does not reach for Instance after the
			// manager is gone.
			if (LanguageManager.HasInstance)
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}

		// Delegate called when languages are changed within SmartLocalization
		// Use to update any change text/fonts/images in your game
		void OnChangeLanguage (LanguageManager languageManager)
		{
			// Get the correct UI text based on the localized key field
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
