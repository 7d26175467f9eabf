/*
 * Sets up and runs the fight scene. Awake publishes the singleton and clears the resource pool;
 * Start either runs Init at once in FightScene or creates the framework and waits for its load
 * event. Init spawns the stage background and the chapter's characters, pushes the fight view,
 * posts RESOURCES_LOAD_OVER, raises StageEnter and sets the camera area. Reset swaps to another
 * stage in place, and OnCharacterDead, listening for CHARACTER_DEAD, posts GAME_FAIL once per
 * fight and trims the team lists. OnDestroy removes the listener and clears Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZendaRa;
using ZendaRa.StrategyGameKit;

/// <summary>
/// Per-scene placement values edited in the inspector; of its fields, this file reads only
/// MainPlayerPosition.y, in Reset.
/// </summary>
[Serializable]
public class PointConfig
{
    [Header("配置备注")]
    public string ConfigName;
    [Header("友军出生点X")]
    public float TeammateBornPositionX;
    [Header("敌军出生点X")]
    public float EnemyBornPositionX;
    [Header("友军老家位置")]
    public Vector3 TeammateBasePosition;
    [Header("敌军老家位置")]
    public Vector3 EnemyBasePosition;
    [Header("主角位置")]
    public Vector3 MainPlayerPosition;
    [Header("移动范围 X最小值")]
    public float MoveRangeX_Min;
    [Header("移动范围 X最大值")]
    public float MoveRangeX_Max;
    [Header("击飞范围 Y最大值")]
    public float FlyRangeY_Max;
    [Header("角色出生Y值起始偏移量")]
    public float CharacterBornPositionY;
    [Header("地面高度")]
    public float GroundY;
}

public class FightSceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null once the scene is torn down.
    /// </summary>
    public static FightSceneManager Instance;
    /// <summary>
    /// Raised through OnStageEnter at the end of Init and again in each Reset.
    /// </summary>
    public event EventHandler<EventArgs> StageEnter;
    /// <summary>
    /// Cleared at the end of Init and Reset and set on a player death; it keeps GAME_FAIL from
    /// being posted twice in one fight.
    /// </summary>
    public bool GameEnd { get; set; }
    public bool ShowDebugLog;
    public PointConfig PointConfig;

    public Character PlayerBase;
    public Character EnemyBase;

    StageSaveHeap stageSaveHeap;
    Dictionary<string, WeaponData> weaponDataDictionary;//所有武器数据

    Profile profile;//工程里只能有一份Profile数据
    public Transform CurrentBG;
    Transform BGRoot;
    /// <summary>
    /// Counts every CHARACTER_DEAD event of either team, not just enemy kills; it drives the
    /// periodic GC in OnCharacterDead.
    /// </summary>
    int killCount;

    CameraMove cameraMove;
    float x;
    Rect rect;
    PlayerNew pl;
    MonsterNew policeman;
    MonsterDog dog;
    public GameObject zd;
    private void Awake()
    {
        Instance = this;
        ResourceManager.Instance.ClearPool();
    }
    void Start()
    {       
        // Outside FightScene (for example FightScene_Test) the framework prefab is created first
        // and Init waits for its COMPLETE event.
        if (!SceneManager.GetActiveScene().name.Equals("FightScene"))
        {
            ZendaRaFramework.Create("Prefab/Framework").loadEvent = LoadEventSuccess;
        }
        else
        {
            Init();
        }
   
    }
    void LoadEventSuccess(LoadEvenetType loadEvent)
    {
        // Only COMPLETE runs Init; any other load event leaves the scene without spawned
        // characters or UI.
        if (loadEvent==LoadEvenetType.COMPLETE)
        {
            Init();
        }else if (loadEvent==LoadEvenetType.NETWORK_TIMEOUT)
        {
        }
    }
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
        // The try keeps a failing singleton call during teardown from skipping the Instance reset
        // below.
        try
        {
            AudioManager.Instance.StopMusic();
            Singleton<XJEventManager>.Instance.RemoveListener("CHARACTER_DEAD", OnCharacterDead);
        }
        catch (Exception ex)
        {
            Debugx.Log(ex.Message);
        }
            Instance = null;
    }
   
    public bool isSmOver=false;
    /// <summary>
    /// /胜利还是失败
    /// </summary>
    public bool succesOrFail=false;
    void Init()
    {
        // Returning here skips everything, including the death listener and all spawning.
        if (GameData.Instance == null)
        {
            Debugx.LogError("GameData.Instance == null");
            return;
        }
     
        GC.Collect();
     
        // Paired with RemoveListener in OnDestroy.
        Singleton<XJEventManager>.Instance.AddListener("CHARACTER_DEAD", OnCharacterDead);
        //播放背景音乐
        try
    {
        // Only chapter ids "0", "1" and "2" have music; any other id plays none.
        switch (GunBloodGameData.Instance.currentChapterId)
        {
            case "0":
                AudioManager.Instance.PlayMusic("chapter1Bg");
                break;
            case "1":
                 AudioManager.Instance.PlayMusic("chapter2Bg");
                break;
            case "2":
                AudioManager.Instance.PlayMusic("chapter3Bg");
                break;
        }           
    }
    catch (Exception e)
    {
        Debugx.Log(e.Message);
        }
        // FailView sets this to true, so it is reset for every new fight.
        succesOrFail=false;
        StopAllCoroutines();

        ///- 工程里只能有一份Profile数据
        profile = GameData.Instance.profileDictionary["0"];
        BGRoot = GameObject.FindWithTag("BGRoot").transform;
        stageSaveHeap = GetComponent<StageSaveHeap>();
        GameObject MainPlayerNewPrefab = Resources.Load("Prefab/Character/PlayerNew") as GameObject;
        GameObject policemanPrefab = Resources.Load("Prefab/Character/Mx-101") as GameObject;
        GameObject zuaidangPrefab = Resources.Load("Prefab/Character/ColliderStop") as GameObject;
        GameObject policeDogPrefab = Resources.Load("Prefab/Character/Mx-102") as GameObject;
        GunBloodGameData.Instance.noise = 0;
        // The stage's map string is parsed as an index into BGPrefab, so map "2" builds
        // BGPrefab[2]; a non-numeric map or an unknown stage id throws here.
        CurrentBG = Instantiate<GameObject>(GunBloodGameData.Instance.BGPrefab[int.Parse(GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].map)], BGRoot).transform;
        // Chapter "0" spawns player and policeman, "1" the player plus, on stage 1006 only, a
        // policeman, "2" player, blocker, policeman and dog; any other chapter spawns nothing.
        switch (GunBloodGameData.Instance.currentChapterId)
        {
            case "0":
                    pl = Instantiate(MainPlayerNewPrefab).GetComponent<PlayerNew>();
                    pl.transform.localScale =Vector3.one;
                    pl.transform.localPosition = new Vector3(-3, -1.5f, 0);
                    pl.Init();
                    GunBloodGameData.Instance.MainPlayerNew = pl;
                    policeman = Instantiate(policemanPrefab).GetComponent<MonsterNew>();
                    policeman.transform.localScale = Vector3.one*0.9f;
                    policeman.transform.localPosition = new Vector3(5.6f, -0.6f, 0);
                    policeman.Init();
                GunBloodGameData.Instance.policeman = policeman;
                break;
            case "1":

                if (GunBloodGameData.Instance.currentStageId == "1006") 
                {
                  pl = Instantiate(MainPlayerNewPrefab).GetComponent<PlayerNew>();
                    pl.transform.localScale = Vector3.one * 0.9f;
                    pl.transform.localPosition = new Vector3(-3, -3, 0);
                   
                    pl.Init();
                    // Keeps the collider width and halves its height after Init, e.g. size (1, 2)
                    // becomes (1, 1).
                    pl.GetComponent<BoxCollider2D>().size = new Vector2(pl.GetComponent<BoxCollider2D>().size.x, pl.GetComponent<BoxCollider2D>().size.y / 2);
                    GunBloodGameData.Instance.MainPlayerNew = pl;
                    pl.transform.Find("Shadow").gameObject.SetActive(true);
                    policeman = Instantiate(policemanPrefab).GetComponent<MonsterNew>();
                    policeman.transform.localScale = Vector3.one * 0.9f;
                    policeman.transform.localPosition = new Vector3(-1.5f, -3, 0);
                    policeman.Init();
                    GunBloodGameData.Instance.policeman = policeman;
                }
                else
                {
                    pl = Instantiate(MainPlayerNewPrefab).GetComponent<PlayerNew>();
                    pl.transform.localScale = Vector3.one;
                    pl.transform.localPosition = new Vector3(-2.1f, -2.6f, 0);
                    pl.Init();
                    GunBloodGameData.Instance.MainPlayerNew = pl;
                    pl.transform.Find("Shadow").gameObject.SetActive(true);
                }
                break;
            case "2":
                pl = Instantiate(MainPlayerNewPrefab).GetComponent<PlayerNew>();
                
                pl.transform.localScale = Vector3.one*0.9f;
                pl.transform.localPosition = new Vector3(-11.1f, 0, 0);
                pl.Init();
                GunBloodGameData.Instance.MainPlayerNew = pl;
                // The blocker shares the player's x of -11.1, while the policeman and dog start
                // further left at -15.1 and -14.1.
                zd = Instantiate(zuaidangPrefab);
                zd.transform.localScale = Vector3.one;
                zd.transform.localPosition = new Vector3(-11.1f, -0.6f, 0);
                policeman = Instantiate(policemanPrefab).GetComponent<MonsterNew>();
                policeman.transform.localScale = Vector3.one * 0.9f;
                policeman.transform.localPosition = new Vector3(-15.1f, 0, 0);
                 policeman.Init();
                GunBloodGameData.Instance.policeman = policeman;
                dog = Instantiate(policeDogPrefab).GetComponent<MonsterDog>();
                dog.transform.localScale = Vector3.one*0.9f;
                dog.transform.localPosition = new Vector3(-14.1f, 0, 0);
                dog.Init();
                GunBloodGameData.Instance.policeDog = dog;

                break;
        }
      
        Singleton<UIManager>.Instance.Init();
        // In the test scene the test context goes first, and the fight view push is wrapped so a
        // failure is logged while the rest of Init still runs.
        if (SceneManager.GetActiveScene().name.Equals("FightScene_Test"))
        {
            Singleton<ContextManager>.Instance.Push(new FightTestContext());
            try
            {
                Singleton<ContextManager>.Instance.Push(new FightViewContext());
            }
            catch (Exception e)
            {

              Debugx.LogError(  "FightView made a mistake:  "+e.Message);
            }
        }
        else
        {
            Singleton<ContextManager>.Instance.Push(new FightViewContext());
        }

    // Posted after the view is pushed and before StageEnter is raised.
    Singleton<XJEventManager>.Instance.PostNotification("RESOURCES_LOAD_OVER", this,EventArgs.Empty);
        OnStageEnter();

        cameraMove=Camera.main.GetComponent<CameraMove>();

        // A Rect is (x, y, width, height): 1006 gets width 0 at x 0, 1007 to 1009 span x 0 to 24,
        // 1010 spans 0 to 150; other stages keep the camera's existing area.
        if (cameraMove != null)
        {
            switch (GunBloodGameData.Instance.currentStageId)
            {
                case "1006":
                    cameraMove.followTarget_AreaConfig.worldArea = new Rect(0, -1f, 0, 2);
                    break;
                case "1007":
                case "1008":
                case "1009":
                    cameraMove.followTarget_AreaConfig.worldArea = new Rect(0, -1f, 24, 2);
                    break;
                case "1010":
                    cameraMove.followTarget_AreaConfig.worldArea = new Rect(0, -1f, 150, 2);
                    break;
            }
            cameraMove.SetCameraMode(ZendaRa.CameraMode.FollowTarget_Area, GunBloodGameData.Instance.MainPlayerNew.transform);               
        }

        // Cleared only after all setup has run.
        GameEnd = false;
    }
    /// <summary>
    /// 重置关卡
    /// </summary>
    public void Reset(string newStageId)
    {
        // The outgoing stage is saved before its id in game data is replaced.
        stageSaveHeap.SaveInHeap(GunBloodGameData.Instance.currentStageId);
        string lastStageId = GunBloodGameData.Instance.currentStageId;
        GunBloodGameData.Instance.currentStageId = newStageId;
        GunBloodGameData.Instance.MainPlayer.NextMovement = GunBloodGameData.Instance.MainPlayer.IdleMovement;
        Singleton<XJEventManager>.Instance.PostNotification("STAGE_RESTART", this, EventArgs.Empty);
        // Returning to the pool can raise deaths that remove from this same list, so the loop
        // runs from the end and a removal shifts no entry still to come.
        for (int i = CharacterLoader.Instance.OpponentTeamList.Count - 1; i >= 0; i--)
        {
            CharacterLoader.Instance.OpponentTeamList[i].ReturnToPool();
        }
        // DestroyImmediate removes the old background at once, before the new one is added under
        // the same BGRoot.
        DestroyImmediate(CurrentBG.gameObject);
        CurrentBG = Instantiate<GameObject>(GunBloodGameData.Instance.BGPrefab[int.Parse(GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].map)], BGRoot).transform;
        GC.Collect();
        // Loader coroutines are stopped before its Reset so no spawn from the old stage keeps
        // running.
        CharacterLoader.Instance.StopAllCoroutines();
        CharacterLoader.Instance.Reset(GunBloodGameData.Instance.currentStageId);


        SceneInfomation.Apply();

    
        // Read only for the camera clamp below.
        rect = cameraMove.followTarget_AreaConfig.worldArea;

        // Ids longer than four characters on either side skip repositioning and progress saving;
        // "1007" to "1008" runs the else branch, while any five-character id skips it.
        if (lastStageId.Length > 4 || newStageId.Length > 4)
        {
       
        }
        else
        {
            GunBloodGameData.Instance.MainPlayer.transform.position = new Vector3(0, PointConfig.MainPlayerPosition.y,0);
            // The clamp keeps x 0 inside the area: an area at x 0 with width 24 gives 0, and one
            // starting at x 5 gives 5.
            x = Mathf.Clamp(0, rect.x, rect.x + rect.width);
            cameraMove.MoveCameraToPosition2D(new Vector2(x, 0), 0);
            // Progress moves to the new stage only if it has a next stage, its number is strictly
            // above the saved one and it is not 1097 to 1099; with progress "1005", entering
            // "1007" saves "1007" and entering "1004" leaves it.
            if (!GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId.Equals("-1") && int.Parse(GunBloodGameData.Instance.currentStageId) > int.Parse( GameData.Instance.profileDictionary["0"].MainMissionProgress) && !GunBloodGameData.Instance.currentStageId.Equals("1097") && !GunBloodGameData.Instance.currentStageId.Equals("1098") && !GunBloodGameData.Instance.currentStageId.Equals("1099"))
            {
                GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
            }
            // Stage 1060 is written outright, even when it is below the saved progress.
            if (newStageId.Equals("1060"))
            {
                GameData.Instance.profileDictionary["0"].MainMissionProgress = "1060";
            }
        }
        GunBloodGameData.Instance.MainPlayer.ShootController.ResetAimDirection(1);
        // Started on this component, so CharacterLoader.StopAllCoroutines does not stop it, but
        // StopAllCoroutines in Init does.
        StartCoroutine(CharacterLoader.Instance.CallOpponent());
        StageTrigger.DestroyAllTrigger();
        OnStageEnter();
        DamageBox_Warrior.Clear();
        Projectile_Evo.Clear();
        GameEnd = false;
    }
    void SwitchDirectionToRight()
    {
        GunBloodGameData.Instance.MainPlayer.SwitchDirection(1);
    }
    void OnCharacterDead(object sender, EventArgs e)
    {
        // The sender must be a Character and the args a DeathEventArgs, or the casts throw.
        Character _c = (Character)sender;


        // A player death posts GAME_FAIL and stops spawning only the first time; later deaths just
        // keep GameEnd true.
        if (_c is Player)
        {
            if (!GameEnd)
            {
                Singleton<XJEventManager>.Instance.PostNotification("GAME_FAIL", _c, EventArgs.Empty);
                CharacterLoader.Instance.StopAllCoroutines();
            }
            GameEnd = true;
        }

        // The dead character is removed from the list matching its team type in the event args.
        if (((DeathEventArgs)e).TeamType == TeamType.Opponent)
        {
            CharacterLoader.Instance.OpponentTeamList.Remove((Character)sender);
        }
        
        else if (((DeathEventArgs)e).TeamType == TeamType.Player)
        {
            CharacterLoader.Instance.PlayerTeamList.Remove((Character)sender);
        }

        killCount++;
        // Collects after the 100th, 200th and every further hundredth death.
        if (killCount % 100 == 0)
        {
           GC.Collect();
            Debugx.Log("System.GC执行");
        }
    }

    void OnStageClear(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// 保存主线任务的进度
    /// </summary>
    void SaveMainMissionProgress()
    {
        // Same check as in Reset, except a stage equal to the saved progress also passes here.
        if (!GameData.Instance.stageDataDictionary[GunBloodGameData.Instance.currentStageId].nextStageId.Equals("-1") && int.Parse(GunBloodGameData.Instance.currentStageId) >= int.Parse(GameData.Instance.profileDictionary["0"].MainMissionProgress) && !GunBloodGameData.Instance.currentStageId.Equals("1097") && !GunBloodGameData.Instance.currentStageId.Equals("1098") && !GunBloodGameData.Instance.currentStageId.Equals("1099"))
        {
            GameData.Instance.profileDictionary["0"].MainMissionProgress = GunBloodGameData.Instance.currentStageId;
        }
    }
    /// <summary>
    /// 回到主页
    /// </summary>
    void BackToHome()
    {
        Singleton<SMSceneManager>.Instance.LoadScreen("HomeScene");
    }
    public void OnStageEnter()
    {
        // The null check skips raising when nothing has subscribed.
        if (StageEnter != null)
        {
            StageEnter(this, EventArgs.Empty);
        }
    }
}
