/*
 * Serializable cube settings for a stage: a prefab name, three size values that default to 7,
 * several text fields, a drop limit and a rotation. The copy constructor lets StageData duplicate
 * a stage without sharing this object.
 */
using UnityEngine;

[System.Serializable]
public class CubeData {

    public string prefabName = string.Empty;
    public int width = 7;       public int height = 7;      public int dipth = 7;
    public string cantTouch = string.Empty;         public string cantDrop = string.Empty;      public string cantSkull = string.Empty;
    public string hide = string.Empty;              public string hint = string.Empty;          public string cantDropMat = string.Empty;
    public int dropLimit;
    /// <summary>
    /// Rotation is kept as comma-separated text, in the same form as the euler strings of tokens.
    /// </summary>
    public string euler = "0,0,0";

    public CubeData() { }

    /// <summary>
    /// Copies every field, and each one is a value type or an immutable string, so the copy shares
    /// no mutable state with d.
    /// </summary>
    public CubeData(CubeData d) {
        prefabName = d.prefabName;
        width = d.width;
        height = d.height;
        dipth = d.dipth;

        cantTouch = d.cantTouch;
        cantDrop = d.cantDrop;
        cantSkull = d.cantSkull;

        hide = d.hide;
        hint = d.hint;
        cantDropMat = d.cantDropMat;

        dropLimit = d.dropLimit;

        euler = d.euler;
    }
}
