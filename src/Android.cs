/*
 * Static wrappers over Android Java classes through Unity's JNI bridge. Device build values, the
 * current activity and the support-library compat classes are each fetched on first access and
 * cached in public static fields. Permission checks call ContextCompat only from Marshmallow on;
 * on older versions every check reports granted and the rationale helper runs no callback.
 * CheckPermissionReturnString turns the missing permissions into the display labels from
 * AndroidConst for a message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Android {

    #region permission

    public static bool IsUsePermissionCheck {
        get {
            // Runtime permission checks only exist from Marshmallow on; before that, permissions
            // are granted at install time.
            return SdkInt >= (int)APIVersionCode.MARSHMALLOW;
        }
    }

    #endregion

    #region deviceInfo

    public static int sdkInt = 0;
    /// <summary>
    /// AndroidSDKバージョン
    /// </summary>
    /// <value>The sdk int.</value>
    public static int SdkInt {
        get {
            // 0 marks "not read yet"; because the field is public, writing 0 back forces a fresh
            // read from Java.
            if (sdkInt == 0) {
                AndroidJavaClass cls = new AndroidJavaClass("android.os.Build$VERSION");
                sdkInt = cls.GetStatic<int>("SDK_INT");
            }
            return sdkInt;
        }
    }
    public static string model = string.Empty;
    /// <summary>
    /// 端末本体モデルを識別する
    /// </summary>
    /// <value>The model.</value>
    public static string Model {
        get {
            // An empty string marks "not fetched", so Model, Brand and Manufacturer query Java
            // again on any access while their cached value is empty.
            if (model.Length == 0) {
                AndroidJavaClass cls = new AndroidJavaClass("android.os.Build");
                model = cls.GetStatic<string>("MODEL");
                Debug.Log("MODEL : " + model);
            }
            return model;
        }
    }
    public static string brand = string.Empty;
    /// <summary>
    /// 端末のOEM VENDORブランド（存在する場合）
    /// </summary>
    public static string Brand {
        get {
            if (brand.Length == 0) {
                AndroidJavaClass cls = new AndroidJavaClass("android.os.Build");
                brand = cls.GetStatic<string>("BRAND");
                Debug.Log("BRAND : " + brand);
            }
            return brand;
        }
    }
    public static string manufacturer = string.Empty;
    /// <summary>
    /// 端末の製造元
    /// </summary>
    /// <value>The manufacturer.</value>
    public static string Manufacturer {
        get {
            if (manufacturer.Length == 0) {
                AndroidJavaClass cls = new AndroidJavaClass("android.os.Build");
                manufacturer = cls.GetStatic<string>("MANUFACTURER");
                Debug.Log("MANUFACTURER : " + manufacturer);
            }
            return manufacturer;
        }
    }

    #endregion

    #region className

    public static AndroidJavaObject activity = null;
    public static AndroidJavaObject Activity {
        get {
            // Caches the activity object so later permission calls reuse the same JNI reference.
            if (activity == null) {
                AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return activity;
        }
    }
    
	public static AndroidJavaClass compat = null;
    public static AndroidJavaClass Compat {
        get {
            if (compat == null) {
                compat = new AndroidJavaClass("android.support.v4.content.ContextCompat");
            }
            return compat;
        }
    }

	public static AndroidJavaClass activityCompat = null;
	public static AndroidJavaClass ActivityCompat {
		get {
			if (activityCompat == null) {
				activityCompat = new AndroidJavaClass("android.support.v4.app.ActivityCompat");
			}
			return activityCompat;
		}
	}

    #endregion

    #region instance method

	/// <summary>
	/// Returns false at the first permission that is not granted; an empty list or a
	/// pre-Marshmallow device returns true.
	/// </summary>
	public static bool CheckPermissions(List<string> permissions) {
        if (IsUsePermissionCheck) {
            foreach (string permission in permissions) {
                int ret = Compat.CallStatic<int>("checkSelfPermission", Activity, permission);
                // Android's checkSelfPermission returns 0 for granted and -1 for denied.
                if (ret != (int)Permission.PERMISSION_GRANTED) {
                    return false;
                }
            }
        }
        return true;
    }

    public static bool CheckPermission(string permission) {
        return CheckPermissions (new List<string> () { permission });
    }

	/// <summary>
	/// Below Marshmallow neither callback runs. Otherwise callback runs when Android says a
	/// rationale should be shown, or when no alreadyRejectedCallback was given.
	/// alreadyRejectedCallback runs only when the rationale flag is false, which Android reports
	/// both before the first request and after a permanent denial.
	/// </summary>
	public static void ShouldShowRequestPermissionRationale(string permission, UnityAction callback, UnityAction alreadyRejectedCallback = null) {
		if (IsUsePermissionCheck) {
			bool check = ActivityCompat.CallStatic<bool>("shouldShowRequestPermissionRationale", Activity, permission);
			if (check || alreadyRejectedCallback == null) {
                callback.Invoke();
			}
			else {
                alreadyRejectedCallback.Invoke();
			}
		}
	}

    /// <summary>
    /// Builds a newline-prefixed list of distinct labels. For example, both storage permissions
    /// plus CAMERA missing gives "\nストレージ\nカメラ", and all granted gives an empty string. Each
    /// permission passed must be a key of ANDROID_PERMISSIONS, because the indexer throws for
    /// unknown keys.
    /// </summary>
    public static string CheckPermissionReturnString(List<string> permissions) {
        string print = string.Empty;
        List<string> cause_list = new List<string>();
        foreach (string permission in permissions) {
            if (!Android.CheckPermission(permission)) {
                string cause = AndroidConst.ANDROID_PERMISSIONS [permission];
                // Both storage permissions share one label, so this check lists it once.
                if (!cause_list.Contains(cause)) {
                    cause_list.Add(cause);
                }
            }
        }
        foreach (string cause in cause_list) {
            print = print + "\n" + cause;
        }
        return print;
    }
	#endregion
}
