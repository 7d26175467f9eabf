/*
 * Monster is a pooled enemy or ally character. Init runs on every spawn, and the first call also
 * runs InitOnlyOnce to cache child components and set up controllers and movements, while later
 * calls reset time scale, pending pool returns and each movement. Each frame, DoUpdate lets the AI
 * choose nextMovement, and TransitionMovementControl turns that choice, or an attack that wants to
 * fire, into activeMovement. Translate turns vertical motion that would leave the character's
 * height band into horizontal motion, then EdgeDetection clamps the position to the scene bounds.
 * A STAGE_RESTART event returns the monster to the pool, and Kill announces the death and, in
 * endless mode, counts opponent kills.
 */
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

public class Monster : Character {
	
	/// <summary>
	/// Stays false until the end of the first Init, so InitOnlyOnce runs on the first spawn only
	/// and every later Init takes the reset branch instead.
	/// </summary>
	bool hasInitOnce = false;
    /// <summary>
    /// 高度差
    /// </summary>
    private float YDistance_Total = 0f;//最小值 - 最大值
    private float YDistance_Mine = 0f;//最小值 - 自身位置
    private float scaleDelta = 0f;
    private float currentScale = 0f;
    private float localScale = 0f;
    int leftHitCount = 0;
    int rightHitCount = 0;
    public float BlastUp_baseY;
    private RaycastHit2D[] leftRaycastHit2D = new RaycastHit2D[4];
    private RaycastHit2D[] rightRaycastHit2D = new RaycastHit2D[4];

    #region 占网格系统使用的4个边界值
    /// <summary>
    /// Copied from the scene's PointConfig on every Init; EdgeDetection clamps x between the left
    /// and right edges and caps y at the top edge, with no lower y limit.
    /// </summary>
    private float edge_leftX = 0f;
    private float edge_rightX = 0f;
    private float edge_topY = 0f;
    #endregion

    #region 敌方角色在固定层的上下坐标范围
    private float groundYMax = 0f;
    private float groundYMin = 0f;
    private float skyYMax = 0f;
    private float skyYMin = 0f;
    #endregion

    #region 敌方角色在固定层的SortingOrder范围
    private int GroundSortingOrderMax = 0;
    private int GroundSortingOrderMin = 0;
    private int SkySortingOrderMax = 0;
    private int SkySortingOrderMin = 0;
    #endregion

    private float calculatedOrder = 0;

    /// <summary>
    /// Cleared by Init and set by Kill.
    /// </summary>
    public virtual bool IsDead { get; set; }
    public virtual string AIID { get; set; }
    public virtual bool IgnoreBase { get; set; }


    public virtual Transform Skeleton { get; set; }
    public virtual MeshRenderer[] SkeletonMeshRender { get; set; }

    /// <summary>
    /// Rebuilt at the end of each Init; GetComponentsInChildren includes this root Transform and by
    /// default skips inactive children.
    /// </summary>
    public Transform[] allTranArray;
    public virtual Canvas Canvas { get; set; }
	
	public FollowRotator FollowRotator { get; set; }
    /// <summary>
    /// True for 0.1 seconds of scaled time after each Init, until the invoked JustBornEnd clears
    /// it.
    /// </summary>
    public bool JustBorn { get; set; }


    /// <summary>
    /// The listener is added on enable and removed on disable, so only active monsters react to a
    /// stage restart by returning to the pool.
    /// </summary>
    private void OnEnable()
    {
        Singleton<XJEventManager>.Instance.AddListener("STAGE_RESTART", OnStageRestart);
    }

