/*
 * Shows the remaining cube count as "shown/total", where the target is the total minus the
 * player's cubeCount. Util.Gradually moves the shown value toward it each fixed step.
 */
using UnityEngine.UI;

public class CubeCountScript : StageUser{

	Text text;
	int beforeCount;

	protected override void Start()
	{
		base.Start();

		text = GetComponent<Text> ();
		text.text = "0";
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		//無駄な更新を減らす.
		int count = stageScene.cubeMgr.creator.total - StageScene.selfPlayer.cubeCount;
		if (beforeCount != count) {
			CountUpdate (beforeCount, count);
		}
	}

	void CountUpdate(int before, int after)
	{
		beforeCount = Util.Gradually (before, after);

		text.text = beforeCount.ToString () + "/" + stageScene.cubeMgr.creator.total;
	}
}
