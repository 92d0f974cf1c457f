/*
 * Shows the player's cube share of the total with two decimals and a "%" sign. Util.Gradually
 * moves the value toward its target each fixed step.
 */
using UnityEngine.UI;

public class CubeRateScript : StageUser{

	Text text;
	int beforeCount;

	protected override void Start()
	{
		base.Start();

		text = GetComponent<Text> ();
		text.text = "0.00%";
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		//毎フレーム更新.
		if (
			StageScene.stageState == StageScene.StageState.play ||
			//画面揺れ対策.
			( StageScene.stageState == StageScene.StageState.clear && beforeCount > 0 )
		) 
		{
			//無駄な更新を減らす.
			int count = StageScene.selfPlayer.cubeCount;
			if (beforeCount != count) {
				CountUpdate (beforeCount, count);
			}
		}
	}

	void CountUpdate(int before, int after)
	{
		beforeCount = Util.Gradually (before, after);

		text.text = Util.Rate(beforeCount, stageScene.cubeMgr.creator.total).ToString ("f2") + "%";
	}
}
