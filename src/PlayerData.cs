/// <summary>
/// Holds one player's record, stores it as JSON under the PlayerPrefs key USER, and formats it as a
/// score string and as a rank title chosen from the win count. GetData returns null when nothing
/// has been saved yet, so callers check before use.
/// </summary>
[System.Serializable]
public class PlayerData
{
	public int id;
	public string name;
	public int win;
	public int lose;
	public int point;
    public string color = "#FFFFFF";

    private readonly string[] TITLES = { "見習い", "十級", "九級", "八級", "七級", "六級", "五級", "四級", "三級", "二級", "一級", "初段", "二段", "三段", "四段", "名人"};

    private readonly int[] WINS = { 1, 3, 10, 15, 20, 30, 50, 100, 200, 500, 1000, 2000, 5000, 10000 };

    public PlayerData () { }
	
	public PlayerData ( int id, string name, int win = 0, int lose = 0, int point = 0 ) 
	{
		this.id = id;
		this.name = name;
		this.win = win;
		this.lose = lose;
		this.point = point;
	}

	public static PlayerData GetData () 
	{
		string JSON = UnityEngine.PlayerPrefs.GetString( "USER", string.Empty );
		if ( 0 < JSON.Length ) {
			return JsonMapper<PlayerData>.createModel( JSON );
		}
		return null;
	}

    public void Save()
    {
        UnityEngine.PlayerPrefs.SetString("USER", JsonMapper<PlayerData>.ToJson(this, true));
    }

	public string Score() 
	{
		return win + "勝" + lose + "敗";
	}

    public string Title()
    {
        // Returns the title paired with the first threshold above win. For example, 12 wins first
        // falls below 15 at index 3, giving TITLES[3]. Anything from 10000 wins up gives
        // TITLES[14].
        for (int i = 0; i < WINS.Length; i++)
        {
            if ( win < WINS[i] )
            {
                return TITLES[i];
            }
        }

        return TITLES[WINS.Length];
    }
}
