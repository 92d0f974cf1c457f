/*
 * Holds the game's audio on one persistent object tagged Sound, with AudioSources indexed by the
 * BGM and SE constants and four name-to-clip dictionaries loaded from Resources. Awake keeps only
 * one such object, loads the default clips and starts the music source. The public static methods
 * look the object up by tag on each call and do nothing when it is missing. Clip lookups try the
 * set loaded by setSounds first and then fall back to the default set, so a themed folder needs
 * only the clips it replaces. The mute choice is also stored in PlayerPrefs under the key BGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class SoundMgr : MonoBehaviour {

	//------------------------------------------------------------------------------
	// 定数定義.
	//------------------------------------------------------------------------------
	/**
	 * サウンドの名称.
	 */
	public const int   	 	 BGM   	 	 	 	 = 0;
	public const int   	 	 SE   	 	 	 	 	 = 1;

	/// <summary>
	/// These are keys for the clip dictionaries. The dictionaries are keyed by clip.name, so each
	/// key must equal an AudioClip asset name.
	/// </summary>
	public const string   	 BGM_OUTGAME   	 	 = "bgm_outgame";
	public const string   	 BGM_INGAME_SINGLE   = "bgm_ingame_single";
	public const string   	 BGM_INGAME_MULTI   = "bgm_ingame_multi";
	public const string      BGM_INGAME_AORI     = "bgm_ingame_aori";
	public const string      BGM_SIREN1          = "bgm_siren1";
	public const string      BGM_SIREN2          = "bgm_siren2";

	public const string   	 SE_SECT_BTN   	 	 = "SE_slct_btn";
	public const string      SE_SECT2_BTN        = "SE_slct2_btn";
	public const string      SE_BACK_BTN         = "SE_back_btn";
	public const string      SE_CUBE_TOUCH       = "SE_cube_touch";
	public const string   	 SE_CUBE_SELECT   	 = "SE_cube_select";
	public const string   	 SE_CUBE_BREAK   	 = "SE_cube_break";
    public const string      SE_CUBE_UNBROKEN    = "SE_cube_unbroken";
    public const string      SE_CLEAR_SINGLE     = "SE_clear_single";
    public const string      SE_WIN_MULTI        = "SE_win_multi";
    public const string      SE_LOSE_MULTI       = "SE_lose_multi";
    public const string      SE_GLASS_CLINKING   = "SE_glass_clinking";
    public const string      SE_BOX_MOVE         = "SE_box_move";
    public const string      SE_BOX_OPEN         = "SE_box_open";
    public const string      SE_TAP_TO_START     = "SE_tap_to_start";
    public const string      SE_STAGE_GO         = "SE_stage_go";
    public const string      SE_STAGE_CLEAR      = "SE_stage_clear";
    public const string      SE_STAGE_MISS       = "SE_stage_miss";
    public const string      SE_STAGE_GAMEOVER   = "SE_stage_gameover";
    public const string      SE_STAGE_RELOAD     = "SE_stage_reload";
    public const string      SE_ANIMAL           = "SE_animal_";
    public const string      SE_Fire_Flower      = "SE_fire_flower";

    // Hard Coding.
    private const int        PAUSE               = 0;
    private const int        UNPAUSE             = 1;

    /**
     * サウンド再生に使用するAudioSourceの配列
     */
    [SerializeField]
    public AudioSource[] mAudios;

	/// <summary>
	/// bgms and ses stay null until setSounds runs, and each setSounds call replaces them. bgms_def
	/// and ses_def are filled once in Awake from the default folders.
	/// </summary>
	public Dictionary<string, AudioClip> bgms;
	private Dictionary<string, AudioClip> bgms_def;
	public Dictionary<string, AudioClip> ses;
	public Dictionary<string, AudioClip> ses_def;

    /// <summary>
    /// missionSeString turns these member names into text, so renaming one changes the clip name it
    /// asks for.
    /// </summary>
    public enum SeType
    {
        start,
        fall
    }

    // Use this for initialization
    void Awake () 
    {
        // The search also finds this object itself. A copy arriving with a new scene therefore
        // sees two and destroys itself, while the first copy keeps playing.
        GameObject[] audioObjs = GameObject.FindGameObjectsWithTag ("Sound");

        if (audioObjs.Length > 1)
        {
            Destroy( gameObject );
        }
        else
        {
            setSoundsDef ();
            
            //先にBGMを読み込み
            mAudios[BGM].Play ();

            DontDestroyOnLoad(this);    
        }
    }


    /**
     * SEを設定
     */
    private void setSoundsDef()
    {
        // Dictionary.Add throws on a repeated key, so two clips with the same name in one folder
        // stop the load.
        AudioClip[] clips = Resources.LoadAll<AudioClip>("Sound/bgm/default");
        bgms_def = new Dictionary<string, AudioClip>();
        foreach (AudioClip clip in clips)
        {
            bgms_def.Add (clip.name, clip);
        }

        clips = Resources.LoadAll<AudioClip>("Sound/se/default");
        ses_def = new Dictionary<string, AudioClip>();
        foreach (AudioClip clip in clips)
        {
            ses_def.Add (clip.name, clip);
        }
    }

    /**
     * SEを設定
     */
    public static void setSounds(string fol = "default")
    {
        // With the default argument this reloads the default folders into bgms and ses. A folder
        // with no clips still replaces the dictionary with an empty one, and every lookup then
        // falls back to the default set.
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");

        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();

            AudioClip[] clips = Resources.LoadAll<AudioClip>("Sound/bgm/" + fol);
            if (clips != null)
            {
                soundMgr.bgms = new Dictionary<string, AudioClip>();
                foreach (AudioClip clip in clips)
                {
                    soundMgr.bgms.Add (clip.name, clip);
                }
            }

            clips = Resources.LoadAll<AudioClip>("Sound/se/" + fol);
            if (clips != null)
            {
                soundMgr.ses = new Dictionary<string, AudioClip>();
                foreach (AudioClip clip in clips)
                {
                    soundMgr.ses.Add (clip.name, clip);
                }
            }
        }
    }

    // 指定のbgm再生
    public static void changeSound(string bgm)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");

        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();

            AudioClip c;
            // The clip changes only when the name resolves. Otherwise the call logs and leaves the
            // current music playing.
            if (soundMgr.bgms != null && soundMgr.bgms.ContainsKey(bgm))
            {
                c = soundMgr.bgms[bgm];
            }
            else if (soundMgr.bgms_def != null && soundMgr.bgms_def.ContainsKey(bgm))
            {
                c = soundMgr.bgms_def[bgm];
            }
            else
            {
                Debug.Log("change bgm none");
                return;
            }

            // Stopping, swapping the clip and then playing makes the new track start from its
            // beginning.
            soundMgr.mAudios[BGM].Stop ();
            soundMgr.mAudios[BGM].clip = c;
            soundMgr.mAudios[BGM].Play ();

        }
    }

    //    /**
    //    * サウンド停止
    //    */
    public static void StopBGM()
    {
        StopSound (SoundMgr.BGM);
    }


    public static void StopSE()
    {
        StopSound (SoundMgr.SE);
    }

    /// <summary>
    /// sound is the slot index, BGM or SE. The call does nothing while bgms is still null.
    /// </summary>
    private static void StopSound(int sound)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();

            if (soundMgr.bgms != null && soundMgr.mAudios != null)
            {
                soundMgr.mAudios[sound].Stop();
            }
        }
    }


    /**
     * サウンド再生
     */
    public static void PlayBGM()
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            if (soundMgr.bgms != null && soundMgr.mAudios != null)
            {
                soundMgr.mAudios[BGM].Play ();
            }
        }
    }

    /**
     * PauseのON/OFF 
     */
    private static void audioPausePause(int pause)
    {
        // Only the music source is touched. Pause keeps the play position, so UnPause continues
        // from there, unlike StopBGM.
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            if (pause == SoundMgr.PAUSE)
            {
                soundMgr.mAudios [BGM].Pause ();
            } else
            {
                soundMgr.mAudios [BGM].UnPause ();
            }
        }
    }

    /**
     * サウンド停止
     */
    public static void audioPause()
    {
        audioPausePause( SoundMgr.PAUSE );
    }

    /**
     * サウンド停止
     */
    public static void audioUnPause()
    {
        audioPausePause( SoundMgr.UNPAUSE );
    }


    /**
     * サウンドのボリュームを変更する
     * @param vol
     */
    private static float ChangeVolume(float vol = 0)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            // Adds to the current volume rather than setting it. AudioSource clamps volume to
            // 0..1, so a +0.5 applied at 0.8 only adds 0.2; the change made is returned.
            float before = soundMgr.mAudios[BGM].volume;
            soundMgr.mAudios[BGM].volume += vol;
            return soundMgr.mAudios[BGM].volume - before;
        }
        // When there is no Sound object, 0 is returned and the later reversal in
        // ChangeVolumeLimitTime changes nothing.
        return 0;
    }
    
    /**
     * サウンドのボリュームを時間を制限して変更する
     * @param vol
     * @param time
     */
    public static IEnumerator ChangeVolumeLimitTime(float vol = 0, float time = 0)
    {
        // Raises the volume, waits, then reverses the change it made. The caller must run this
        // with StartCoroutine. If the object is destroyed mid-wait, the volume is never restored.
        vol = ChangeVolume(vol);
        yield return new WaitForSeconds(time);
        ChangeVolume(-vol);
    }

    
    /// <summary>
    /// This discards any change still pending from ChangeVolumeLimitTime. For example, +0.5 applied
    /// at 0.5 followed by a reset leaves 1, and the later −0.5 then lands at 0.5.
    /// </summary>
    public static void ResetVolume()
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            soundMgr.mAudios[BGM].volume = 1f;
        }
    }


   
    /// <summary>
    /// The clip length in seconds is returned so callers can wait for the sound; 0 means the name
    /// was found in neither set. PlayOneShot lets several effects overlap on the one SE source.
    /// </summary>
    public static float playSE(string se)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            if (soundMgr.ses != null && soundMgr.ses.ContainsKey(se))
            {
                soundMgr.mAudios [SoundMgr.SE].PlayOneShot (soundMgr.ses[se]);

                return soundMgr.ses[se].length;
            }
            else if (soundMgr.ses_def != null && soundMgr.ses_def.ContainsKey(se))
            {
                soundMgr.mAudios [SoundMgr.SE].PlayOneShot (soundMgr.ses_def[se]);
                
                return soundMgr.ses_def[se].length;
            }
        }
        return 0.0f;
    }


    /**
     * SEの再生(Wait付き)
     */
    public static IEnumerator playSEwithWait(string se, float time)
    {
        // Waits first, then plays, and drops the length that playSE returns. It must be run with
        // StartCoroutine.
        yield return new WaitForSeconds(time);
        playSE (se);
    }

	/**
	 * ミッションSEを再生する為のSE名を生成して返す
	 */
	public static string missionSeString(SoundMgr.SeType seType)
	{
		// Builds SE_<mission>_<model>_<seType>. For example, a target mission whose first
		// character is DogShiba, with SeType.start, gives SE_target_Dog_start. With no characters
		// the model part is empty: SE_target__start. Any other mission gets an empty string.
		if (GameData.stage != null &&
		    GameData.stage.mission.Equals ("target"))
		{
			string model = string.Empty;
			switch (GameData.stage.mission)
			{
			case "target":
				if (GameData.stage.charactors.Count > 0)
				{
					model = GameData.stage.charactors[0].model;

					// Both Shiba models collapse to Dog, so they share one set of sounds.
					if (new List<string>(){
					    "DogShiba",
					    "DogShibaBorn"
					}.Contains(model))
					{
						model = "Dog";
					}
				}
				break;
			}

			string str = "SE_" + GameData.stage.mission + "_" + model + "_" + seType.ToString ();

			Debug.Log (str);
			return str;
		}
		
		return string.Empty;
	}
    /**
     * サウンドのミュート
     */
    private static void muteSound(int sound, bool mute)
    {
        GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
        
        if (soundObj != null)
        {
            SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
            // Indexes other than BGM and SE are ignored.
            switch (sound)
            {
            case SoundMgr.BGM:
            case SoundMgr.SE:
                soundMgr.mAudios[sound].mute = mute;
                break;
            default:
                break;
            }
        }
    }

    /**
     * BGMのミュート
     */
    public static void muteBGM(bool mute)
    {
        muteSound (SoundMgr.BGM, mute);
    }


    /**
     * SEのミュート
     */
    public static void muteSE(bool mute)
    {
        muteSound (SoundMgr.SE, mute);
    }


    /**
     * 音声設定のPlayerPrefsを取得
     */
    public static bool IsSound()
    {
        // Any nonzero stored value gives true, and 1 is the value SwitchSoundMute writes when
        // muting. A missing key reads as 0.
        return PlayerPrefs.GetInt("BGM") == 0 ? false : true;
    }


    /**
     * 音声設定のPlayerPrefsを設定
     */
    public static void SwitchSoundMute(int i)
    {
        // The choice is stored first and then applied: 1 mutes both sources, and any other value
        // unmutes them.
        PlayerPrefs.SetInt("BGM", i);
        if (i == 1)
        {
            SoundMgr.muteBGM( true );
            SoundMgr.muteSE( true );
        }
        else
        {
            SoundMgr.muteBGM( false );
            SoundMgr.muteSE( false );
        }
    }

	/**
	 * ファイル名の音楽などの長さを返す
	 */
	public static float GetClipLength(string clip)
	{
		// The search order is bgms, bgms_def, ses, ses_def. A name found as both music and effect
		// therefore reports the music length, and an unknown name gives 0.
		float length = 0.0f;
		GameObject soundObj = GameObject.FindGameObjectWithTag ("Sound");
		
		if (soundObj != null)
		{
			SoundMgr soundMgr = soundObj.GetComponent<SoundMgr>();
			if (soundMgr.bgms != null && soundMgr.bgms.ContainsKey(clip))
			{
				length = soundMgr.bgms[clip].length;
			}
			else if (soundMgr.bgms_def != null && 
			                  soundMgr.bgms_def.ContainsKey(clip))
			{
				length = soundMgr.bgms_def[clip].length;
			}
			else if (soundMgr.ses != null && soundMgr.ses.ContainsKey(clip))
			{
				length = soundMgr.ses[clip].length;
			}else if (soundMgr.ses_def != null && 
			               soundMgr.ses_def.ContainsKey(clip))
			{
				length = soundMgr.ses_def[clip].length;
			}
		}

		return length;
	}
}
