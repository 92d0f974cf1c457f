/// <summary>
/// Google Play Games state; a data reset clears isShowed.
/// </summary>
public class Pgs {
    public static bool isShowed;
}
