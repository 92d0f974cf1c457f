/*
 * Static helpers that send ad requests to the AdfurikunUtility component on the scene object of
 * that name, and space out interstitials with counters kept in PlayerPrefs. Each call looks the
 * object up again. When the object is absent, the methods do nothing or return false.
 */
using UnityEngine;

public class AdMgr
{
	public static AdfurikunUtility GetUtility()
	{
		var go = GameObject.Find ("AdfurikunUtility");
		if (go != null) {
			return go.GetComponent<AdfurikunUtility> ();
		}
		return null;
	}

	/// <summary>
	/// Only a false isShow acts, by hiding the banner at index. A true isShow makes no call.
	/// </summary>
	public static void Banner( bool isShow, int index = 0 )
	{
		var aUtil = GetUtility ();
		if (aUtil != null) {
			if (!isShow) {
				aUtil.hideBannerAd (index);
			}
		}
	}

	public static void CustomSize( bool isShow, int index = 0 )
	{
		var aUtil = GetUtility ();
		if (aUtil != null) {
			if (isShow) {
				aUtil.showCustomSizeAd (index);
			} else {
				aUtil.hideCustomSizeAd (index);
			}
		}
	}

	public static void ShowInterstitial( GameObject sceneObj, int index = 0 )
	{
        if (DemoMgr.IsDemo())
        {
            return;
        }

		// The frequency is the number of calls skipped before an ad shows. The play count lowers
		// it to 2 above 25 plays, to 1 above 50 and to 0 above 100, and each change is saved.
		var frequency = PlayerPrefs.GetInt ("INTERSTITIAL_FREQUENCY", 3 );
		var count = PlayerPrefs.GetInt ("GAME_PLAY_COUNT", 0);
		var showCount = PlayerPrefs.GetInt ("INTERSTITIAL_SHOW_COUNT", 0);

        if (count > 100 && frequency != 0) {
          frequency = 0;
          PlayerPrefs.SetInt("INTERSTITIAL_FREQUENCY", frequency);
        }
        else if (count > 50 && count <= 100 && frequency != 1) {
          frequency = 1;
          PlayerPrefs.SetInt("INTERSTITIAL_FREQUENCY", frequency);
        }
        else if (count > 25 && count <= 50 && frequency != 2) {
          frequency = 2;
          PlayerPrefs.SetInt("INTERSTITIAL_FREQUENCY", frequency);
        }

		// Example: with frequency 2 and showCount 0, the first two calls only raise the count to 1
		// and then 2. The third call shows the ad and resets the count to 0.
		if( frequency > showCount ) {
			PlayerPrefs.SetInt ("INTERSTITIAL_SHOW_COUNT", ++showCount );
			return;
		}

		var aUtil = GetUtility ();
		if (aUtil != null) {
			aUtil.showIntersAd ( sceneObj, index );
			PlayerPrefs.SetInt ("INTERSTITIAL_SHOW_COUNT", 0);
		}
	}

	/// <summary>
	/// Acts only on Android or iOS, where a non-null intersSrcObject is taken to mean an
	/// interstitial is open.
	/// </summary>
	public static bool CloseInters()
	{
		if (Util.IsAndroid () || Util.IsIOS ()) {
			var aUtil = GetUtility ();
			if (aUtil != null && aUtil.intersSrcObject != null) {
				aUtil.cancelIntersAd ();
                return true;
			}
		}

        return false;
	}

	public static bool CheckInters()
	{
		if (Util.IsAndroid () || Util.IsIOS ()) {
			var aUtil = GetUtility ();
			if (aUtil != null && aUtil.intersSrcObject != null) {
				return true;
			}
		}

		return false;
	}
}
