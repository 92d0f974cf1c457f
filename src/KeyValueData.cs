/*
 * A plain serializable pair of key and value strings, used as the base of DemoData.
 */
using UnityEngine;

[System.Serializable]
public class KeyValueData {
    public string key = string.Empty;
    public string value = string.Empty;
}
