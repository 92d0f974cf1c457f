/*
 * Shared helpers for back-button handling, screen capture, PNG file I/O and sharing. Files are
 * written and read under FilePath, which is the external path once AndroidPermission.OnPermit
 * stores one, otherwise persistentDataPath. The capture-and-share coroutines write the image, wait
 * a frame, then pass that path to SocialConnector.Share. GetRect maps a UI element from the
 * 1080x1920 reference layout to screen pixels, so a region of the screen can be captured.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// アプリ共通処理
/// </summary>
public class AppUtil {

    private const string SHARE_BEFORE_TEXT = "";
    private const string SHARE_AFTER_TEXT = " #キューブドロップ";

    /// <summary>
    /// Empty until a storage permission is granted; while empty, FilePath falls back to
    /// persistentDataPath.
    /// </summary>
    public static string permitFilePath = string.Empty;

    public static string FilePath {
        get {
            if (permitFilePath.Length > 0) {
                return permitFilePath;
            }
            return Application.persistentDataPath;
        }
    }

    public static string AndroidSdCardFilePath {
        get {
            // 暫定対応で暫定ロケーションを入れる
            return "/mnt/sdcard/Android/data/" + Application.bundleIdentifier + "/files";
        }
    }

    // Android端末戻るボタンイベント処理
    public static void DeviceBackButton (UnityAction action = null, bool isActionInSpiteOfDialog = false) {

        // Acts only in the frame the Escape key, which Android's back button maps to, is released,
        // so both overloads must be called from Update.
        if (Input.GetKeyUp(KeyCode.Escape)) {

            // 事前のアクションが必要なら発動する
            if (AdMgr.CloseInters()) {
                // When CloseInters reports true, the press is used up here and no action or scene
                // change follows.
                return;
            }

            // ダイアログが発動してなければこのメソッドで記載された発動させたいメソッド発動
            GameObject dialogObj = GameObject.FindGameObjectWithTag("Dialog");
            // action runs only when no Dialog-tagged object exists, or when
            // isActionInSpiteOfDialog is true; a null action does nothing.
            if (action == null) {
                // 発動させるアクションがない
            } else if (dialogObj == null) {
                action();
            } else if (isActionInSpiteOfDialog) {
                action();
            }
        }
    }

    // Android端末戻るボタンイベント処理
    public static void DeviceBackButton (string sceneName) {

        if (Input.GetKeyUp(KeyCode.Escape)) {

            // 事前のアクションが必要なら発動する
            if (AdMgr.CloseInters()) {
                return;
            }

            // ダイアログが発動してなければこのメソッドで記載された発動させたいメソッド発動
            GameObject dialogObj = GameObject.FindGameObjectWithTag("Dialog");
            if (dialogObj == null) {

                // アプリ終了ダイアログ発動
                if (sceneName.Equals("Exit")) {
                    Dialog dialog = Dialog.Create("アプリ終了確認", "アプリを終了して\n本当によろしいですか？", true);
                    dialog.SetPositiveButton("アプリ終了", () => {
                        // アプリ終了ダイアログで端末の戻るボタンで終了させない
                        Application.Quit();  
                    }, true);
                    dialog.Open();
                } else {
                    SceneManager.LoadScene(sceneName);
                }

            } else {
                // With a dialog open, only a dialog whose object name contains PermissionDialog
                // lets back quit, and only when sceneName is Exit; other dialogs swallow the
                // press.
                if (dialogObj.name.Contains("PermissionDialog")) {

                    // パーミッション未確認ダイアログが戻るボタンで終了出来るようにする
                    if (sceneName.Equals("Exit")) {
                        Application.Quit();
                    }
                }
            }
        }
    }

    public static Rect GetRect (GameObject obj) {
        // サイズ変更に対応　尚、縦画面固定で開発する
        // 基準サイズは1080x1920とする
        RectTransform rectTransform = obj.GetComponent<RectTransform>();
        Rect rect = rectTransform.rect;
        Vector3 localPos = rectTransform.localPosition;
        // Treats localPosition as an offset from the screen centre and uses it directly as the
        // rect corner. Example: on 540x960 both scales are 0.5, so local (100, -200) sized 300x100
        // gives x (540+100)*0.5=320, y (960-200)*0.5=380, size 150x50.
        float scaleX = Screen.width / 1080.0f;
        float scaleY = Screen.height / 1920.0f;

        Rect ret = new Rect((1080 / 2 + localPos.x) * scaleX,
            (1920 / 2 + localPos.y) * scaleY,
            rect.width * scaleX,
            rect.height * scaleY);
        return ret;
    }

    public static Vector3 GetRectPosition (GameObject obj) {
        return GetRect(obj).position;
    }

    // 画面からTexture2Dを作成する
    public static Texture2D WriteTexture (Rect? rect = null) {

        // 現在のScreenを取得して
        Rect readRect = rect ?? new Rect(0, 0, Screen.width, Screen.height);
        // RGB24 drops alpha. ReadPixels copies from the current render target, so callers read
        // after rendering, as the coroutines do with WaitForEndOfFrame.
        Texture2D tex = new Texture2D((int)readRect.width, (int)readRect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(readRect, 0, 0);
        tex.Apply();

        return tex;
    }
    public static void WritePNG (Texture2D tex, string fileName = "", float resizeScale = 1) {

        // 指定した縮小率でリサイズ
        if (resizeScale != 1) {
            // Only a scale other than 1 resizes: 0.5 on a 1080x1920 texture targets 540x960.
            TextureScale.Point(tex, (int)(tex.width * resizeScale), (int)(tex.height * resizeScale));
        }

        // PNGとしてエンコード
        byte[] pngData = tex.EncodeToPNG();

        // ファイル名指定があるか
        if (fileName.Length == 0) {
            fileName = Const.IMAGE_FILE_NAME;
        }
        fileName = FilePath + "/" + fileName;

        // 出力データーでファイルを作成
        File.WriteAllBytes(fileName, pngData);
    }
    public static void WritePNGtoRect (Rect? rect = null) {
        Texture2D tex = WriteTexture(rect);
        WritePNG(tex);
        // Frees the temporary capture once WritePNG has encoded and saved it.
        Object.Destroy(tex);
    }
    public static void WriteTexture(string imageName, string format = "png") {
        var tex2d = Resources.Load<Texture2D>("Textures/" + imageName);

        byte[] bytes;
        // Only "jpg" switches the encoder; any other format string is encoded as PNG but saved
        // with that extension.
        switch (format) {
            case "jpg":
                bytes = tex2d.EncodeToJPG();
                break;
            default:
                bytes = tex2d.EncodeToPNG();
                break;
        }
        File.WriteAllBytes(FilePath + "/" + imageName + "." + format, bytes);
    }

    // テキストと画像をTwitter等でシェア処理させる
    public static void Share(string text, string textureUrl = null) {

        // In the editor and on other platforms the text and URL are only logged.
        if (Util.IsAndroid() || Util.IsIOS()) {
            SocialConnector.Share(SHARE_BEFORE_TEXT + text + SHARE_AFTER_TEXT, Const.APP_URL, textureUrl);
        } else {
            Debug.Log(SHARE_BEFORE_TEXT + text + SHARE_AFTER_TEXT);
            Debug.Log("URL: " + Const.APP_URL);
        }
    }
    /// <summary>
    /// Writes tex under the default file name and, one frame later, shares that path; the caller
    /// keeps ownership of tex.
    /// </summary>
    public static IEnumerator ShareWithCapture(string text, Texture2D tex) {

        // 準備としてまず画像を出力してみる
        WritePNG(tex);

        // 出力タイミング待ち
        yield return new WaitForEndOfFrame();

        // unityちゃんのストレージファイルパス
        string fileName = FilePath + "/" + Const.IMAGE_FILE_NAME;

        // シェア呼び出し
        AppUtil.Share(text, fileName);
    }
    public static IEnumerator ShareWithCapture(string text, Rect? rect = null) {

        // 出力タイミング待ち
        yield return new WaitForEndOfFrame();

        // With a rect, only that area is read back and saved under FilePath; without one, the
        // engine saves a full-screen shot, and the second end-of-frame wait gives that write a
        // frame before sharing.
        if (rect.HasValue) {
            WritePNGtoRect(rect);
        } else {
			Application.CaptureScreenshot(Const.IMAGE_FILE_NAME);
        }

        // 出力タイミング待ち
        yield return new WaitForEndOfFrame();

        // unityちゃんのストレージファイルパス
        string fileName = FilePath + "/" + Const.IMAGE_FILE_NAME;

        // シェア呼び出し
        AppUtil.Share(text, fileName);
    }
    public static IEnumerator ShareWithCapture(string text, GameObject obj) {
        // Yielding the other coroutine runs it to completion inside this one.
        yield return ShareWithCapture(text, GetRect(obj));
    }

    public static Texture2D LoadTexture2D(string fileName) {
        // The 0x0 size is a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D tex = new Texture2D(0, 0);

        if (fileName.Length == 0) {
            fileName = Const.IMAGE_FILE_NAME;
        }
        fileName = FilePath + "/" + fileName;

        byte[] fileData = LoadBin(fileName);
        // Returns null when the file is missing or its bytes do not decode as an image.
        if (fileData != null && tex.LoadImage(fileData)) {
            return tex;
        }
        return null;
    }

	//参照したフォルダからPNGを取ってくる
	public static byte[] LoadBin(string path)
	{
		//ファイルの存在チェック
		FileInfo fi = new FileInfo(path);
		if (fi != null && fi.Exists)
		{
			//ファイルを開く
			System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open);
			System.IO.BinaryReader bs =
				new System.IO.BinaryReader(fs);
			// Reads the whole file in one call; a missing file returns null instead of throwing.
			byte[] bin = bs.ReadBytes((int)bs.BaseStream.Length);
			bs.Close();

			return bin;

		}

		return null;
	}

    #region 表示・非表示
    /// <summary>
    /// 指定オブジェクト表示/非表示
    /// </summary>
    public static void ChangeHide(Image window, bool active, GameObject[] hideObjs = null) {
        // Objects in hideObjs take the same active state as window; null entries are skipped.
        window.gameObject.SetActive(active);

        if (hideObjs != null) {
            foreach (GameObject hideObj in hideObjs) {
                if (hideObj != null) {
                    hideObj.SetActive(active);
                }
            }
        }
    }
    #endregion

}
