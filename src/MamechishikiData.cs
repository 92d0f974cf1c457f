/*
 * Pairs a name with an ids string; the only constructor requires both values.
 */
using UnityEngine;

[System.Serializable]
public class MamechishikiData{

    public string name = string.Empty;
    public string ids = string.Empty;

    public MamechishikiData(string name, string ids) {
        this.name = name;
        this.ids = ids;
    }
}
