/*
 * Runs Everyplay screen recording from button clicks, showing a toast on start and stop. A
 * finished upload can grant a drink bonus. IsUseEveryplay allows recording based on the stage
 * mission and area, and on old Android versions also requires a device match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EveryplayCheck : MonoBehaviour
{
	/// <summary>
	/// Substrings matched against the Android model, manufacturer and brand. A match in any list
	/// lets an old Android device record.
	/// </summary>
	private readonly List<string> OK_MODELS = new List<string> ();
	private readonly List<string> OK_NAMUFACTURES = new List<string> ();
	private readonly List<string> OK_BRANDS = new List<string> ();

	/// <summary>
	/// Makes sure the Everyplay device settings are applied only before the first recording.
	/// </summary>
	private bool isFirst = true;

	public static EveryplayCheck Find()
	{
		var go = GameObject.Find ("EveryplayCheck");
		if (go != null) {
			return go.GetComponent<EveryplayCheck> ();
		}
		return null;
	}

	void Start()
	{
		// Subscribed here and removed in OnDestroy, so the handler does not outlive this object.
		Everyplay.UploadDidComplete += UploadDidComplete;
	}

	void OnDestroy()
	{
		Everyplay.UploadDidComplete -= UploadDidComplete;
	}

	public void OnClickButton(string type)
	{
		switch (type) {
		case "Start":
			Toast.Create( "録画開始" ).Show(true);
			StartRecording ();
			break;
		case "Stop":
			Toast.Create( "録画停止" ).Show(true);
			StopRecording ();
			break;
		case "Show":
			PlayLastRecording ();
			break;
		}
	}

	public void StartRecording()
	{
		if (isFirst) {
			isFirst = false;
			Everyplay.SetDisableSingleCoreDevices (true);
			Everyplay.SetLowMemoryDevice (true);
			Everyplay.SetMaxRecordingMinutesLength (23);
		}
		if (Everyplay.IsSupported () && Everyplay.IsRecordingSupported ()) {
			Everyplay.StartRecording ();
		} else {
			Debug.Log ("録画機能に対応していません");
		}
	}

    public void StopRecording(Dictionary<string, object> metaData = null)
	{
        if (metaData != null)
        {
            Everyplay.SetMetadata(metaData);
        }
		Everyplay.StopRecording ();
	}


    public void PlayLastRecording()
	{
		Everyplay.PlayLastRecording ();
	}


	private void UploadDidComplete(int videoId) {
		Toast.Create ("動画をアップロードしました", 2f).Show(true);
		// In any area other than 1, a finished upload opens a LifeDialog granting 10.
		if (GameData.stage.areaNum != 1) {
			var life = 10;
			LifeDialog.Create ( life,"動画シェアボーナス",  "ドリンク" + life + "本GETしました"  ).Open ();
		}
	}

	public bool IsCanChosenjo()
	{
		// Example: mission "in_ball" in area 6 gives true, while area 5 or any other mission gives
		// false.
		return GameData.stage.mission.Equals ("in_ball") && GameData.stage.areaNum > 5; 
	}

	public bool IsUseEveryplay()
	{
		bool isUseEveryplay = true;
		if (!IsCanChosenjo()) {
			isUseEveryplay = false;
		}

		// Below Android SDK 16, the device must match an entry in one of the three lists.
		// Otherwise recording is off even when the stage allows it.
		if (Util.IsAndroid () && Android.SdkInt < 16) {
			bool isOK = false;

			foreach (string str in OK_MODELS) {
				if (Android.Model.Contains (str)) {
					isOK = true;
				}
			}

			foreach (string str in OK_NAMUFACTURES) {
				if (Android.Manufacturer.Contains (str)) {
					isOK = true;
				}
			}

			foreach (string str in OK_BRANDS) {
				if (Android.Brand.Contains (str)) {
					isOK = true;
				}
			}

			if (!isOK) {
				isUseEveryplay = false;
			}
		}

		return isUseEveryplay;
	}

}
