/// <summary>
/// Results of checkSelfPermission (PackageManager).
/// </summary>
public enum Permission {
    PERMISSION_GRANTED = 0,
}