    private void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("STAGE_RESTART", OnStageRestart);
    }

    /// <summary>
    /// Expects children named Canvas, Skeleton, Collider and Point: Find returns null for a missing
    /// child, and the GetComponent call on it would then throw. Each controller is initialised with
    /// this monster before InitMovement, and the AI is initialised last.
    /// </summary>
    private void InitOnlyOnce()
    {
        BlastUpMovement = GetComponent<BlastUpMovement>();
        StandUpMovement = GetComponent<StandUpMovement>();
        Canvas = transform.Find("Canvas").GetComponent<Canvas>();
        Skeleton = transform.Find("Skeleton");
        SkeletonMeshRender = Skeleton.GetComponentsInChildren<MeshRenderer>();//SkeletonController的数据不能满足需求，换一种方式来获取SKele下的所有MeshRenderer
        // Forces every skeleton MeshRenderer onto the Character sorting layer; Init sets the same
        // layer name on SkeletonController on every spawn.
        for (int i = 0; i < SkeletonMeshRender.Length; i++)
        {
            SkeletonMeshRender[i].sortingLayerName = "Character";
        }
        CharacterHurtBox = transform.Find("Collider").GetComponent<CharacterHurtBox>();
		this.FollowRotator = this.GetComponentInChildren<FollowRotator>();

        input = GetComponent<BaseInput>();
        ai = GetComponent<BaseAI>();
		// FollowRotator is optional; a monster without one skips its Init.
		if (this.FollowRotator != null) 
		{
			this.FollowRotator.Init ();
		}


        BuffList = new System.Collections.Generic.List<Buff>();

        SkeletonController = transform.Find("Skeleton").GetComponent<SkeletonController>();
        SkeletonController.Init(this);

        ColliderController = transform.Find("Collider").GetComponent<ColliderController>();
        ColliderController.Init(this);

        CharacterUIController = transform.Find("Canvas").GetComponent<CharacterUIController>();
        CharacterUIController.Init(this);

        PointController = transform.Find("Point").GetComponent<PointController>();
        PointController.Init(this);

        InitMovement();

        if (ai != null)
        {
            ai.Init(this);
        }

        
    }

    /// <summary>
    /// CharacterData is assigned first because CalculateProperty below reads it. Near the end,
    /// activeMovement and nextMovement are cleared and LaunchMovement is invoked only after
    /// MovementRunDelay, so a freshly spawned monster has no active movement during that delay.
    /// </summary>
    public void Init(TeamType teamType, CharacterData characterData, StandInGroundLine gl)
    {
        this.TeamType = teamType;
        this.CharacterData = characterData;

        JustBorn = true;
        IsDead = false;
        Invoke("JustBornEnd", 0.1f);

        // This reset runs before InitOnlyOnce, which is where this class fetches the BaseAI
        // component, so on a first spawn it only runs if ai was already set.
        if (ai != null)
        {
            ai.Reset();
        }

        if (hasInitOnce == false)//hasInitOnce的标记主要是为了在第一次初始化的时候去获取一些重复使用的但是初始化一次就行了的组件，以及指定一些之后不会再改变的值，节省性能
        {
            InitOnlyOnce();
        }
        else
        {
            // Reuse path: time scale returns to 1, a ReturnToPool still scheduled from the
            // previous life is cancelled so it cannot pull the reused monster back, and each
            // cached movement is reset.
            timeScale = 1f;
            CancelInvoke("ReturnToPool");
            for (int i = 0; i < movements.Length; i++)
            {
                movements[i].Reset();
            }
        }

        edge_leftX = FightSceneManager.Instance.PointConfig.MoveRangeX_Min;
        edge_rightX = FightSceneManager.Instance.PointConfig.MoveRangeX_Max;
        edge_topY = FightSceneManager.Instance.PointConfig.FlyRangeY_Max;

        GroundSortingOrderMax = ZendaRa.StrategyGameKit.CharacterLoader.Instance.GroundSortingOrderMax;
        GroundSortingOrderMin = ZendaRa.StrategyGameKit.CharacterLoader.Instance.GroundSortingOrderMin;
        SkySortingOrderMax = ZendaRa.StrategyGameKit.CharacterLoader.Instance.SkySortingOrderMax;
        SkySortingOrderMin = ZendaRa.StrategyGameKit.CharacterLoader.Instance.SkySortingOrderMin;

        CharacterUIController.EnableHpBar(true);
        for (int i = 0; i < SkeletonController.SkeletonAnimation.Length; i++)
        {
            SkeletonController.SkeletonAnimation[i].CharacterIsPooled = false;
        }
        CharacterHurtBox.Init(this);

        // Opponents get a collider layer matching their ground line, e.g. Ground2 maps to Enemy2;
        // a ground line outside these five cases leaves the layer unchanged. They are then turned
        // to face -1.
        if (teamType == TeamType.Opponent)//默认是敌方
        {
            switch (gl)
            {
                case StandInGroundLine.Ground:
                    ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Enemy"));
                    break;
                case StandInGroundLine.Ground1:
                    ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Enemy1"));
                    break;
                case StandInGroundLine.Ground2:
                    ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Enemy2"));
                    break;
                case StandInGroundLine.Ground3:
                    ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Enemy3"));
                    break;
                case StandInGroundLine.Ground4:
                    ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Enemy4"));
                    break;

            }
            SwitchDirection(-1);
        }
        else//_TeamType为Player
        {
            // Any non-opponent team gets the Player layer.
            ColliderController.SetAllLayerMask(LayerMask.NameToLayer("Player"));
        }
        ColliderController.ColliderEnabled = true;

        // Players always recompute stats. Opponents recompute only when npcData is present, after
        // its attack, defence and hp are copied into CharacterData; otherwise their stats keep the
        // values they had before this Init.
        if (teamType == TeamType.Player)
        {
            CalculateProperty();
        }
        else
        {
            if (characterData.npcData != null)
            {
                CharacterData.attackValue = characterData.npcData.attack;
                CharacterData.defenceValue = characterData.npcData.defence;
                CharacterData.hpValue = characterData.npcData.hp;
                AIID = characterData.npcData.aiId + "";
                CalculateProperty();
            }
        }

        
        SkeletonController.SortingLayerName = "Character";
        facingDirection = SkeletonController.transform.localScale.x < 0 ? 1 : -1;
        SetBlood(MaxBlood, false);
        previousBlood = blood;

        BuffSystem.GetInstance().ForceRemoveAllBuff(this);//清除身上所有的Buff

        SkeletonController.Reset();
        ColliderController.Reset();
        CharacterUIController.Reset();
        PointController.Reset();

        ColliderController.RagdollSwitch(false);

        activeMovement = null;
        nextMovement = null;

        Invoke("LaunchMovement", MovementRunDelay);

        hasInitOnce = true;

        allTranArray = transform.GetComponentsInChildren<Transform>();

    }

    protected override void InitMovement()
    {
        base.InitMovement();
    }


    /// <summary>
    /// 计算属性
    /// 这个方法也被Player调用
    /// </summary>
    public override void CalculateProperty()
    {
        //npc的计算属性
        if (CharacterData.level == 0 )//npc
        {
            AttackValue = CharacterData.attackValue;
            DefenceValue = CharacterData.defenceValue;
            MaxBlood = CharacterData.hpValue;
        }
        //需要检索装备表
        else
        {
            
        }
    }

    /// <summary>
    /// Attack cooldowns tick every frame. The AI is asked to Decide when its timer fires, or
    /// otherwise when Sense reports something; Sense is not called on frames where the timer fired,
    /// and when neither is true nextMovement keeps its previous value.
    /// </summary>
    protected override void DoUpdate()
    {
        base.DoUpdate();

        if (Attacks != null)
        {
            Attacks.RunCD();
        }

        if (ai != null)
        {
            if (ai.UpdateTimer())
            {
                nextMovement = ai.Decide();
            }
            else if (ai.Sense())
            {
                nextMovement = ai.Decide();
            }
        }


    }

    /// <summary>
    /// Death is terminal: once DeathMovement is active, no other movement can take over.
    /// </summary>
    protected override void TransitionMovementControl()
    {
        if (activeMovement == DeathMovement)
        {
            return;
        }

        for (int i = 0; i < movements.Length; i++)
        {
            if (movements[i].enabled)
            {
                // Attacks may only take over from ground, idle or attack movements. The first
                // enabled Attacks that wants to attack ends the scan, even when it already holds
                // control.
                if (movements[i] is Attacks)
                {
                    if (activeMovement == GroundMovement
                        || activeMovement == IdleMovement
 					    || activeMovement == Attacks)
                    {
                        // The cast result is used unchecked, so any Attacks in movements must be
                        // an Attacks_Customized.
                        Attacks_Customized attackMovement = movements[i] as Attacks_Customized;
                        if (attackMovement.WantsAttack())
                        {
                            if (activeMovement != RollingMovement)
                            {
                                if (activeMovement != movements[i])
                                {
                                    activeMovement.LosingControl();
                                    movements[i].GainingControl();
                                    activeMovement = movements[i];
                                    OnMovementChanged();
                                }
                            }
                            //为了保证上面的if语句块只执行一次，对其进行强制跳出循环的操作
                            break;
                        }
                    }
                }
            }
        }

        //给MonsterAI专用的，如果ActiveMovement很重要，强制ActiveMovement不被非Attack的动作打断
        //这段代码是为了让Walk不会强行打断BlastUpMovement而加上的（在类似BlastUpMovement这样的时刻需要稳固ActiveMovement
        if (activeMovement != null && activeMovement.enabled
              && activeMovement.ForceMaintainControl() && activeMovement != DeathMovement
              && activeMovement != BlastUpMovement
              && activeMovement != DizzyMovement
              && activeMovement != RollingMovement)
        {
            return;
        }
        // Non-attack handoff: when the AI's nextMovement is a different movement, the old one
        // loses control before the new one gains it.
        for (int i = 0; i < movements.Length; i++)
        {
            if (nextMovement == movements[i] && !(movements[i] is Attacks))//4.21追加2个条件：nextMovement不等于当前正在执行的activeMovement 并且不是Attack类型的动作，解决了必须按两下跳才能攻击的问题 
            {
                if (activeMovement != movements[i])
                {
                    activeMovement.LosingControl();
                    nextMovement.GainingControl();
                    activeMovement = movements[i];
                    OnMovementChanged();
                }
            }
        }
        // Any non-null nextMovement becomes activeMovement here, including an Attacks chosen by
        // the AI, for which the loop above made no LosingControl or GainingControl calls.
        if (nextMovement != null)
        {
            activeMovement = nextMovement;
        }
    }

    /// <summary>
    /// Unless BlastUp is active, a step that would carry a Ground, Sky or Ceiling monster further
    /// outside its y range becomes a horizontal step of the same length in the facing direction.
    /// Example: above the range, facing -1, with x 3 and y 4, the step becomes x -5, y 0. Steps
    /// back toward the range, and all steps inside it, pass unchanged.
    /// </summary>
    public override void Translate(float x, float y)
    {
        if (activeMovement != BlastUpMovement)//在BlastUpMovement时，强制打断符合CharacterType的运动限制
        {
            if (CharacterData.selfType == CharacterType.Ground)
            {
                if (transform.position.y > ZendaRa.StrategyGameKit.CharacterLoader.Instance.groundYRange.y)
                {
                    if (y > 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
                else if (transform.position.y < ZendaRa.StrategyGameKit.CharacterLoader.Instance.groundYRange.x)
                {
                    if (y < 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
            }
            else if (CharacterData.selfType == CharacterType.Sky)
            {
                if (transform.position.y > ZendaRa.StrategyGameKit.CharacterLoader.Instance.skyYRange.y)
                {
                    if (y > 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
                else if (transform.position.y < ZendaRa.StrategyGameKit.CharacterLoader.Instance.skyYRange.x)
                {
                    if (y < 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
            }
            else if (CharacterData.selfType == CharacterType.Ceiling)
            {
                if (transform.position.y > ZendaRa.StrategyGameKit.CharacterLoader.Instance.ceilingYRange.y)
                {
                    if (y > 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
                else if (transform.position.y < ZendaRa.StrategyGameKit.CharacterLoader.Instance.ceilingYRange.x)
                {
                    if (y < 0)
                    {
                        x = Mathf.Sqrt(x * x + y * y) * facingDirection;
                        y = 0;
                    }
                }
            }
        }

        // The scaled step is also stored as CurrentVelocity, and then the position is clamped to
        // the scene edges.
        transform.Translate(x * timeScale, y * timeScale, 0, Space.World);
        CurrentVelocity = new Vector2(x * timeScale, y * timeScale);

        EdgeDetection();
    }

    public void ApplyMySideCollisions()//以下代码用于检测自己同侧之间的碰撞情况，已经弃用了
    {
        leftHitCount = Physics2D.RaycastNonAlloc(new Vector2(transform.position.x, transform.position.y + 0.5f), Vector2.left, leftRaycastHit2D, 0.5f);
        rightHitCount = Physics2D.RaycastNonAlloc(new Vector2(transform.position.x, transform.position.y + 0.5f), Vector2.right, rightRaycastHit2D, 0.5f);
        for (int i = 0; i < leftHitCount; i++)
        {
            if (leftRaycastHit2D[i].GetCharacter() != null)
            {
                if (leftRaycastHit2D[i].GetCharacter()!= this)
                {
                    Debugx.Log("发现左侧有人挡着");
                }
            }
        }
        for (int i = 0; i < rightHitCount; i++)
        {
            if (rightRaycastHit2D[i].GetCharacter() != null)
            {
                if (rightRaycastHit2D[i].GetCharacter() != this)
                {
                    Debugx.Log("发现右侧有人挡着");
                }
            }
        }
        leftHitCount = 0;
        rightHitCount = 0;

    }

    /// <summary>
    /// The base class is called first, and the mirroring below only happens when the direction
    /// actually changes. The skeleton's x scale is negated rather than set from the direction, and
    /// the Point and Collider transforms copy that scale so attack points and hitboxes mirror with
    /// the body; z scale is forced to 1.
    /// </summary>
    public override void SwitchDirection(int direction)
    {
        base.SwitchDirection(direction);

        if (FacingDirection != direction)
        {
			
            FacingDirection = direction;
            Skeleton.localScale = new Vector3(Skeleton.localScale.x * -1, Skeleton.localScale.y, 1);
            PointController.transform.localScale = Skeleton.localScale;
            ColliderController.transform.localScale = Skeleton.localScale;
            OnSwitchDirection();
        }
    }

    /// <summary>
    /// 面向敌方基地
    /// </summary>
    public void FaceOpponentBase()
    {
        if (TeamType == TeamType.Opponent)
        {
            if (transform.position.x > FightSceneManager.Instance.PlayerBase.transform.position.x)
            {
                SwitchDirection(-1);
            }
            else
            {
                SwitchDirection(1);
            }
        }
        else
        {
            if (transform.position.x > FightSceneManager.Instance.EnemyBase.transform.position.x)
            {
                SwitchDirection(-1);
            }
            else
            {
                SwitchDirection(1);
            }
        }
    }

    private void ChangeScale()
    {
        if (CharacterData.selfType == CharacterType.Ground || CharacterData.selfType == CharacterType.Ceiling || CharacterData.selfType == CharacterType.Sky)
        {
            YDistance_Mine = this.transform.position.y - ZendaRa.StrategyGameKit.CharacterLoader.Instance.groundYRange.x;
        }
        if (CharacterData.selfType == CharacterType.Sky)
        {
            YDistance_Mine = this.transform.position.y - ZendaRa.StrategyGameKit.CharacterLoader.Instance.skyYRange.x;
        }

        currentScale = 1f - YDistance_Mine * scaleDelta / YDistance_Total;


        if (FacingDirection == -1)
        {
            Skeleton.localScale = new Vector3(-currentScale, currentScale, currentScale);
        }
        if (FacingDirection == 1)
        {
            Skeleton.localScale = new Vector3(currentScale, currentScale, currentScale);
        }
        localScale = Skeleton.localScale.y;
    }

    private void ChangeSortingOrder()
    {
        //同Player进行SortingOrder的自动计算
        SkeletonController.SortingOrder = (int)(((int)(-transform.position.y * 10f) * 1f / 10f) * 1000f);

    }

    public void StartBlastUp()//启用BlastUp动作
    {
        grounded = false;
        BlastUp_baseY = transform.position.y;
    }
    /// <summary>
    /// Sets activeMovement directly, with no LosingControl or GainingControl calls on either
    /// movement.
    /// </summary>
    public void FinishBlastUp()//结束BlastUp，回到IdleMovement
    {
        activeMovement = IdleMovement;
    }


    /// <summary>
    /// 限制Monster的移动世界，让其只能在这个世界中移动
    /// </summary>
    public void EdgeDetection()
    {
        if (transform.position.x < edge_leftX)
        {
            transform.position = new Vector3(edge_leftX, transform.position.y, 0);
        }
        if (transform.position.x > edge_rightX)
        {
            transform.position = new Vector3(edge_rightX, transform.position.y, 0);
        }
        if (transform.position.y > edge_topY)
        {
            transform.position = new Vector3(transform.position.x, edge_topY, 0);
        }
    }



    /// <summary>
    /// 杀死角色
    /// </summary>
    public override void Kill(DamageInfo info)
    {
        base.Kill(info);

        IsDead = true;
        
        Singleton<XJEventManager>.Instance.PostNotification("CHARACTER_DEAD", this, new DeathEventArgs(this, TeamType));

        

        //如果是无尽模式，敌方角色死亡会使得击杀数+1（以后要更变击杀数的规则可以在这里修改）
        if (GunBloodGameData.Instance.currentGameMode == iEndlessMode.Play)//无尽模式
        {
            // Each opponent kill adds one to the GunBloodGameData counter and to the stored
            // HighScore, which grows across all runs rather than per run: e.g. a stored 41 becomes
            // 42. PlayerPrefs holds the value in memory until Unity saves it on quit or on an
            // explicit Save call.
            if (TeamType == TeamType.Opponent)//只有敌方阵营死亡才算击杀
            {
                int HighScore = PlayerPrefs.GetInt("HighScore", 0);

                GunBloodGameData.Instance.EndlessTotalFuck++;
                
                HighScore++;
                PlayerPrefs.SetInt("HighScore", HighScore);//获得存储的提高的击杀数，写入内存
            }
        }
    }

    private void JustBornEnd()
    {
        JustBorn = false;
    }

    /// <summary>
    /// Handler for STAGE_RESTART; the event's sender and arguments are ignored.
    /// </summary>
    private void OnStageRestart(object sender, System.EventArgs e)
    {
        ReturnToPool();
    }
}
