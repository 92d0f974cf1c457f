/*
 * One demo step, made of a key and value plus a time and a delay, along with a helper that turns
 * comma-separated text into integers.
 */
using UnityEngine;

[System.Serializable]
public class DemoData : KeyValueData{

    public float time;
    public float delay;

    /// <summary>The parameterless constructor a JSON reader (LitJson) creates steps with.</summary>
    public DemoData() : this(string.Empty) { }

    /// <summary>
    /// Every argument is optional, so a step can be built from only a key, or from a key and a
    /// value.
    /// </summary>
    public DemoData(string key = "", string value = "", float time = 0, float delay = 0) {
        this.key = key;
        this.value = value;
        this.time = time;
        this.delay = delay;
    }

    /// <summary>
    /// Returns an empty array for null or empty input. Otherwise each comma-separated piece goes
    /// through int.Parse, so "3,5" gives {3, 5}, while "3,,5" or any non-numeric piece throws
    /// FormatException.
    /// </summary>
    public static int[] SplitAndParse(string st){
        int[] result = new int[] { };
        if (st != null && st.Length > 0) {
            string[] values = st.Split(',');
            result = new int[values.Length];
            for (int i = 0; i < values.Length; i++) {
                result[i] = int.Parse(values[i]);
            }
        }

        return result;
    }
}
