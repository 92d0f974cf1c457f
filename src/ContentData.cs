/*
 * Token data for a content object, adding an integer pose that is zero by default.
 */
using UnityEngine;

[System.Serializable]
public class ContentData : TokenData {

    public int pose = 0;
}
