// Stand-in for the Adfurikun ad SDK (an ad service is not rebuilt): interstitials, banners and
// custom-size ads show nothing; a rewarded video "plays": its source object gets MovieRewardCallback
// with PLAYING (2) on the next frame, then FINISHED_PLAYING (3) and CLOSED (5) once the video has
// run its length in unscaled time (a video plays on while the game's time is stopped).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdfurikunUtility : MonoBehaviour
{
    /// <summary>The SDK's object lives on across scenes; a second one (the first scene loaded again) goes.</summary>
    void Awake() { if (FindObjectsOfType<AdfurikunUtility>().Length > 1) Destroy(gameObject); else DontDestroyOnLoad(gameObject); }

    /// <summary>The scene object of the interstitial on show; nothing shows here, so it stays null.</summary>
    public GameObject intersSrcObject;
    public void showIntersAd(GameObject src, int index = 0) => Debug.Log("Adfurikun: interstitial " + index + " asked for by " + src?.name);
    public void cancelIntersAd() => intersSrcObject = null;
    public void showBannerAd(int index = 0) { }
    public void hideBannerAd(int index = 0) { }
    public void showCustomSizeAd(int index = 0) { }
    public void hideCustomSizeAd(int index = 0) { }
}

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    GameObject srcObject;
    void Awake() { if (FindObjectsOfType<AdfurikunMovieRewardUtility>().Length > 1) Destroy(gameObject); else DontDestroyOnLoad(gameObject); }
    readonly Queue<int> pending = new Queue<int>();
    /// <summary>Simulated seconds a rewarded video plays; playedFor is below 0 when none plays.</summary>
    const float Length = 3f;
    float playedFor = -1;

    public void setMovieRewardSrcObject(GameObject obj) => srcObject = obj;
    public bool isPreparedMovieReward() => true;
    public void playMovieReward()
    {
        Debug.Log("Adfurikun: rewarded video played");
        pending.Enqueue(2);
        playedFor = 0;
    }

    void Update()
    {
        if (playedFor >= 0 && (playedFor += Time.unscaledDeltaTime) >= Length) { playedFor = -1; pending.Enqueue(3); pending.Enqueue(5); }
        if (pending.Count == 0) return;
        int status = pending.Dequeue();
        if (srcObject) srcObject.SendMessage("MovieRewardCallback", new ArrayList { status, "StandIn", "" }, SendMessageOptions.DontRequireReceiver);
    }
}
