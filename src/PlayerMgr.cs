/*
 * Collects the PlayerUI components of the player objects during Awake and copies the saved player
 * list from GameData onto them by index. count is kept equal to the list size. The two Add methods
 * append to both lists together, so playerObjs and players stay aligned.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMgr : StageUser
{
	public List<GameObject> playerObjs;
	[HideInInspector]
	public List<PlayerUI> players;
	[HideInInspector]
	public int count = 0;
	
	protected void Init () {
		
		players = new List<PlayerUI>();
		
		foreach ( var playerObj in playerObjs ) 
		{
			PlayerUI player = playerObj.GetComponent<PlayerUI>();
			// Objects without a PlayerUI are skipped, so players can be shorter than playerObjs.
			if ( player != null ) {
				players.Add (player);
			}
		}
		
		// Player i receives appData.players[i], so the saved list must hold at least as many
		// entries as there are PlayerUI components.
		if ( GameData.appData != null && GameData.appData.players != null && 0 < GameData.appData.players.Count ) 
		{
			for ( int i = 0; i < players.Count; i++ ) {
				players[i].data = GameData.appData.players[i];
			}
		}
		
		count = players.Count;
	}
	
	protected override void Awake ()
	{
		base.Awake ();

		Init ();
	}
	
	protected override void Start () 
	{
		base.Start ();
	}
	
	protected override void Update ()
	{
		base.Update ();
		
	}

	public bool AddPlayerObj( GameObject playerObj )
	{
		PlayerUI player = playerObj.GetComponent<PlayerUI>();
		if ( player != null ) 
		{
			playerObjs.Add( playerObj );
			players.Add (player);
			count = players.Count;
		}
		else
		{
			return false;
		}
		
		return true;
	}

	public bool AddPlayer( PlayerUI player )
	{
		GameObject playerObj = player.gameObject;
		if ( playerObj != null) 
		{
			playerObjs.Add( playerObj );
			players.Add (player);
			count = players.Count;
		}
		else
		{
			return false;
		}
		
		return true;
	}
}
