/*
 * Keeps the player's life count in PlayerPrefs under USER_LIFE, mirrored in the static lifeCount,
 * and refreshes every Life-tagged display after a change. Consume subtracts only when the result
 * stays at zero or above. Recovery adds up to MAX_LIFE_SIZE and returns the amount actually added.
 * RandomRecovery chooses the amount from the POINTS cycle using a saved open counter. Awake loads
 * the count and keeps a single persistent instance per tag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LifeMgr : MonoBehaviour
{
	public const string TAG = "LifeMgr";

	public const int START_LIFE_SIZE = 10;
	public const int MAX_LIFE_SIZE = 99;
	/// <summary>
	/// RandomRecovery cycles through this table in order, wrapping after the eleventh entry.
	/// </summary>
	public static readonly int[] POINTS = { 5, 3, 5, 4, 5, 3, 5, 4, 5, 4, 4 };
	public static int lifeCount = 0;
    
    void Awake()
    {
		lifeCount = PlayerPrefs.GetInt ("USER_LIFE", 0);

        // lifeCount is reloaded before the duplicate check, so even an instance that destroys
        // itself refreshes it.
        GameObject[] gos = GameObject.FindGameObjectsWithTag(TAG);
        if(gos.Length > 1){
            Destroy(this.gameObject);
        }else{
            DontDestroyOnLoad(this);
        }
    }

    void Update () {
	}

    // ライフの表示を更新
    public static void SetFromFind () {
        GameObject[] lifeNumbers = GameObject.FindGameObjectsWithTag("Life");
        if (lifeNumbers != null && lifeNumbers.Length > 0) {
            foreach (GameObject lifeNumber in lifeNumbers) {
                Life life = lifeNumber.GetComponent<Life>();
                if (life != null) {
                    life.Refresh (true);
                }
            }
        }
    }

    // ライフ消費(1以上)
    public static bool Consume (int consumePoint = 1) {
        // Reads the stored value, not lifeCount. With 1 life, Consume() leaves 0 and returns true.
        // With 0 lives the result would be -1, so nothing changes and it returns false.
        int currentCount = PlayerPrefs.GetInt ("USER_LIFE", 0);
        int resultCount = currentCount - consumePoint;
        if (resultCount >= 0) {
            PlayerPrefs.SetInt ("USER_LIFE", resultCount);
            lifeCount = resultCount;
            SetFromFind ();
            return true;
        }
        return false;
    }

    // 回復を実行し、正解取得されたポイントを返す
    public static int Recovery(int recoveryCount = 1, bool isRefresh = true)
    {
        // For example, lifeCount 97 plus 5 clamps to 99 and returns 2. At 99 or more nothing is
        // written and 0 is returned.
        if (lifeCount < MAX_LIFE_SIZE) {
            int resultCount = Mathf.Clamp(lifeCount + recoveryCount, 0, MAX_LIFE_SIZE);
            PlayerPrefs.SetInt ("USER_LIFE", resultCount);

			int realRecoveryPoint = resultCount - lifeCount;
            lifeCount = resultCount;
            if (isRefresh) {
                SetFromFind ();
            }
			return realRecoveryPoint;
        }
		return 0;
    }

	public static MovieDialog OpenMovieDialog(MonoBehaviour mono = null, UnityEngine.Events.UnityAction pointFinishCallback = null, UnityAction skipCallback = null, bool isBonus = false) {
		// Wrapping the callback lets a null pointFinishCallback pass safely.
		return MovieDialog.Create (() => {
			if (pointFinishCallback != null) {
				pointFinishCallback ();
			}
		}, skipCallback, isBonus);
	}

	/// <summary>
	/// ポイントを選出して付与する
	/// </summary>
	/// <returns>付与したポイント</returns>
	public static int RandomRecovery(bool isRefresh = true, bool isRecovery = true, int addIndex = 0) {
		int openCount = PlayerPrefs.GetInt ("PRESENT_BOX_OPEN_COUNT", 0);
		PlayerPrefs.SetInt ("PRESENT_BOX_OPEN_COUNT", openCount + 1);

		// The counter advances even when isRecovery is false. Example: openCount 12 and addIndex 0
		// give index 12 % 11 = 1, which is 3 points.
		int index = (openCount + addIndex) % POINTS.Length;
		int point = POINTS [index];
		if (isRecovery) {
			Recovery (point, isRefresh);
		}
		return point;
	}
}
