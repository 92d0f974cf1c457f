/*
 * Watches the enemies held in creator.objs every frame. Once deathCount reaches the list's count,
 * it clears the list and reports the "enemy" mission as cleared. It also shows the warning
 * background while any enemy's ParticleScaleChanger has its warning flag set. The two booleans
 * make the background call only on a change.
 */
using UnityEngine;

public class EnemyMgr : StageUser
{

    public EnemyPhotonCreator creator;

    private bool isWarningShown;
    private bool isWarningHidden = true;

	public int deathCount = 0;


    protected override void Awake () {
        base.Awake ();
    }

    protected override void Start()
    {
        base.Start();
    }

	protected override void Update() 
    {
        base.Update();

		// For example, with 3 enemies this fires when deathCount reaches 3. Annihilation empties
		// the list, so the Count > 0 test stops it from firing again.
		if (creator.objs != null && creator.objs.Count > 0 && creator.objs.Count <= deathCount) {
			Annihilation ();
		}

        bool warningFlag = checkWarning();
        // isWarningShown and isWarningHidden are always flipped together, so DisplayWarningBG runs
        // once per transition, not every frame.
        if (warningFlag && isWarningHidden) {
            stageScene.bgMgr.DisplayWarningBG(true);
            isWarningShown = true;
            isWarningHidden = false;
        }else if(!warningFlag && isWarningShown){
            isWarningShown = false;
            isWarningHidden = true;
            stageScene.bgMgr.DisplayWarningBG(false);
        }
	}

	private void Annihilation() {
		creator.objs.Clear ();
		stageScene.MissionClear ("enemy");
	}

    private bool checkWarning()
    {
        for(int i = 0; i < creator.objs.Count; i++){
            if(creator.objs[i] != null){
                ParticleScaleChanger psc = creator.objs[i].GetComponentInChildren<ParticleScaleChanger>();
                if(psc != null && psc.warningFlag)
                    return true;
            }
        }
        return false;
    }
}
