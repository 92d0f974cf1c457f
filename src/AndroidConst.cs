/*
 * Holds the Android permission names the app uses, their user-facing labels, and the request code
 * sent with permission requests.
 */
using System.Collections.Generic;

public class AndroidConst {

    /// <summary>
    /// The write and read storage permissions deliberately map to the same label, which
    /// CheckPermissionReturnString deduplicates.
    /// </summary>
    public static readonly Dictionary<string, string> ANDROID_PERMISSIONS =
        new Dictionary<string, string>() { 
        {"android.permission.WRITE_EXTERNAL_STORAGE", "ストレージ"}, 
        {"android.permission.READ_EXTERNAL_STORAGE", "ストレージ"},
        {"android.permission.CAMERA", "カメラ"},
        {"android.permission.RECORD_AUDIO", "マイク"},
    };

    /// <summary>
    /// Passed with every requestPermissions call that AndroidPermission makes.
    /// </summary>
    public const int PERMISSION_REQUEST_CODE = 1000;

    // https://developer.android.com/reference/android/Manifest.permission.html
    public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    public const string CAMERA = "android.permission.CAMERA";
    public const string RECORD_AUDIO = "android.permission.RECORD_AUDIO";
}
