using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// Usage: androidPermission.RequestPermission(AndroidConst.WRITE_EXTERNAL_STORAGE, PermitCallBack);
/// </summary>
public class AndroidPermission : MonoBehaviour {

    public static readonly List<string> SHARE_PERMISSIONS =
        new List<string>() { 
        AndroidConst.WRITE_EXTERNAL_STORAGE, 
        AndroidConst.READ_EXTERNAL_STORAGE
    };
    public static readonly List<string> ADFURI_PERMISSIONS =
        new List<string>() { 
        AndroidConst.CAMERA, 
        AndroidConst.RECORD_AUDIO
    };

    // AndroidManifest requestLegacyExternalStorage=trueで実現
    // ExternalStorage対応はストレージ権限をもらうだけに留める
    public string requestPermission = string.Empty;
    public UnityAction permitCallBack;
    public UnityAction notPermitCallBack;

    // インスタンス生成時の処理
    void Start () {

        // シーン破棄時にオブジェクトを破棄
        // 別シーンでGameObjectの生成が複数回起きた場合、シーン遷移のタイミングで古い物は削除する
        // このObjectではシーンが立ち上がってから処理を行うため、DestroyOnLoadで取得したGameObjectは
        // 複数設置されている可能性がある。
        // そのため、OBJ確認して最初のObjが分かった時点でDoNotDestroyは行う
        GameObject[] objs = GameObject.FindGameObjectsWithTag("AndroidPermission");
        // A second tagged instance destroys itself, so only the first one persists across scenes.
        if (objs.Length > 1) {
            Destroy(gameObject);
        } else {
            DontDestroyOnLoad(this);
        }
    }

    // AndroidPermission Call
    public void OnPermit () {
        Debug.Log("OnPermit");

        // SHARE権限に正常対応した時用処理
        if (SHARE_PERMISSIONS.Contains(requestPermission)) {
            // 暫定的にSdCard出判断される絶対パスを渡す
            AppUtil.permitFilePath = AppUtil.AndroidSdCardFilePath;
        }

        // Clears the state before the callback runs, so a late or repeated result cannot fire it
        // twice and a further request made from the callback keeps its own callbacks.
        UnityAction callBack = permitCallBack;
        ResetCallBack();

        // 結果を返す
        if (callBack != null) {
            // The stored path stays set after the reset.
            callBack();
        }

        Debug.Log("AppUtil.permitFilePath: " + AppUtil.permitFilePath);
    }

    // AndroidPermission Call
    public void NotPermit () {
        Debug.Log("OnNotPermit");

        UnityAction callBack = notPermitCallBack;
        ResetCallBack();

        // 結果を返す
        if (callBack != null) {
            callBack();
        }
    }

    public void ResetCallBack () {
        // 使用後は、初期化
        requestPermission = string.Empty;
        permitCallBack = null;
        notPermitCallBack = null;
    }

    /// <summary>
    /// Request the specified permission.
    /// </summary>
    /// <param name="permission">権限内容</param>
    /// <param name="permitCallBack">権限付与された時のコールバックォ</param>
    /// <param name="notPermitCallBack">権限付与されなかった時のコールバック</param>
    public void RequestPermission (string permission, UnityAction permitCallBack, UnityAction notPermitCallBack = null) {
        // On older Android nothing is stored and no callback ever fires, so callers must not wait
        // for one.
        if (Android.IsUsePermissionCheck) {
            // 実行
            // 要求中のパーミッション名
            requestPermission = permission;

            // 権限付与された時のコールバック
            this.permitCallBack = permitCallBack;

            // 権限がないやつ来ない時のコールバック
            if (notPermitCallBack != null) {                
                this.notPermitCallBack = notPermitCallBack;
            } else {
                // With no refusal handler, permitCallBack runs on refusal too, so it must check
                // the outcome itself.
                this.notPermitCallBack = permitCallBack;
            }

			// Asks for one permission at a time; the result comes back later through OnPermit or
			// NotPermit.
			Android.ActivityCompat.CallStatic ("requestPermissions", Android.Activity, new string[] { permission }, AndroidConst.PERMISSION_REQUEST_CODE);

        } else {
            // 権限必要ない場合
        }
    }
}
