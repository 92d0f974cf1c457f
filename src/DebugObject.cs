/*
 * Keeps this object active only in debug builds with the SETTING_SHOW_DEGUB flag set.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour
{
	private void Awake()
	{
		gameObject.SetActive (Debug.isDebugBuild && SaveData.CheckFlag ("SETTING_SHOW_DEGUB"));
	}
}
