// Stand-in for the JSONObject plug-in: a JSON value with its type and, for an array or object, its
// items; parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }
    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public bool b;
    string raw = "null";

    public JSONObject() { }
    public JSONObject(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json ?? "");
            Read(doc.RootElement);
        }
        catch (JsonException) { type = Type.NULL; }
    }
    JSONObject(JsonElement e) { Read(e); }

    void Read(JsonElement e)
    {
        raw = e.GetRawText();
        switch (e.ValueKind)
        {
            case JsonValueKind.Array: type = Type.ARRAY; list = e.EnumerateArray().Select(x => new JSONObject(x)).ToList(); break;
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (var p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            default: type = Type.NULL; break;
        }
    }

    public int Count => list.Count;
    public JSONObject this[int index] => list[index];
    public JSONObject this[string key] => keys.IndexOf(key) is int i && i >= 0 ? list[i] : null;
    public bool HasField(string key) => keys.Contains(key);
    /// <summary>
    /// Returns the text kept from parsing, so later edits to the fields never show; the plug-in
    /// instead builds the text from the current fields.
    /// </summary>
    public override string ToString() => raw;
    public string Print() => raw;
}
