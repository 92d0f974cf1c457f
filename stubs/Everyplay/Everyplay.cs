// Stand-in for the Everyplay recording SDK (a device service is not rebuilt): recording is not
// supported here, so nothing is recorded or uploaded and UploadDidComplete never fires on its own.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void UploadDidCompleteDelegate(int videoId);
    public static event UploadDidCompleteDelegate UploadDidComplete;
    public static bool IsSupported() => false;
    public static bool IsRecordingSupported() => false;
    public static bool IsRecording() => false;
    public static void StartRecording() => Debug.Log("Everyplay: recording is not supported here");
    public static void StopRecording() { }
    public static void PlayLastRecording() => Debug.Log("Everyplay: no recording to play");
    public static void SetMetadata(Dictionary<string, object> data) { }
    public static void SetDisableSingleCoreDevices(bool disable) { }
    public static void SetLowMemoryDevice(bool lowMemory) { }
    public static void SetMaxRecordingMinutesLength(int minutes) { }
    /// <summary>What the SDK does when an upload finishes: tells the listeners.</summary>
    public static void RaiseUploadDidComplete(int videoId) => UploadDidComplete?.Invoke(videoId);
}
