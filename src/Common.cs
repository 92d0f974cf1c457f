/*
 * Wraps form-POST calls for a model type and converts between JSON and models. GetModels and
 * SendModel run WWWApi.Request as a coroutine on the given MonoBehaviour and pass its text and
 * error to a callback. JsonMapper<Model> reads and writes models with LitJson, using JSONObject to
 * split an array into its elements.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using LitJson;
using System.Text.RegularExpressions;

public class Api<Model>{
	/// <summary>
	/// The callback gets (null, error) when the request reports an error, otherwise the parsed list
	/// with a null error; a body that is not an array gives an empty list.
	/// </summary>
	public static void GetModels(MonoBehaviour mono, Dictionary<string ,string> dict, string url, UnityAction<List<Model>, string> callback, bool useIndicator = false){
        mono.StartCoroutine(WWWApi.Request(url, dict, (t, e)=>{
            Debug.Log(t);
			if (e != null){
				callback(null, e);
			}else {
				callback(JsonMapper<Model>.createModels(t), e);
			} 
        }, useIndicator));
	}

    public static void SendModel(MonoBehaviour mono ,Model model, string url, string name, UnityAction<string, string> callback, Dictionary<string, string> dic = null, bool useIndicator = false){
    	if(dic == null){
    		dic  = new Dictionary<string, string>();
    	}
    	// Writes into the caller's dictionary when one is passed; Dictionary.Add throws
    	// ArgumentException if name is already a key.
    	dic.Add(name, JsonMapper<Model>.ToJson(model, true));
        mono.StartCoroutine(WWWApi.Request(url, dic, callback, useIndicator));
	}
}

public class JsonMapper<Model>{

	/// <summary>
	/// Runs once per closed JsonMapper&lt;Model&gt; type before its first use: floats are written
	/// as doubles and read back from doubles, and ints are read into long fields.
	/// </summary>
	static JsonMapper(){
		//これをしないとjsonにするとき小数点を返す
		JsonMapper.RegisterExporter<float>((float obj, JsonWriter writer) =>writer.Write(System.Convert.ToDouble(obj)));
		JsonMapper.RegisterImporter<double, float>(input => System.Convert.ToSingle(input));
        JsonMapper.RegisterImporter<int, long>(input =>  System.Convert.ToInt64(input));
	}

	public static string ToJson(Model obj, bool unescape = true){
        //アンダースコアが消えるので
		string s = JsonMapper.ToJson(obj);
        if(unescape){
            // Only the \uXXXX escapes of non-ASCII characters are turned back; quotes, backslashes
            // and control characters stay escaped, so the JSON stays valid.
		    s = Regex.Replace(s, @"\\\\|\\u([0-9A-Fa-f]{4})", m => {
                int c = m.Groups[1].Success ? System.Convert.ToInt32(m.Groups[1].Value, 16) : 0;
                return c >= 0x80 ? ((char)c).ToString() : m.Value;
            });
        }
		return s;
	}

	public static Model createModel(string jsonSt){
		return JsonMapper.ToObject<Model>(jsonSt);
	}

	public static List<Model> createModels(string jsonArraySt){
		List<Model> list = new List<Model>();
        JSONObject json = new JSONObject(jsonArraySt);
        if (json.type == JSONObject.Type.ARRAY){
            foreach (JSONObject j in json.list){
                list.Add(createModel(j.ToString()));
            }
        }
        return list;
	}

	public static List<int> createInts(string jsonArraySt){
        List<int> list = new List<int>();
        JSONObject json = new JSONObject(jsonArraySt);
        if (json.type == JSONObject.Type.ARRAY){
            foreach (JSONObject j in json.list){
                list.Add(int.Parse(j.ToString()));
            }
        }
        return list;

    }

}
