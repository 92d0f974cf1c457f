using UnityEngine;

/// <summary>
/// 汎用処理
/// </summary>
public class Util {

    public static bool IsAndroid() {
        return Application.platform == RuntimePlatform.Android;
    }

    public static bool IsIOS() {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    /// <summary>
    /// Rounds to one decimal, so float noise such as 0.4999999 reads as 0.5.
    /// </summary>
    public static float MathfRoundToFloat(float f) {
        return Mathf.Round(f * 10f) / 10f;
    }

    public static Vector3 MathfRoundToVector3(Vector3 v) {
        return new Vector3(MathfRoundToFloat(v.x), MathfRoundToFloat(v.y), MathfRoundToFloat(v.z));
    }

    /// <summary>
    /// count as a percentage of total, e.g. 30 of 60 gives 50.
    /// </summary>
    public static float Rate(int count, int total) {
        return (float)count / total * 100f;
    }

    /// <summary>
    /// One step of a counter moving toward its value: a tenth of the gap, at least 1.
    /// </summary>
    public static int Gradually(int before, int after) {
        return before + System.Math.Sign(after - before) * System.Math.Max(1, System.Math.Abs(after - before) / 10);
    }

    public static string RandomString(int length) {
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        string st = string.Empty;
        for (int i = 0; i < length; i++) {
            st += chars[Random.Range(0, chars.Length)];
        }
        return st;
    }

    /// <summary>
    /// The angle between two angles in degrees, 0 to 180, e.g. 350 and 10 give 20.
    /// </summary>
    public static float Difference(float a, float b) {
        float diff = Mathf.Abs(a - b) % 360f;
        return diff > 180f ? 360f - diff : diff;
    }

    /// <summary>
    /// Puts obj on the oval inside rect. The angle runs clockwise from the right, so turning the
    /// parent by the same angle brings obj to the right.
    /// </summary>
    public static void PutInOval(GameObject obj, float angle, Rect rect) {
        float rad = -angle * Mathf.Deg2Rad;
        obj.transform.localPosition = new Vector3(rect.center.x + rect.width / 2 * Mathf.Cos(rad), rect.center.y + rect.height / 2 * Mathf.Sin(rad), 0);
    }

    /// <summary>
    /// The direction from one point to another in degrees, -180 to 180, 0 pointing right.
    /// </summary>
    public static float GetAim(Vector2 from, Vector2 to) {
        return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
    }
}
