/*
 * Token data for an item, adding an integer addType and a time value.
 */
using UnityEngine;

[System.Serializable]
public class ItemData : TokenData{

    public int addType = 0;
    public float time = 0;
}
