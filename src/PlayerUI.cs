/*
 * Binds one player's data to its on-screen name, colour and share gauge, and decides the round
 * when that player's share reaches half. Start sets up the display. Each physics step, FixedUpdate
 * then recomputes rate from cubeCount against the total cube count and refreshes the percentage
 * text and the gauge.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : StageUser
{
	public PlayerData data = new PlayerData();
	public Material material;
	[HideInInspector]
	public int cubeCount = 0;
	[HideInInspector]
	public float rate = 0;
	[HideInInspector]
	public int toDefeatEnemies = 0;
	
	public GameObject turnPanelObj;
	
    [SerializeField]
	private Text nameText;

    [SerializeField]
	private Text rateText;

    [SerializeField]
    private Image guage;

    [SerializeField]
    private GameObject winObj;

	public PlayerUI ( PlayerData data ) { this.data = data; }
	
	protected override void Start () 
	{
		cubeCount = 0;
		if ( data != null ) 
		{
			nameText.text = data.name;
            if (GameData.appData != null)
            {
                // The first saved player shows winObj when RoundData.win is 1. Any other player
                // shows it when RoundData.lose is 1.
                if (data.id == GameData.appData.players[0].id)
                {
                    if (RoundData.win == 1)
                    {
                        winObj.SetActive(true);
                    }
                    else
                    {
                        winObj.SetActive(false);
                    }
                }
                else
                {
                    if (RoundData.lose == 1)
                    {
                        winObj.SetActive(true);
                    }
                    else
                    {
                        winObj.SetActive(false);
                    }
                }
            }
            material.color = MyColor.Code(data.color);
		}
		else 
		{
			// Without data, a default record is created and material keeps its existing colour,
			// which the name label and gauge then copy.
			data = new PlayerData( 1, "You", 0, 0, 0 );
		}
        nameText.color = material.color;
        guage.color    = material.color;
	}
	
	protected override void FixedUpdate () 
	{
		CheckRate();

		rateText.text = Util.MathfRoundToFloat( rate ) + "%";
        // rate is a percentage, so 25 fills a quarter of the gauge.
        guage.fillAmount = rate / 100;
	}

    public bool CheckRate()
    {
        rate = Util.Rate(cubeCount, stageScene.cubeMgr.creator.total);

        // The play-state check limits this to a running round. Reaching 50 makes the local player
        // win, or lose if another player reached it. The method returns false once it has changed
        // the state.
        if (50f <= rate && StageScene.stageState == StageScene.StageState.play)
        {
            if (this == StageScene.selfPlayer)
            {
                stageScene.ChangeStageState(StageScene.StageState.roundWin);
            }
            else
            {
                stageScene.ChangeStageState(StageScene.StageState.roundLose);
            }
            
            return false;
        }

        return true;
    }

}
