/// <summary>
/// Android API levels (Build.VERSION_CODES).
/// </summary>
public enum APIVersionCode {
    MARSHMALLOW = 23,
}
