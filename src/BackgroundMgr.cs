/*
 * Loads the stage background texture from Resources according to the current stage type and
 * number, and drives the overlay images layered on it. Start picks a folder and falls back to bg_1
 * when the numbered texture is missing. It also hides the filter, clear and flash layers.
 * ChangeMosaic passes a level to TextureEditor.Gradient in a coroutine, and Finish calls it with
 * rate 100. FadeIn and StartFlash tween a 0..1 value into SetValue, which writes that value as
 * alpha while filterColor supplies the RGB. StartFlash keeps looping through CompleteHandler until
 * StopFlash stops the object's tweens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BackgroundMgr : StageUser
{

    [SerializeField]
	private RawImage background;
    [SerializeField]
    private Image warningBG;
    [SerializeField]
    private Image filter;
    [SerializeField]
    private Image flash;
    [SerializeField]
    private Image clearImage;
    [SerializeField]
    private Image clearFilter;


    private Texture texture;
	private Material material;
    private Color filterColor;
    
    [HideInInspector]
    public float degreeLevel;
    [HideInInspector]
    public int dirSize;
    [HideInInspector]
    public bool isFinish;

    string BG_PATH = "Textures/Background";

    // Use this for initialization
    protected override void Start ()
    {

        base.Start ();

        degreeLevel = 0;
		isFinish = false;

		// Any type not listed in the switch, such as "single", uses this default folder.
		string path = "/nomal";
		if (GameData.stage != null && GameData.stage.type != null)
		{
			switch (GameData.stage.type)
			{
				case "animal":
                case "secret":
                case "cosplay":
                case "gravure":
                case "multi_gravure":
                    path = "/" + GameData.stage.type;
                    break;
            }
        }
        path = BG_PATH + path;


        int stageIndex = 1;
        if(GameData.stage != null)
        {
            stageIndex = GameData.stage.number;
        }
        // For example, type "animal" with number 3 loads "Textures/Background/animal/bg_3".
        texture = (Texture)Resources.Load( path + "/bg_" + stageIndex, typeof(Texture));
        if (texture == null)
        {
            texture = (Texture)Resources.Load(path + "/bg_1", typeof(Texture));
        }
        // On mosaic stages the texture is still kept in the field, because ChangeMosaic later
        // passes it to TextureEditor.Gradient, but the RawImage is not assigned here.
        if (!GameData.isMosaicStage())
        {
            background.texture = texture;
        }

        // Keeps the inspector colour so that SetValue can reuse its RGB under a tweened alpha.
        filterColor = filter.color;
        filter.color = new Color(filterColor.r, filterColor.g, filterColor.b, 0);
        clearImage.color = new Color(clearImage.color.r, clearImage.color.g, clearImage.color.b, 0);
        clearFilter.color = new Color(clearFilter.color.r, clearFilter.color.g, clearFilter.color.b, 0);
        flash.enabled = false;
        clearImage.enabled = false;
        clearFilter.enabled = false;
    }


	/// <summary>
	/// The level is 100 - rate, so rate 0 gives 100 with isDivide forced off, and rate 100 gives 0.
	/// When the level equals degreeLevel, no coroutine starts and the method returns false. Because
	/// Start sets degreeLevel to 0, ChangeMosaic(100) right after Start returns false.
	/// </summary>
	public bool ChangeMosaic(float rate = 0 ,bool isDivide = true)
    {
        if (rate == 0) { isDivide = false; }
        float level = 100 - rate;
        if(degreeLevel == level) { return false; }
        degreeLevel = level;

        StartCoroutine(TextureEditor.Gradient(background, texture, (int)level, isDivide));
        return true;
    }

    public void SetMaterial(Material mat)
    {
        background.material = mat;
    }

    public void Finish()
    {
        // The material is cleared and MainCanvas deactivated only when the level actually changed,
        // so a repeat call does nothing.
        if (ChangeMosaic(100))
        {
            SetMaterial(null);
            GameObject.Find("MainCanvas").SetActive(false);
        }
    }

    public void DisplayWarningBG(bool enable)
    {
        if(warningBG != null) {
            if (enable)
            {
                StartCoroutine(feidIn(warningBG, 0.2f));
            }
            else
            {
                StartCoroutine(feidOut(warningBG, 0.2f));
            }
        }
    }


    /// <summary>
    /// Fades alpha over 30 equal waits of time/30 each (0.2 s gives about 6.7 ms per step). The
    /// last value written is 1/30, and then the image is disabled.
    /// </summary>
    IEnumerator feidOut(Image image,float time)
    {
        var roop = 30;
        var color = image.color;
        for (int i = 0; i < roop; ++i)
        {
            color.a = 1 - (1.0f / roop * i);
            image.color = color;
            yield return new WaitForSeconds(time / roop);
        }
        image.enabled = false;
    }

    /// <summary>
    /// The image is enabled at alpha 0 before the loop. The loop's last step writes 29/30.
    /// </summary>
    IEnumerator feidIn(Image image, float time)
    {
        var color = image.color;
        color.a = 0;
        image.color = color;
        image.enabled = true;

        var roop = 30;
        for (int i = 0; i < roop; ++i)
        {
            color.a = 1.0f / roop * i;
            image.color = color;
            yield return new WaitForSeconds(time / roop);
        }
    }

    public void FadeIn(bool isClear = true)
    {
        // The fill colour is switched to black before the one-second tween drives SetValue.
        filterColor = MyColor.Code("#000000");
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
            "to", 1f,
            "time", 1f,
            "onupdate", "SetValue"));

        // Clear mode swaps the filter for clearImage. Demos show clearFilter, and other runs show
        // the flash with its rotation event.
        if (isClear)
        {
            filter.enabled = false;
            clearImage.enabled = true;
            if (DemoMgr.IsDemo())
            {
                clearFilter.enabled = true;
            }
            else
            {
                flash.enabled = true;
                iTweenEvent.GetEvent(flash.gameObject, "FlashRotate").Play();
            }
        }
    }

    /// <summary>
    /// iTween calls this by name through "onupdate". In demo mode clearFilter gets only 60% of the
    /// alpha, for example 0.6 when the tween is at 1.
    /// </summary>
    private void SetValue(float alpha)
    {
        filter.color = new Color(filterColor.r, filterColor.g, filterColor.b, alpha);
        clearImage.color = new Color(clearImage.color.r, clearImage.color.g, clearImage.color.b, alpha);
        if (DemoMgr.IsDemo())
        {
            clearFilter.color = new Color(clearFilter.color.r, clearFilter.color.g, clearFilter.color.b, alpha * 0.6f);
        }
    }

    public void StartFlash(bool isOn , Color color = default(Color))
    {
        // default(Color) is transparent black, so passing that value keeps the previous
        // filterColor.
        if(color != default(Color))
        {
            filterColor = color;
        }

        if (isOn)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
               "to", 1f,
               "time", 0.5f,
               "onupdate", "SetValue",
               "oncomplete", "CompleteHandler",
               "oncompleteparams", "FlashOn",
               "oncompletetarget", gameObject));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
               "to", 0f,
               "time", 0.5f,
               "onupdate", "SetValue",
               "oncomplete", "CompleteHandler",
               "oncompleteparams", "FlashOff",
               "oncompletetarget", gameObject));
        }
    }

    public void StopFlash()
    {
        iTween.Stop(gameObject);
    }

    /// <summary>
    /// Invoked through "oncomplete". Each finished half restarts the opposite half, so the flash
    /// ping-pongs every 0.5 s.
    /// </summary>
    private void CompleteHandler(string message)
    {
        switch (message)
        {
            case "FlashOn":
                StartFlash(false);
                break;
            case "FlashOff":
                StartFlash(true);
                break;
        }
    }
    
    

}
