/*
 * Queues toast messages that persist across scene loads and shows them one at a time. Create
 * instantiates a toast with its text hidden and appends it to the static toasts list. Show starts
 * a coroutine that polls every 0.2 s until this toast is first in the list, shows the text for
 * time seconds, then removes and destroys it. Display order follows Create order, not Show order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour {

    protected const string DIR = "Prefabs/UI/Dialog/";
    public Text messageText;

    [HideInInspector]
    public float time;

    [SerializeField]
    private Canvas windowCanvas;

    public static List<Toast> toasts = new List<Toast>();

    public static Toast Create(string message, float time = 2.0f)
    {
        GameObject obj = Resources.Load("Prefabs/UI/Dialog/Toast") as GameObject;
        obj = Instantiate(obj);
        Toast toast = obj.GetComponent<Toast>();
        toast.messageText.text = message;
        toast.time = time;
        toast.messageText.gameObject.SetActive(false);

        toasts.Add(toast);
        return toast;
    }


    // Use this for initialization
    void Awake () {

        // Keeps a queued toast alive through a scene change.
        DontDestroyOnLoad(gameObject);
    }
	
    IEnumerator ShowToast()
    {
        // Each toast waits until it is first in the list, so every created toast must be shown or
        // removed before later ones can appear.
        while (!toasts[0].Equals(this))
        {
            yield return new WaitForSeconds(0.2f);
        }

        // 表示
        messageText.gameObject.SetActive(true);
        yield return new WaitForSeconds(time);

        // 削除
        toasts.Remove(this);
        Destroy(this.gameObject);
        Destroy(this);
    }

    public void Show(bool isReleaseNotShow = false)
    {
        if (isReleaseNotShow)
        {
            // With the flag set, the toast is shown only in development builds; in a release
            // build it leaves the queue unshown.
            if (!Debug.isDebugBuild)
            {
                toasts.Remove(this);
                Destroy(this.gameObject);
                return;
            }
        }
        StartCoroutine(ShowToast());
    }
}
