using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class ZooMapScene : SceneBase
{
    [SerializeField]
    private RectTransform popUpViewRTF;
    [SerializeField]
    private RectTransform popUpViewOverlayRTF;
    [SerializeField]
    private RectTransform zooOptionAndShop;

    public GameObject parentObj;
    public GameObject mapObj;
    public GameObject mapListTypeObj;
    [SerializeField]
    private AnimalButton[] animalBtns;
    [SerializeField]
    private GameObject[] touchImages;
    [SerializeField]
    private GameObject[] hideObjs_AtTakePic;
    [SerializeField]
    private GameObject[] drinkImgAndTextObjs;
    [SerializeField]
    private Text modelNameText;
    [SerializeField]
    private Mamechishiki mamechishiki;
    [SerializeField]
    private Canvas canvasOverlay;

    public List<GameObject> objs = new List<GameObject>();

    private List<BallData> ballDatas = new List<BallData>();
    private List<ContentData> contentDatas = new List<ContentData>();
    private List<CharactorData> charactorDatas = new List<CharactorData>();
    //  モデルが回転するかどうか
    private bool isCanRotateModel = true;
    //  モデルを表示してるか
    private bool isShowModel = false;
    //  ショップを表示するかどうか
    private bool isShowShop = false;
    //  今表示しているモデル
    private GameObject showObj = null;

    //  リリースしてるマップの数
    private int releasedMapCount;

    //  キャプチャ後のダイアログ
    private ShareDialog shareDialog;

    //  拡大可能
    public bool canZoom = false;
    //  拡大できる値（大きい方）
    public float zoomLimitMin = 4.0f;
    //  拡大できる値（小さい方）
    public float zoomLimitMax = 4.0f;
    //  マップのタイプ
    public MapType mapShowType;
    //  ダブルタッチ
    DoubleTouch doubleTouch = new DoubleTouch();
    private Vector3 cameraPos = Vector3.zero;

    [SerializeField, Space(10)]
    private GameObject CameraButtonObj;
    [SerializeField]
    private GameObject[] ShopButtonObjs;

    public string mapType = "";

    protected override void Start()
    {
        base.Start();

        CameraButtonObj.SetActive(GameData.isDev);
        foreach (GameObject obj in ShopButtonObjs)
        {
            obj.SetActive(GameData.isDev);
        }

        //  保存用データの取得
        if (!PlayerPrefs.HasKey("ZOOMAP_RELEASE_TYPE"))
        {
            mapShowType = MapType.list;
        }
        else
        {
            string releaseData = PlayerPrefs.GetString("ZOOMAP_RELEASE_TYPE");
            string[] divideString = releaseData.Split(',');

            releasedMapCount = int.Parse(divideString[0]);

            switch (divideString[1])
            {
                case "list":
                    mapShowType = MapType.list;
                    break;
                case "zoo":
                    mapShowType = MapType.zoo;
                    break;
                case "gorgeous":
                    mapShowType = MapType.gorgeous;
                    break;
                default:
                    mapShowType = MapType.list;
                    break;
            }
        }

        mapType = "target";

        popUpViewRTF.localScale = Vector3.zero;
        popUpViewOverlayRTF.localScale = Vector3.zero;
        zooOptionAndShop.localScale = Vector3.zero;

        SetMapType();

        if (!SaveData.CheckFlag("FIRST_OPEN_ZOOMAP"))
        {
            PlayerPrefs.SetInt("FIRST_OPEN_ZOOMAP", 1);

            switch (mapShowType)
            {
                case MapType.zoo:
                    touchImages[0].SetActive(true);
                    touchImages[0].GetComponent<RectTransform>().DOLocalMoveY(-40, .5f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    break;
                case MapType.list:
                    touchImages[1].SetActive(true);
                    touchImages[1].GetComponent<RectTransform>().DOLocalMoveY(-40, .5f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    break;
            }
        }

        modelNameText.text = "";

        parentObj.SetActive(false);
        StartCoroutine(CreateModels(mapType));
    }

    protected override void Update()
    {
        base.Update();

        if (isShowModel)
        {
            AppUtil.DeviceBackButton(delegate
            {
                StartCoroutine(CloseModel());
            });
        }
        else if (isShowShop)
        {
            AppUtil.DeviceBackButton(delegate
            {
                OnClickButton("ShopClose");
            });
        }
        else
        {
            AppUtil.DeviceBackButton(delegate
            {
                ExitZooMapScene();
            });
        }

        //  マップの状態がリストじゃなければ、ダブルタップ可能
        if (mapShowType != MapType.list)
        {
            if (MyTouch.IsDoubleTouch())
            {
                if (isShowModel)
                {
                    doubleTouch.Set();

                    if (doubleTouch.Begin(1))
                    {
                        RotateModelHandMotion();
                    }
                    else if (doubleTouch.Move(1))
                    {
                        if (canZoom)
                        {
                            MoveCamera();
                        }
                        RotateModelHandMotion();
                    }
                }
            }
        }
    }

    //  Clickイベントを処理する関数
    public void OnClickButton(string type)
    {
        switch (type)
        {
            case "CloseAnimal":
                {
                    StartCoroutine(CloseModel());
                }
                break;
            case "BackModel":
                {
                    if (objs.Count > 0)
                    {
                        int index = 0;
                        for (int i = 0; i < objs.Count; i++)
                        {
                            if (showObj.Equals(objs[i]))
                            {
                                index = i + 1;
                            }
                        }

                        if (index >= objs.Count)
                        {
                            index = 0;
                        }

                        ShowModel(objs[index].name, true);
                    }
                }
                break;
            case "NextModel":
                {
                    if (objs.Count > 0)
                    {
                        int index = objs.Count - 1;
                        for (int i = index; i >= 0; i--)
                        {
                            if (showObj.Equals(objs[i]))
                            {
                                index = i - 1;
                            }
                        }

                        if (index < 0)
                        {
                            index = objs.Count - 1;
                        }

                        ShowModel(objs[index].name, true);
                    }
                }
                break;
            case "Capture":
                {
                    SoundMgr.playSE("SE_slct_btn");

                    CaptureScreenshot();
                }
                break;
            case "ShopOpen":
                {
                    SoundMgr.playSE("SE_slct_btn");

                    SetShopUI();

                    zooOptionAndShop.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack);

                    isShowShop = true;
                }
                break;
            case "ShopClose":
                {
                    SoundMgr.playSE("SE_back_btn");

                    zooOptionAndShop.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack);

                    isShowShop = false;
                }
                break;
            case "ChangeListType":
                {
                    ChangeMap(0);
                }
                break;
            case "ChangeZooType":
                {
                    CheckPurchaseInfomation(1);
                }
                break;
            case "ChangeGorgeous":
                {
                    if (releasedMapCount < 1)
                    {
                        Toast.Create("You have to buy Zoo!").Show();
                    }
                    else
                    {
                        CheckPurchaseInfomation(2);
                    }
                }
                break;
            default:
                break;
        }
    }

    //  動物モデルを開く
    public void OpenModelBtn(string name)
    {
        SoundMgr.playSE("SE_slct_btn");

        StartCoroutine(OpenModel(name));

        for (int i = 0; i < touchImages.Length; i++)
        {
            if (touchImages[i].GetActive())
            {
                touchImages[i].SetActive(false);
            }
        }
    }

    //  動物モデルを開く
    private IEnumerator OpenModel(string name)
    {
        modelNameText.text = "";
        popUpViewRTF.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack);
        popUpViewOverlayRTF.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.5f);

        parentObj.SetActive(true);

        ShowModel(name, false);
    }

    //  今選択されてるモデルを表示
    private void ShowModel(string name, bool animation = false)
    {
        foreach (GameObject obj in objs)
        {
            if (name.Equals(obj.name))
            {
                showObj = obj;

                float duration = 0.5f;

                //  モデレの位置移動
                if (animation)
                {
                    parentObj.transform.DOLocalMove(showObj.transform.localPosition, duration).SetEase(Ease.Linear);
                }
                else
                {
                    parentObj.transform.localPosition = showObj.transform.localPosition;
                }

                string name_ja = "";
                switch (mapType)
                {
                    case "target":
                        {
                            Camera.main.transform.localPosition = new Vector3(0, -0.5f, -30);

                            switch (obj.name)
                            {
                                case "Elephant":
                                    Camera.main.transform.DOLocalMoveY(-1.0f, duration).SetEase(Ease.Linear);
                                    Camera.main.transform.DOLocalMoveZ(-22, duration).SetEase(Ease.Linear);
                                    break;
                                case "Giraffe":
                                    Camera.main.transform.DOLocalMoveY(0.0f, duration).SetEase(Ease.Linear);
                                    Camera.main.transform.DOLocalMoveZ(-10, duration).SetEase(Ease.Linear);
                                    break;
                                case "Lion":
                                    Camera.main.transform.DOLocalMoveZ(-9, duration).SetEase(Ease.Linear);
                                    break;
                                case "Flamingo":
                                    Camera.main.transform.DOLocalMoveZ(-8, duration).SetEase(Ease.Linear);
                                    break;
                                case "Penguin":
                                    Camera.main.transform.DOLocalMoveZ(-8, duration).SetEase(Ease.Linear);
                                    break;
                                default:
                                    Camera.main.transform.DOLocalMoveZ(-7, duration).SetEase(Ease.Linear);
                                    break;
                            }

                            Animator ani = showObj.GetComponentInChildren<Animator>();
                            if (ani != null)
                            {
                                ani.SetInteger("change", 1);
                            }

                            if (Const.ANIMAL_NAMES.ContainsKey(obj.name))
                            {
                                name_ja = Const.ANIMAL_NAMES[obj.name];
                            }
                        }
                        break;
                }

                modelNameText.text = name_ja;

                if (GameData.isDev)
                {
                    mamechishiki.ShowAndChange(obj.name);
                }

                if (mapShowType == MapType.list)
                {
                    StartCoroutine(RotateModel(duration));
                }
                else
                {

                    AnimalMakeNoise(obj.name);
                    isShowModel = true;
                }
                break;
            }
        }
    }

    //  モデルを回転させる
    private IEnumerator RotateModel(float waitTime = 0)
    {
        showObj.transform.localRotation = Quaternion.identity;

        yield return new WaitForSeconds(waitTime);

        if (!isShowModel)
        {
            isShowModel = true;

            while (isShowModel)
            {
                Quaternion q1 = showObj.transform.localRotation;

                Vector3 vec = q1.eulerAngles + new Vector3(0f, 5f, 0f);

                Quaternion q2 = Quaternion.Euler(vec.x, vec.y, vec.z);

                if (isCanRotateModel)
                {
                    showObj.transform.localRotation = Quaternion.Slerp(q1, q2, Time.deltaTime * 5f);
                }

                yield return new WaitForEndOfFrame();
            }

            showObj.transform.localRotation = Quaternion.identity;
            showObj = null;
        }
    }

    //  外部から見たモデルを閉じる
    private IEnumerator CloseModel()
    {
        SoundMgr.playSE("SE_back_btn");

        popUpViewRTF.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack);
        popUpViewOverlayRTF.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.2f);

        showObj.transform.localRotation = Quaternion.Euler(0, 0, 0);

        cameraPos = Vector3.zero;
        isShowModel = false;
        parentObj.SetActive(false);
        mamechishiki.RestMameChiShiki();
    }

    private void SetData()
    {
        foreach (StageData data in GameData.stages)
        {
            int playCount = SaveData.GetClearCount(data);

            if (playCount > 0)
            {
                switch (data.mission)
                {
                    case "in_ball":
                        {
                            if (data.balls.Count > 0)
                            {
                                bool isInsert = true;

                                foreach (BallData ballData in ballDatas)
                                {
                                    if (ballData.model.Equals(data.balls[0].model))
                                    {
                                        isInsert = false;
                                        break;
                                    }
                                }

                                if (isInsert)
                                {
                                    ballDatas.Add(data.balls[0]);
                                }
                            }
                        }
                        break;
                    case "out_content":
                        {
                            if (data.contents.Count > 0)
                            {
                                bool isInsert = true;

                                foreach (ContentData contentData in contentDatas)
                                {
                                    if (contentData.model.Equals(data.contents[0].model))
                                    {
                                        isInsert = false;
                                        break;
                                    }
                                }

                                if (isInsert)
                                {
                                    contentDatas.Add(data.contents[0]);
                                }
                            }
                        }
                        break;
                    case "target":
                        {
                            if (data.charactors.Count > 0)
                            {
                                if (!charactorDatas.Exists(charactorData => charactorData.model.Equals(data.charactors[0].model)))
                                {
                                    charactorDatas.Add(data.charactors[0]);
                                }

                                foreach (AnimalButton animalBtn in animalBtns)
                                {
                                    if (data.charactors[0].model.Equals(animalBtn.animalName))
                                    {
                                        animalBtn.gameObject.SetActive(true);
                                        animalBtn.Release(1);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        if (mapShowType == MapType.list)
        {
            SetAnimalNamePlate();
        }
    }

    private void SetAnimalNamePlate()
    {
        AnimalNamePlate[] animalNameObjs = mapListTypeObj.GetComponentsInChildren<AnimalNamePlate>();

        for (int i = 0; i < animalBtns.Length; i++)
        {
            if (animalBtns[i].gameObject.activeSelf)
            {
                animalNameObjs[i].IsIdentifiedAnimal = true;
            }
            else
            {
                animalNameObjs[i].IsIdentifiedAnimal = false;
            }
        }
    }

    //  検索用オブジェクトを生成
    private IEnumerator CreateModels(string mission)
    {
        objs.Clear();

        switch (mission)
        {
            case "in_ball":
                {
                    // nothing
                }
                break;
            case "out_content":
                {
                    // nothing
                }
                break;
            case "target":
                {
                    foreach (CharactorData data in charactorDatas)
                    {
                        bool isCreate = true;

                        foreach (GameObject obj in objs)
                        {
                            if (data.model.Equals(obj.name))
                            {
                                isCreate = false;
                            }
                        }

                        if (isCreate)
                        {
                            objs.Add(Resources.Load("Prefabs/Tokens/Charactors/" + MoveStageObject.getName(data.model)) as GameObject);
                        }
                    }

                    for (int i = 0; i < objs.Count; i++)
                    {
                        GameObject obj = objs[i];
                        CharactorData data = charactorDatas[i];

                        obj = Instantiate(obj, new Vector3(i * 10, 0, 0), Quaternion.identity);
                        if (obj != null)
                        {
                            obj.name = obj.name.Split('(')[0];
                            obj.transform.SetParent(parentObj.transform, false);

                            var token = obj.AddComponent<CharactorToken>();
                            token.data = data;
                        }

                        objs[i] = obj;

                        yield return null;
                    }
                }
                break;
        }

        yield return null;
    }

    //  手の動作でモデルを回転させる
    private void RotateModelHandMotion()
    {
        float speed = 7;

        Vector3 diffPos = new Vector3(
            doubleTouch.diffPos.y,
            -doubleTouch.diffPos.x,
            doubleTouch.diffAngle * 7
        ) * speed;

#if UNITY_IPHONE || UNITY_ANDROID

        Vector3 diffV = Vector3.Slerp(Vector3.zero, diffPos, Time.deltaTime);

#else

        Vector3 diffV = Vector3.Slerp(Vector3.zero, diffPos, Time.deltaTime);

#endif

        showObj.transform.Rotate(diffV, Space.World);
    }

    //  画面をキャプチャ
    private void CaptureScreenshot()
    {
        Color backWhiteColor = new Color();

        Image backWhite = popUpViewRTF.gameObject.GetComponent<Image>();

        //  バックを白にする
        if (backWhite != null)
        {
            //  色を覚える
            backWhiteColor = backWhite.color;
            backWhite.color = Color.white;
        }

        shareDialog = ShareDialog.Create(ShareDialog.Type.Nomal, null, new GameObject[] { GameObject.Find("ExitButton (1)"), GameObject.Find("TakePictureButton") });
        shareDialog.SetCloseButton(delegate
        {
            SoundMgr.playSE("SE_back_btn");

            isCanRotateModel = true;
            shareDialog.DestroySelf();
        }, true, "Back");
        shareDialog.SetJustAfterTakePictureCall(delegate 
        {
            if (backWhite != null)
            {
                backWhite.color = backWhiteColor;
            }
        });
        shareDialog.InvalidShareBonus();
        shareDialog.SetUI("撮影成功!", "");
        shareDialog.Open();

        isCanRotateModel = false;
    }

    private void MoveCamera()
    {
        float cameraZ = Camera.main.gameObject.transform.localPosition.z;
        float anotherZoomValue = 1;

        if (showObj.name.Equals("Elephant"))
        {
            anotherZoomValue = 3;
        }

        if (cameraPos == Vector3.zero)
        {
            cameraPos = Camera.main.gameObject.transform.localPosition;
        }

        float diffPosZ = doubleTouch.diffDistance / 3f * anotherZoomValue;

        if (cameraZ > cameraPos.z + zoomLimitMax * anotherZoomValue && diffPosZ > 0)
        {
        }
        else if (cameraZ < cameraPos.z - zoomLimitMin * anotherZoomValue && diffPosZ < 0)
        {
        }
        else
        {

#if UNITY_IPHONE || UNITY_ANDROID
            Camera.main.gameObject.transform.localPosition += Vector3.Slerp(Vector3.zero, new Vector3(0, 0, diffPosZ), Time.deltaTime);
#else
                Camera.main.gameObject.transform.localPosition += Vector3.Slerp(Vector3.zero, new Vector3(0, 0, diffPosZ), Time.deltaTime);
#endif
        }
    }

    public enum MapType
    {
        list,
        zoo,
        gorgeous,
    }

    //  マップのタイプを変更
    private void SetMapType()
    {
        if (animalBtns != null)
        {
            foreach (AnimalButton btn in animalBtns)
            {
                btn.releaseCount = 0;
            }
            animalBtns = null;
        }

        switch (mapShowType)
        {
            case MapType.list:
                {
                    mapObj.SetActive(false);
                    mapListTypeObj.SetActive(true);
                    animalBtns = mapListTypeObj.GetComponentsInChildren<AnimalButton>();
                }
                break;
            case MapType.zoo:
                {
                    mapObj.SetActive(true);
                    mapListTypeObj.SetActive(false);
                    animalBtns = mapObj.GetComponentsInChildren<AnimalButton>();
                }
                break;
        }

        foreach (AnimalButton btn in animalBtns)
        {
            btn.gameObject.SetActive(false);
        }

        SetData();
    }

    public void ExitZooMapScene()
    {
        //  releaseデータを保存
        string releaseData = "" + releasedMapCount + "," + mapShowType;

        PlayerPrefs.SetString("ZOOMAP_RELEASE_TYPE", releaseData);

        SoundMgr.playSE("SE_back_btn");

        gameMgr.loadScene("Menu");
    }

    public void CheckPurchaseInfomation(int releaseMapNum)
    {
        if (releasedMapCount >= releaseMapNum)
        {
            ChangeMap(releaseMapNum);
        }
        else
        {
            StartCoroutine(BuyMap(releaseMapNum));
        }
    }

    public IEnumerator BuyMap(int buyMapNum)
    {
        int consumeDrinkAmount = 0;
        switch (buyMapNum)
        {
            case 1:
                consumeDrinkAmount = 30;
                break;
            case 2:
                consumeDrinkAmount = 100;
                break;
        }

        bool isAnswered = false;
        bool answer = false;
        Dialog dialog = Dialog.Create("購入確認", "このマップの購入には\nドリンクが" + consumeDrinkAmount + "本必要です。\n本当に購入いたしますか？", false, "Dialog");
        dialog.SetPositiveButton("Yes", delegate
        {
            isAnswered = true;
            answer = true;
        });
        dialog.SetNegativeButton("No", delegate
        {
            isAnswered = true;
            answer = false;
        });
        dialog.Open();

        while (!isAnswered)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (answer)
        {
            if (LifeMgr.Consume(consumeDrinkAmount))
            {
                releasedMapCount = buyMapNum;
                Toast.Create("Bought a new Map!").Show();

                SetShopUI();

                ChangeMap(buyMapNum);
            }
            else
            {
                Toast.Create("Not enough cash!!").Show();
            }
        }
    }

    public void ChangeMap(int mapNum)
    {
        switch (mapNum)
        {
            case 0:
                {
                    if (mapShowType != MapType.list)
                    {
                        mapShowType = MapType.list;
                        SetMapType();
                    }
                }
                break;
            case 1:
                {
                    if (mapShowType != MapType.zoo)
                    {
                        mapShowType = MapType.zoo;
                        SetMapType();
                    }
                }
                break;
            case 2:
                {
                    if (mapShowType != MapType.gorgeous)
                    {
                        Toast.Create("準備中です").Show();
                    }
                }
                break;
        }
    }

    //  ショップUI
    public void SetShopUI()
    {
        for (int i = 0; i <= releasedMapCount; i++)
        {
            if (drinkImgAndTextObjs[i].activeSelf)
            {
                drinkImgAndTextObjs[i].SetActive(false);
            }
        }
    }

    //  動物が鳴く
    public void AnimalMakeNoise(string animalName)
    {
        Debug.Log(animalName);
        switch (animalName)
        {
            case "Dog":
                SoundMgr.playSE("SE_target_Dog_start");
                break;
            case "DogShiba":
                SoundMgr.playSE("SE_target_Dog_fall");
                break;
            case "Pig":
                SoundMgr.playSE("SE_target_Pig_start");
                break;
            case "Elephant":
                break;
            case "Flamingo":
                break;
            case "Giraffe":
                break;
            case "Lion":
                SoundMgr.playSE("SE_target_Lion_start");
                break;
            case "Panda":
                break;
            case "Penguin":
                SoundMgr.playSE("SE_target_Penguin_start");
                break;
            case "Rooster":
                SoundMgr.playSE("SE_target_Rooster_start");
                break;
            case "WhiteBear":
                SoundMgr.playSE("SE_target_WhiteBear_start");
                break;
            case "Hedgehog":
                SoundMgr.playSE("");
                break;
        }
    }
}
