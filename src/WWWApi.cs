using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class WWWApi {
    public static IEnumerator Request(string url, Dictionary<string, string> dic, UnityAction<string, string> callback, bool useIndicator = false){
        // With useIndicator, shown before the form is built and hidden only after the request
        // completes, whether it succeeded or failed.
        if (useIndicator) {
            IndicatorDialog.Show(string.Empty);
        }

        WWWForm form = new WWWForm();
        if (dic != null){
            foreach (string key in dic.Keys){
                Debug.Log("key: " + key + ", value: " + dic[key]);
                form.AddField(key, dic[key]);
            }
        }else{
            // With no dictionary, a placeholder field is posted so the form is never empty.
            form.AddField("key", "value");
        }

        using(WWW www = new WWW(url, form))
        {
            yield return www;
            if (useIndicator) {
                IndicatorDialog.Hide();
            }
            // error is null on success, and then text holds the reply body.
            callback(www.text, www.error);
        }
    }

}
