/*
 * Once the stage is cleared, moves the main camera to the last character placed on stage and,
 * outside demo mode, opens a share dialog about it. OnStage records each staged object's index in
 * creator.objs. MoveCamera waits for the clear state, reads the last recorded index and tweens the
 * camera rig there. After MoveCamera sets lastObj, Update turns the camera toward it every frame.
 */
using LitJson;
using SmartLocalization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;


public class CharactorMgr : CubeUser
{

    public CharactorCreator creator;
    /// <summary>
    /// Indices into creator.objs, in the order OnStage received the objects. Calling OnStage again
    /// for the same object adds its index again.
    /// </summary>
    public List<int> onStageOrder = new List<int>();
    GameObject lastObj;
    /// <summary>
    /// Token of lastObj, set by MoveCamera. Update reads it to raise the look target for the
    /// Giraffe model.
    /// </summary>
    CharactorToken token;



    protected override void Start()
    {
        base.Start();
        if (GameData.stage == null || GameData.stage.charactors.Count == 0)
        {
            // Destroying the component also stops the coroutine started below, so a stage without
            // characters gets no camera move.
            Destroy(this);
        }

        StartCoroutine(MoveCamera());


    }


    protected override void Update()
    {
        base.Update();
        if (lastObj != null)
        {


            //カメラ回転
            Vector3 lookAtPos = lastObj.transform.position;
            if (token != null && token.data.model.Equals("Giraffe"))
            {
                lookAtPos += new Vector3(0, 1, 0);
            }
            // Each frame turns by deltaTime*5 of the remaining angle. At 60 fps that is about
            // 0.083, so the camera eases toward the target instead of snapping.
            Quaternion cameraRotate = Quaternion.Slerp(
                Camera.main.gameObject.transform.rotation,
                Quaternion.LookRotation(lookAtPos - Camera.main.gameObject.transform.position),
                Time.deltaTime * 5);

            if (Camera.main.gameObject.transform.rotation != cameraRotate)
            {
                Camera.main.gameObject.transform.rotation = cameraRotate;

            }
        }
    }


    /// <summary>
    /// カメラが最後に置かれた動物に近づく
    /// </summary>
    public IEnumerator MoveCamera()
    {

        //ステージクリアになるまで繰り返し
        while (StageScene.stageState != StageScene.StageState.clear)
        {
            yield return new WaitForSeconds(0.4f);
        }
        // Stops any tweens on this object before the new camera tweens start.
        iTween.Stop(gameObject);


        // Uses the last index OnStage recorded, so at least one OnStage call must come before the
        // clear.
        lastObj = creator.objs[onStageOrder[onStageOrder.Count - 1]];



        // Local z distance of the camera: 7 by default, 12 for Elephant and 10 for Giraffe.
        float posZ = 7.0f;
        //報奨動物に近づく

        token = lastObj.GetComponent<CharactorToken>();
        if (token != null)
        {

            switch (token.data.model)
            {
                case "Elephant":
                    posZ = 12;
                    break;
                case "Giraffe":
                    posZ = 10;
                    break;
            }
        }
        GameObject cameraParent = Camera.main.gameObject.transform.parent.gameObject;
        // Reparents the camera rig under the object's parent and keeps its world position, so the
        // tween below works in that parent's local space. The rig then slides to x 0, z 0 at the
        // object's local height.
        cameraParent.transform.SetParent(lastObj.transform.parent.transform, true);
        iTween.MoveTo(cameraParent,
            iTween.Hash("position",
            new Vector3(0,
            lastObj.transform.localPosition.y,
            0),
            "time", 1.5f,
            "isLocal", true)
             );

        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash(
            "y", -2,
            "z", posZ,
            "time", 1.5f,
            "isLocal", true)
            );

        if (!DemoMgr.IsDemo(false))
        {

            // Waits just past the 1.5 second tweens, then until no object tagged Dialog remains.
            yield return new WaitForSeconds(1.6f);

            while (GameObject.FindGameObjectWithTag("Dialog") != null)
            {
                yield return new WaitForSeconds(0.2f);
            }
            // GetInt returns 0 when the key is absent, so the dialog opens only once this key has
            // been stored as 2.
            if (PlayerPrefs.GetInt("AREA_RELEASE_" + 2) == 2)
            {
                GameObject obj = GameObject.Find("Mamechishiki");
                string charaName = "動物";
                // charaName keeps the generic label unless both the Mamechishiki object and the
                // token exist.
                if (obj != null && token != null)
                {
                    Mamechishiki mame = obj.GetComponent<Mamechishiki>();
                    mame.Show(token.data.model);
                    charaName = Const.ANIMAL_NAMES[token.data.model];
                }
                ShareDialog shareDialog = ShareDialog.Create(ShareDialog.Type.Nomal, null, new GameObject[]{
		  GameObject.Find("StageClear"),
		  GameObject.Find("NextButton"),
		  GameObject.Find("BonusDialog")
		},"", null);
                shareDialog.SetUI(Const.MISSION_NAMES[GameData.stage.mission] + "成功",
                    "キューブドロップで" + GameData.StageName + "ステージをクリア！" + charaName + "をゲットしました！");
                // Closing the dialog leaves the stage.
                shareDialog.SetCloseButton(() => GameMgr.ExitStage(), true, "Home");

                shareDialog.Open(0.2f);
            }
        }


    }


    /// <summary>
    /// Compares by reference against every entry. An object listed more than once adds each of its
    /// indices, and an object not listed adds nothing.
    /// </summary>
    public void OnStage(GameObject obj)
    {
        for (int i = 0; i < creator.objs.Count; i++)
        {
            if (obj == creator.objs[i])
            {
                onStageOrder.Add(i);
            }
        }

    }




}
