/*
 * Runs the home screen: wires its buttons, shows the current main mission stage number, and spawns
 * a display-only copy of the player character dressed in the equipped gear. InitOnce finds the UI
 * children and adds click handlers once. Each OnEnter re-reads the profile through RefreshDetal
 * before rebuilding the character, so the id fields are fresh when GetCharacter reads them.
 * Equipment events posted through XJEventManager re-read the profile and reskin the existing
 * character in place instead of rebuilding it. OnPause and OnResume move the character's three
 * renderers between the "UI_Down" and "UI_Up" sorting layers, so it draws under or over windows
 * pushed on top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using ZendaRa.StrategyGameKit;
using Spine.Unity;

public class HomeSceneView : BaseView
{
    /// <summary>
    /// Set on every OnEnable and cleared only in OnDestroy, so it keeps pointing at this view while
    /// the view is disabled.
    /// </summary>
    public static HomeSceneView Instance;

    private Button setupButton;
    private Button dailySignButton;
    private Button startButton;

    private Button adsGoldBtn;
    private Button equipBtn;
    private Button stageBtn;
    private Button buttonGoogle;

    private GameObject characterObj;
    private Transform bgObj;
    private GameObject weaponObj;
    private Transform parentTran;
    
    /// <summary>
    /// These four ids are copied from profile "0" by RefreshDetal; a skin id of "-1" means
    /// GetCharacter leaves that slot unchanged.
    /// </summary>
    private string gunId;              //武器id
    private string headId;             //头盔id
    private string clothId;            //衣服id
    private string shoeId;             //鞋子id
    [HideInInspector]
    public string currentId;

    /// <summary>
    /// The Player component on the spawned copy; GenerateGun and ChangeGun attach its skeleton,
    /// point and shoot controllers for display.
    /// </summary>
    private Player player;
    /// <summary>
    /// Cached by GenerateGun and reset to null whenever the character is rebuilt, so the bone of
    /// the new copy is fetched.
    /// </summary>
    private SkeletonUtilityBone skeletonUtilityBone;  //spine动画gun的骨骼
    
    void OnEnable()
    {
        // Listeners added here are removed in OnDisable, so equipment and sign-in events reach the
        // view only while it is active.
        Instance = this;
        
        //武器
        Singleton<XJEventManager>.Instance.AddListener("EQUIP_GUN", OnChangeGunEnd);
        //头盔
        Singleton<XJEventManager>.Instance.AddListener("EQUIP_HELMET", OnUpgradeHeadEnd);
        //衣服
        Singleton<XJEventManager>.Instance.AddListener("EQUIP_CLOTH", OnUpgradeClothEnd);
        //鞋子
        Singleton<XJEventManager>.Instance.AddListener("EQUIP_SHOE", OnUpgradeShoeEnd);
        //每日签到领取结束
        Singleton<XJEventManager>.Instance.AddListener("DAILYGIFT_END", OnDaliyGiftEnd);
    }

    /// <summary>
    /// Removes exactly the five handlers added in OnEnable.
    /// </summary>
    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("EQUIP_GUN", OnChangeGunEnd);
        Singleton<XJEventManager>.Instance.RemoveListener("EQUIP_HELMET", OnUpgradeHeadEnd);
        Singleton<XJEventManager>.Instance.RemoveListener("EQUIP_CLOTH", OnUpgradeClothEnd);
        Singleton<XJEventManager>.Instance.RemoveListener("EQUIP_SHOE", OnUpgradeShoeEnd);
        Singleton<XJEventManager>.Instance.RemoveListener("DAILYGIFT_END", OnDaliyGiftEnd);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    //当view第一次进入堆栈时调用这里的初始化方法
    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
        // Paths are child names in the view prefab; a missing child makes Find return null and the
        // GetComponent call throw.
        setupButton = transform.Find("setup_button").GetComponent<Button>();
        dailySignButton = transform.Find("signin").GetComponent<Button>();
        startButton = transform.Find("strat").GetComponent<Button>();

        adsGoldBtn = transform.Find("freegold").GetComponent<Button>();

        bgObj = transform.Find("bg");
        stageBtn = transform.Find("stageObj/stage").GetComponent<Button>();
        equipBtn = transform.Find("equip").GetComponent<Button>();

        buttonGoogle = transform.Find("ButtonGoogle").GetComponent<Button>();


        // A stored value of 1 hides the sign-in button on load; while the view is live, the
        // DAILYGIFT_END event hides it instead.
        if (PlayerPrefs.HasKey("dailygiftend"))
        {
            if (PlayerPrefs.GetInt("dailygiftend") == 1)
            {
                dailySignButton.gameObject.SetActive(false);
            }
        }
        // Handlers are added only here, once per view instance, so repeated OnEnter calls do not
        // stack duplicate listeners.
        OnButtonClick();

        // The current stage becomes the main mission progress id of profile "0".
        GunBloodGameData.Instance.currentStageId = GameData.Instance.profileDictionary["0"].MainMissionProgress;
    }

    //当这个屏幕添加到堆栈后调用这里
    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
        // Init runs before AdsReward; it refreshes ids and rebuilds the character on every entry.
        Init();
        AdsReward();
    }
    //当这个屏幕从堆栈中弹出时调用这里
    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }

    //当有别的窗口添加到这个弹窗的上方时调用这里,比如打开二级菜单
    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);

        //角色排序层级压在UI底层**************
        characterObj.transform.Find("Skeleton").GetComponent<MeshRenderer>().sortingLayerName= "UI_Down";
        // Body and Shadow each carry their own sortingLayerName, so all three renderers are moved
        // together to keep the character on one layer.
        characterObj.transform.Find("Skeleton/Body").GetComponent<MeshRenderer>().sortingLayerName = "UI_Down";
         characterObj.transform.Find("Skeleton/Shadow").GetComponent<SpriteRenderer>().sortingLayerName = "UI_Down";
    }

    //当有别的窗口要添加到栈中而从这个弹窗的上方弹出时调用
    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
        // StartMode deactivates this object before loading the fight scene, so resuming turns it
        // back on; doing so also re-adds the event listeners in OnEnable.
        gameObject.SetActive(true);

        //角色排序层级上升到UI上层********
        characterObj.transform.Find("Skeleton").GetComponent<MeshRenderer>().sortingLayerName = "UI_Up";
        characterObj.transform.Find("Skeleton/Body").GetComponent<MeshRenderer>().sortingLayerName = "UI_Up";
        characterObj.transform.Find("Skeleton/Shadow").GetComponent<SpriteRenderer>().sortingLayerName = "UI_Up";

        // The character is instantiated without a parent, so GetCharacter's local z of 0 is its
        // world z; resuming moves it to z 10 and keeps x and y.
        characterObj.transform.position = new Vector3(characterObj.transform.position.x, characterObj.transform.position.y, 10);

        // Checked again on resume, so the reward button reappears once the interval has passed.
        AdsReward();
    }
    private void Init()
    {
        // Must precede GenerateCharacter, since GetCharacter reads the four id fields that
        // RefreshDetal fills.
        RefreshDetal();
        GenerateCharacter();

    }
    //看广告领金币
    private void AdsReward()
    {
        // Example: stampKey 1000, interval 300, now 1200 gives 200 < 300, so the button hides; at
        // 1300 it shows. With no stampKey stored, the button's active state is not touched.
        int time = TimeManager.Instance.TimeStamp;
        int adsinterval = (int)GameData.Instance.globalDataDictionary["16"].value;   //获取广告间隔值       
        if (PlayerPrefs.HasKey("stampKey"))
        {           
            if (time - PlayerPrefs.GetInt("stampKey") < adsinterval)
            {
                adsGoldBtn.gameObject.SetActive(false);
            }
            else
            {
                adsGoldBtn.gameObject.SetActive(true);
            }
        }
    }
    private void GenerateCharacter()
    {
        // The first entry just builds the character; later entries destroy the old copy and clear
        // the cached bone so GenerateGun binds to the new character.
        if (characterObj == null)
        {
            GetCharacter();
        }
        else
        {
            Destroy(characterObj);
            skeletonUtilityBone = null;
            GetCharacter();
        }
    }
    private void GetCharacter()
    {
        // Loads the gameplay player prefab from Resources and turns it into a static showcase
        // copy.
        GameObject resource = Resources.Load("Prefab/Character/Player") as GameObject;

        characterObj = Instantiate(resource);
        characterObj.transform.localScale = Vector3.one * 2.0f;

        // Example: aspect 1.33 gives x -4.7, aspect 1.78 gives x -5.7; y stays 1 in both cases.
        if (Utility.DeviceAspect <= 1.45f)
        {
            characterObj.transform.localPosition = new Vector3(-4.7f, 1f, 0);
        }
        else
        {
            characterObj.transform.localPosition = new Vector3(-5.7f, 1f, 0);
        }
        
        characterObj.transform.Find("Skeleton").GetComponent<MeshRenderer>().sortingLayerName = "UI_Up";
        //角色身体层
        characterObj.transform.Find("Skeleton/Body").GetComponent<MeshRenderer>().sortingLayerName = "UI_Up";

        //角色spine动画播放
        characterObj.transform.Find("Skeleton").GetComponent<SkeletonAnimation>().loop = true;
        characterObj.transform.Find("Skeleton/Body").GetComponent<SkeletonAnimation>().loop = true;

        // The idle clip is picked per weapon by appending gunId to "idle", on both skeletons.
        characterObj.transform.Find("Skeleton").GetComponent<SkeletonAnimation>().AnimationName = "idle" + gunId;
        characterObj.transform.Find("Skeleton/Body").GetComponent<SkeletonAnimation>().AnimationName = "idle" + gunId;
        // Each spine event on the body skeleton plays a sound named after that event.
        characterObj.transform.Find("Skeleton/Body").GetComponent<SkeletonAnimation>().state.Event += OnSpineResponse;

        //角色在UILayer倒影
        characterObj.transform.Find("Skeleton/Shadow").GetComponent<SpriteRenderer>().sortingLayerName = "UI_Up";

        //去除一些角色的脚本
        Destroy(characterObj.GetComponent<TimeController>());
        // Gameplay components for input, movement, attacks, damage and ammo are removed so the
        // copy only animates; Unity applies Destroy at the end of the frame.
        Destroy(characterObj.GetComponent<StruggleMovement>());
        Destroy(characterObj.GetComponent<DeathMovement_Common>());
        Destroy(characterObj.GetComponent<DamageMovement_Player>());
        Destroy(characterObj.GetComponent<RollingMovement>());
        Destroy(characterObj.GetComponent<SwitchGunMovement>());
        Destroy(characterObj.GetComponent<Attacks_Player>());
        Destroy(characterObj.GetComponent<PlayerInput>());
        Destroy(characterObj.GetComponent<GroundMovement_Player>());
        Destroy(characterObj.GetComponent<IdleMovement_Player>());
        Destroy(characterObj.GetComponent<AmmoMovement>());
        Destroy(characterObj.transform.Find("Skeleton/Body/SkeletonUtility-Root/root/GunIK").GetComponent<AimLine>());
        // Every PlayerAnimationBridge anywhere under the character is removed too, not only one on
        // the root.
        PlayerAnimationBridge[] pab = characterObj.transform.GetComponentsInChildren<PlayerAnimationBridge>();
        for (int i = 0; i < pab.Length; i++)
        {
            Destroy(pab[i]);
        }
        
        //生成武器
        player = characterObj.GetComponent<Player>();


        //装备皮肤
        if (clothId !="-1")
        {
            Getcloth(clothId);
        }
        if (headId !="-1")
        {
            GetHelmet(headId);
        }
        if (shoeId!="-1")
        {
            GetShoe(shoeId);
        }

        GenerateGun(gunId);
        
    }

    /// <summary>
    /// The spine event name doubles as the AudioManager tone name.
    /// </summary>
    private void OnSpineResponse(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        AudioManager.Instance.PlayTone(e.Data.name);
    }

    /// <summary>
    /// Attaches the skeleton, aim-point and shoot controllers from the spawned character to player
    /// and starts shooting in UI mode with the gunId field, then makes the gun IK bone follow the
    /// skeleton.
    /// </summary>
    private void GenerateGun(string gid)
    {
        //初始化角色和瞄准线的两个动画node
        player.SkeletonController = characterObj.transform.Find("Skeleton").GetComponent<SkeletonController>();
        player.SkeletonController.Init(player);
        player.PointController = characterObj.transform.Find("Point").GetComponent<PointController>();
        player.PointController.Init(player);
        player.ShootController = characterObj.GetComponent<ShootController>();
        player.ShootController.InitForUI(player, gunId);
        // Cached on first use for each character; later calls reuse this bone.
        if (skeletonUtilityBone == null)
        {
            skeletonUtilityBone = player.ShootController.GunIK.GetComponent<SkeletonUtilityBone>();
        }
        skeletonUtilityBone.mode = SkeletonUtilityBone.Mode.Follow; 

    }
    /// <summary>
    /// Used for a gun change on the existing character: swaps the gun texture first, then repeats
    /// GenerateGun's controller wiring.
    /// </summary>
    private void ChangeGun(string gid)
    {
        GetGun(gid);             //升级后武器状态刷新

        //初始化角色和瞄准线的两个动画node
        player.SkeletonController = characterObj.transform.Find("Skeleton").GetComponent<SkeletonController>();
        player.SkeletonController.Init(player);
        player.PointController = characterObj.transform.Find("Point").GetComponent<PointController>();
        player.PointController.Init(player);
        player.ShootController = characterObj.GetComponent<ShootController>();
        player.ShootController.InitForUI(player, gunId);
        // The character is not replaced here, so the bone cached by GenerateGun is normally
        // reused.
        if (skeletonUtilityBone == null)
        {
            skeletonUtilityBone = player.ShootController.GunIK.GetComponent<SkeletonUtilityBone>();
        }
        skeletonUtilityBone.mode = SkeletonUtilityBone.Mode.Follow;
    }
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an id missing from
    /// weaponDataDictionary.
    /// </summary>
    private GunType GetTypeByGunId(string gunId) {
        return GameData.Instance.weaponDataDictionary[gunId].Type;
    }
    private void GetGun(string gid)
    {
        // GetComponentInChildren returns the first SkinChanger under the character, which handles
        // every slot type.
        characterObj.GetComponentInChildren<SkinChanger>().ChangeSlotTexture(ItemType.Gun, gid);

        // Re-reads the profile and redraws the stage label.
        RefreshDetal();
    }

    void Update() {
        // On Android the back key arrives as KeyCode.Escape; the quit dialog is pushed only when
        // QuitGameView.Instance is null, so repeated presses do not stack copies.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.Instance.PlayTone("UI_Click");
            //打开退出窗口
            if (QuitGameView.Instance == null)
            {
                Singleton<ContextManager>.Instance.Push(new QuitGameContext());
            }
        }
    }

    /// <summary>
    /// Each of these three helpers swaps one skin slot texture through the character's SkinChanger.
    /// </summary>
    private void Getcloth(string clothId)
    {
        characterObj.GetComponentInChildren<SkinChanger>().ChangeSlotTexture(ItemType.Cloth, clothId);
    }
    private void GetHelmet(string helmetId)
    {
        characterObj.GetComponentInChildren<SkinChanger>().ChangeSlotTexture(ItemType.Helmet, headId);
    }
    private void GetShoe(string shoeId)
    {
        characterObj.GetComponentInChildren<SkinChanger>().ChangeSlotTexture(ItemType.Shoe, shoeId);
    }
    #region 按钮
    /// <summary>
    /// Called only from InitOnce, so every listener is registered once.
    /// </summary>
    private void OnButtonClick()
    {
        //设置
        setupButton.onClick.AddListener(Setup);
        //签到
        dailySignButton.onClick.AddListener(DailySign);
        //战斗开始
        startButton.onClick.AddListener(StartMode);
        
        adsGoldBtn.onClick.AddListener(AdsGold);
        //关卡
        stageBtn.onClick.AddListener(Stage);
        //基地
        equipBtn.onClick.AddListener(Equip);
        
        buttonGoogle.onClick.AddListener(OnClickButtonGoogle);

    }

    void OnClickButtonGoogle()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // PluginManager shows the leaderboard.
        PluginManager.Instance.ShowLeaderBoard();
    }

    /// <summary>
    /// 基地
    /// </summary>
    void Equip()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<ContextManager>.Instance.Push(new HomeSceneMainMenuContext());
    }

    /// <summary>
    /// 关卡
    /// </summary>
    void Stage()
    {
        AudioManager.Instance.PlayTone("UI_Click");
    }

    /// <summary>
    /// 看广告领金币
    /// </summary>
    void AdsGold()
    {
        AudioManager.Instance.PlayTone("UI_Click");
        // The reward window pushed here pauses this view; when it closes, OnResume runs AdsReward
        // again.
        Singleton<ContextManager>.Instance.Push(new AdsRewardContext());
    }

    /// <summary>
    /// 设置
    /// </summary>
    void Setup()
    {
        AudioManager.Instance.PlayTone("UI_Click");
    }
    

    /// <summary>
    /// 签到
    /// </summary>
    void DailySign()
    {
        
        AudioManager.Instance.PlayTone("UI_Click");
        Singleton<ContextManager>.Instance.Push(new SignContext());
        
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    void StartMode()
    {
        // The view is hidden and the mode set before the scene load is requested.
        gameObject.SetActive(false);
        AudioManager.Instance.PlayTone("UI_Click");

        //MainMission
        GunBloodGameData.Instance.currentGameMode = GameMode.MainMission;
        Singleton<SMSceneManager>.Instance.LoadScreen("FightScene");
    }
    #endregion

    void RefreshDetal()
    {
        // EquipId is read by position: index 0 helmet, 1 cloth, 2 shoe.
        headId = GameData.Instance.profileList[0].EquipId[0];
        clothId = GameData.Instance.profileList[0].EquipId[1];
        shoeId = GameData.Instance.profileList[0].EquipId[2];
        if (GameData.Instance.profileDictionary["0"].WeaponId.Length>1)     //武器大于1个
        {
            gunId = GameData.Instance.profileDictionary["0"].WeaponId[0];       //装备的武器，目前只有三个
        }
        else
        {
            gunId = GameData.Instance.profileDictionary["0"].WeaponId[0];       //装备的武器，目前只有三个
        }

        // Example: progress "1012" has "0" at index 1, so the label shows "12"; "1123" shows
        // "123". The string needs at least four characters or Substring throws.
        if (GameData.Instance.profileDictionary["0"].MainMissionProgress.Substring(1,1) == "0")
        {
            //如果关卡id当前关数为两位数
            stageBtn.transform.GetChild(0).GetComponent<Text>().text = GameData.Instance.profileDictionary["0"].MainMissionProgress.Substring(2, 2);
        }
        else
        {
            //如果关卡id当前关数为三位数
            stageBtn.transform.GetChild(0).GetComponent<Text>().text = GameData.Instance.profileDictionary["0"].MainMissionProgress.Substring(1, 3);
        }
    }

    #region 事件刷新界面
    /// <summary>
    /// Each handler re-reads the profile and then reskins the character built in OnEnter, instead
    /// of rebuilding it.
    /// </summary>
    public void OnChangeGunEnd(object sender, EventArgs args) {
        RefreshDetal();
        ChangeGun(gunId);
        
    }

    public void OnUpgradeHeadEnd(object sender, EventArgs args) {
        RefreshDetal();
        GetHelmet(headId);
    }

    public void OnUpgradeClothEnd(object sender, EventArgs args)
    {
        RefreshDetal();
        Getcloth(clothId);
    }

    public void OnUpgradeShoeEnd(object sender, EventArgs args)
    {
        RefreshDetal();
        GetShoe(shoeId);
    }

    public void OnDaliyGiftEnd(object sender, EventArgs args)
    {
        // This hides the button for the live view only; InitOnce's PlayerPrefs check governs later
        // loads.
        dailySignButton.gameObject.SetActive(false);
    }
    #endregion
}
