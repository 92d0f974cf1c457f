/*
 * Target token with a changeObj name and a size string, which default to "Target" and "1".
 */
using UnityEngine;

[System.Serializable]
public class TargetData : TokenData{

    public string changeObj = "Target";
    public string size = "1";
}
