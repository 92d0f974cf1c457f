/*
 * Once the stage is cleared and the last dropped content has landed, this code zooms the camera
 * onto it if it is a figure. Outside demo mode it then opens a share dialog. OutCube records each
 * object's index in creator.objs. MoveCamera reads the last recorded index, waits for landing and
 * moves the camera rig. While isRotate is set, Update keeps turning the camera toward the figure's
 * spine or its position.
 */
using LitJson;
using SmartLocalization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;


public class ContentMgr : CubeUser
{

    public ContentCreator creator;
    /// <summary>
    /// Indices into creator.objs, in the order OutCube received the objects. Repeated calls for one
    /// object add its index again.
    /// </summary>
    public List<int> outCubeOrder = new List<int>();
    GameObject lastObj;
    /// <summary>
    /// Set only for figures. Update turns the camera only while this is true.
    /// </summary>
    bool isRotate;

    protected override void Start()
    {
        base.Start();
        if (GameData.stage == null || GameData.stage.contents.Count == 0)
        {
            // Destroying the component also stops the coroutine started below, so a stage without
            // contents gets no camera move.
            Destroy(this);
        }
        StartCoroutine(MoveCamera());
    }

    protected override void Update()
    {
        base.Update();
        if (lastObj != null && isRotate)
        {
            Vector3 lookAtPos = Vector3.zero;
            // Prefers the Spine bone, reached one child level at a time through PelvisRoot and
            // Hips. If any link is missing, bone becomes null and the object's own position is
            // used.
            Transform bone = lastObj.transform.FindChild("PelvisRoot");
            if (bone != null)
            {
                bone = bone.gameObject.transform.FindChild("Hips");
                if (bone != null) bone = bone.gameObject.transform.FindChild("Spine");
            }
            if (bone != null)
            {

                lookAtPos = bone.gameObject.transform.position;
            }
            else
            {
                lookAtPos = lastObj.transform.position;
            }

            // Each frame turns by deltaTime*5 of the remaining angle, about 0.083 at 60 fps, so
            // the camera eases toward the target.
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
    /// カメラが移動してキャラクターにズームする
    /// </summary>
    public IEnumerator MoveCamera()
    {

        //ステージクリアになるまで繰り返し
        while (StageScene.stageState != StageScene.StageState.clear)
        {
            yield return new WaitForSeconds(0.4f);
        }

        // Uses the last index OutCube recorded, so at least one OutCube call must come before the
        // clear.
        lastObj = creator.objs[outCubeOrder[outCubeOrder.Count - 1]];

        Content lastContent = lastObj.GetComponent<Content>();

        if (lastContent != null)
        {
            // Polls every 0.2 seconds until the content reports it has landed. Objects without a
            // Content component skip this wait.
            while (!lastContent.isOnGround)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
        bool isFigure = false;
        // Matches substrings of the object's name. Any matching entry marks it a figure, and
        // non-figures get neither the camera move nor the dialog.
        foreach(string name in Const.FIGURE_NAMES)
        {
            if(lastObj.name.Contains(name))
            {
                isFigure = true;
            }
        }
        if (isFigure)
        {
            isRotate = true;
            

            GameObject cameraParent = Camera.main.gameObject.transform.parent.gameObject;

            // Keeps the rig's world position while reparenting, so the local tween below moves it
            // to x 0, z 0 at the figure's local height.
            cameraParent.transform.SetParent(lastObj.transform.parent.transform, true);


            float time = 1.5f;
            iTween.MoveTo(cameraParent,
                iTween.Hash("position",
                new Vector3(0,
                lastObj.transform.localPosition.y,
                0),
                "time", 1.5f,
                "isLocal", true)
                );


            // The camera ends at local y 0, z 8 and moves at constant speed over the same 1.5
            // seconds as the rig.
            iTween.MoveTo(Camera.main.gameObject,
                iTween.Hash(
                "y", 0,
                "z", 8,
                "time", time,
                "isLocal", true,
                "easeType",iTween.EaseType.linear)
                );

            if (!DemoMgr.IsDemo(false))
            {
                // Waits 2 seconds (the tween time plus 0.5), then until no object tagged Dialog
                // remains.
                yield return new WaitForSeconds(time + 0.5f);

                while (GameObject.FindGameObjectWithTag("Dialog") != null)
                {
                    yield return new WaitForSeconds(0.2f);
                }

                string charaName = string.Empty;
                ContentToken token = lastObj.GetComponent<ContentToken>();
                if (token != null)
                {
                    // Checks every key found in the model name. When several match, the last one
                    // enumerated wins; when none match, charaName stays empty.
                    foreach (string key in Const.CONTENT_NAMES.Keys)
                    {
                        if (token.data.model.Contains(key))
                        {
                            charaName = Const.CONTENT_NAMES[key];
                        }
                    }
                }

                ShareDialog shareDialog = ShareDialog.Create(ShareDialog.Type.Nomal, null, new GameObject[]{
		  GameObject.Find("StageClear"),
		  GameObject.Find("NextButton"),
		  GameObject.Find("BonusDialog")
		}, "", null);
                shareDialog.SetUI(Const.MISSION_NAMES[GameData.stage.mission] + "成功", string.Empty);
                // This call sets the final title and the message with the stage and content names.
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
    public void OutCube(GameObject obj)
    {
        for (int i = 0; i < creator.objs.Count; i++)
        {
            if (obj == creator.objs[i])
            {
                outCubeOrder.Add(i);
            }
        }

    }



}
