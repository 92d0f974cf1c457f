using UnityEngine;

public static class GameObjectExtension {
    /// <summary>
    /// The object's own active flag, the one SetActive sets.
    /// </summary>
    public static bool GetActive(this GameObject obj) {
        return obj.activeSelf;
    }
}
