/*
 * Runs a scripted demonstration of the current stage. A type queued by Set becomes the active type
 * at Start, and the component removes itself when the stage has no demo data or no type is active.
 * Otherwise, after the base class's start wait, Go flashes the label and Play hands each DemoData
 * to the hand in turn. Each step's completion callback calls Play again, until the list is used up
 * and isFinish is set. On game over, Update shows the caution text once and, for paid demos, opens
 * an apology LifeDialog created with a point value of 1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class DemoMgr : StageUser
{
	public enum Type
	{
		non,
		nomal,
		test,
		paid
	}

	/// <summary>
	/// nextSetType is a pending request written by Set and cleared when the next Start promotes it.
	/// type is the active mode read by IsDemo and stays set until Reset clears it.
	/// </summary>
	public static Type nextSetType = Type.non;
	public static Type type = Type.non;

	public System.Collections.Generic.List<DemoData> datas;
	public bool isFinish = false;

	[SerializeField]
	 private Text text;

	[SerializeField]
	private Text coutionText;

	[SerializeField]
	private DemoHand hand;

	private int count = 0;

    protected override void Start()
    {
        base.Start();
		if ( nextSetType != Type.non ) {
			type = nextSetType;
			nextSetType = Type.non;
		}

        if ( !hasDemo() || type == Type.non ) {
            Destroy(gameObject);
            Destroy(this);
        }else{
            coutionText.gameObject.SetActive(false);
            StartCoroutine(StartAfterGo(() => {
                Go();
            }));
        }
    }

    protected override void Update()
    {
        base.Update();
        
        if (StageScene.stageState == StageScene.StageState.gameOver && !coutionText.gameObject.GetActive()) {
			coutionText.gameObject.SetActive(true);
			if( type == Type.paid ) {
				StartCoroutine( DrinkPresent() );
			}
        }
    }

	public void Go () {
		StartCoroutine (UIUtil.Flash (text, 0.5f));
		datas = GameData.stage.demos;
		Play ();
	}

	/// <summary>
	/// Steps run strictly in sequence because the next one starts only from the hand's completion
	/// callback. count holds the index of the next step and is advanced after the step is handed
	/// over.
	/// </summary>
	public void Play() {
		if (count >= datas.Count) {
			isFinish = true;
			return;
		}

		DemoData data = datas [count];
		hand.Play (data, () => {
			Play();
		});
		count++;
	}

	private IEnumerator DrinkPresent() {
		yield return new WaitForSeconds (1.0f);

		int point = 1;
		LifeDialog dialog = LifeDialog.Create (point, "お詫び", "失敗してすみません。。\nドリンクをお返しします");
		dialog.window.rectTransform.sizeDelta = new Vector2 (800f, 700f);
		dialog.Open (1.0f);
	}

    public static bool hasDemo()
    {
        return GameData.stage != null && GameData.stage.demos != null && GameData.stage.demos.Count > 0;
    }

    /// <summary>
    /// With ignoreTest true, a test demo counts as no demo: type test returns false here but true
    /// without the flag.
    /// </summary>
    public static bool IsDemo (bool ignoreTest = false)
    {
		if (ignoreTest) {
			return type != Type.non && type != Type.test;
		}
		return type != Type.non;
    }

	public static void Set (Type type = Type.nomal) {
		nextSetType = type;
	}

	/// <summary>
	/// Clears only one of the two fields: the pending request when the flag is set, otherwise the
	/// active type.
	/// </summary>
	public static void Reset (bool isNextSetType = false) {
		if (isNextSetType) {
			nextSetType = Type.non;
		} else {
			type = Type.non;
		}
	}
}
