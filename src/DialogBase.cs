/*
 * Base class for dialog components. The Escape key destroys the dialog unless a subclass clears
 * isCanClose. If a subclass sets isStop before Start runs, the game is paused 0.4 s later, and
 * DestroySelf resets the time scale.
 */
using UnityEngine;
using System.Collections;

public class DialogBase : MonoBehaviour {

    protected const string PREFAB_PATH = "Prefabs/UI/Dialog/";

    protected bool isStop = false;

    protected bool isCanClose = true;

    protected virtual void Start()
    {
        if (isStop) 
        {
            StartCoroutine(Stop(0.4f));
        }

        // Instantiate appends "(Clone)", and splitting at the first '(' strips it, so
        // "Indicator(Clone)" becomes "Indicator".
        gameObject.name = gameObject.name.Split('(')[0];
    }
    
    protected virtual void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && isCanClose)
        {
            DestroySelf();
        }
    }

    /// <summary>
    /// 自分自身を破棄する
    /// </summary>
    public void DestroySelf()
    {
        Destroy(gameObject);
        Destroy(this);

        if (isStop) 
        {
            // Only pausing dialogs reset the time scale, so closing one restores normal speed.
            Time.timeScale = 1;
        }
    }

    IEnumerator Stop(float time)
    {
        // WaitForSeconds uses scaled time, which is still normal here, so the pause begins 0.4 s
        // after Start.
        yield return new WaitForSeconds(time);

        if (isStop) 
        {
            Time.timeScale = 0;
        }
    }
}
