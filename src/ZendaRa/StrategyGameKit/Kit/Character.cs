/*
 * Runs a pooled combat unit as a state machine over its child Movement components, choosing one
 * active movement each frame and raising events that the hp bar, animation bridge and other
 * listeners subscribe to. Character gathers the movements, moves control between them from
 * NextMovement requests and attack checks, and takes damage, buffs and death through OnDamage,
 * NextMovement and Kill. Player wires its child controllers by object name, loads its stats from
 * npc data, registers itself as the main player and starts movement after MovementRunDelay with
 * Invoke. Its DoUpdate turns touch input into movement requests. ReturnToPool clears the movement
 * fields, so a reused object stays inert until it is launched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// A pooled unit. Each frame: DoUpdate, TransitionMovementControl, the active movement's DoMove,
    /// then ChangeAnimationState when the active movement or its state changed. Nothing runs until
    /// LaunchMovement has given control to IdleMovement.
    /// </summary>
    public class Character : MonoBehaviour, IMovement, IController, ICharacterEvent
    {
        /// <summary>
        /// The movement requested by input, AI, buffs or damage. TransitionMovementControl does not
        /// clear it after a switch, so it stays equal to activeMovement, and the next ==
        /// activeMovement test keeps the switch from repeating.
        /// </summary>
        protected Movement nextMovement;
        protected Movement activeMovement;
        /// <summary>
        /// Used as a sign multiplier, for example in ShootController.ResetAimDirection, where the
        /// aim point is 10 * direction units ahead.
        /// </summary>
        protected int facingDirection = 1;
        /// <summary>
        /// Scales every Translate step. Update compares it with animatedTimeScale to detect a
        /// change and announce it once.
        /// </summary>
        protected float timeScale = 1f;
        protected float blood;
        /// <summary>
        /// Holds the blood value from before the most recent SetBlood call.
        /// </summary>
        protected float previousBlood;
        protected BaseInput input;
        protected BaseAI ai;
        protected bool grounded = true;

        /// <summary>
        /// These three fields record what was last announced to listeners, so ChangeAnimationState
        /// and TimeScaleChangeEvent fire only when something differs. LaunchMovement nulls
        /// animatedMovement to force a fresh announcement.
        /// </summary>
        private Movement animatedMovement;
        private AnimationState animatedState;
        private float animatedTimeScale = 1f;

        public event EventHandlerEx<float> ChangeHPEvent;
        public event EventHandlerEx<AnimationEventArgs> ChangeAnimationState;
        public event EventHandlerEx ChangeMovement;
        public event EventHandlerEx SwitchFaceDireciton;
        public event EventHandlerEx<HitEventArgs> HitEvent;
        public event EventHandlerEx<DamageInfo, Vector2> DamagedEvent;
        public event EventHandlerEx DeadEvent;
        public event EventHandlerEx BornEvent;
        public event EventHandlerEx<TimeScaleChangeEventArgs> TimeScaleChangeEvent;
        public event EventHandlerEx TranslateEvent;
        public event EventHandlerEx FinishAttackEvent;

        public Movement[] movements { get; set; }
        public BlastUpMovement BlastUpMovement { get; set; }
        public StandUpMovement StandUpMovement { get; set; }
        public Freezemovement Freezemovement { get; set; }
        public DizzyMovement DizzyMovement { get; set; }
        public GroundMovement GroundMovement { get; set; }
        public IdleMovement IdleMovement { get; set; }
        public DamageMovement DamageMovement { get; set; }
        public DeathMovement DeathMovement { get; set; }
        public DodgeMovement DodgeMovement { get; set; }
        public RollingMovement RollingMovement { get; set; }
        public JumpMovement JumpMovement { get; set; }
        public PoseMovement PoseMovement { get; set; }
        public FallMovement FallMovement { get; set; }
        public Attacks_Customized Attacks { get; set; }
        public StruggleMovement StruggleMovement { get; set; }

        public SkeletonController SkeletonController { get; set; }
        public ColliderController ColliderController { get; set; }
        public CharacterUIController CharacterUIController { get; set; }
        public PointController PointController { get; set; }
        public AnimationBridge AnimationBridge { get; set; }
        public CharacterHurtBox CharacterHurtBox { get; set; }

        public CharacterData CharacterData { get; set; }
        public TeamType TeamType { get; set; }
        public Vector3 BornPosition { get; set; }
        public int InstanceId { get; set; }
        public List<Buff> BuffList { get; set; }
        public float MaxBlood { get; set; }
        public float AttackValue { get; set; }
        public float DefenceValue { get; set; }
        /// <summary>
        /// Seconds that Player.Init waits, through Invoke, before LaunchMovement runs. It defaults
        /// to 0.
        /// </summary>
        protected float MovementRunDelay { get; set; }
        protected Vector2 CurrentVelocity { get; set; }

        /// <summary>
        /// Death, once asked for, wins over any movement asked for after it.
        /// </summary>
        public Movement NextMovement { get { return nextMovement; } set { if (nextMovement == null || nextMovement != DeathMovement) nextMovement = value; } }
        public Movement CurrentMovement { get { return activeMovement; } }
        public int FacingDirection { get { return facingDirection; } set { facingDirection = value; } }
        public float TimeScale { get { return timeScale; } }
        public float Blood { get { return blood; } }
        public BaseInput Input { get { return input; } }

        private void Update()
        {
            // activeMovement is also null after Player.Init clears it and after ReturnToPool, so a
            // pooled or unlaunched unit does nothing here.
            if (activeMovement == null)
            {
                return;
            }
            DoUpdate();
            TransitionMovementControl();
            // A disabled active movement keeps control but skips its DoMove.
            // TransitionMovementControl then also ignores its ForceMaintainControl.
            if (activeMovement.enabled)
            {
                activeMovement.DoMove();
            }
            // Comparing the state as well as the movement means that a movement changing its own
            // AnimationState re-announces the animation without any change of control.
            if (activeMovement != animatedMovement || activeMovement.AnimationState != animatedState)
            {
                animatedMovement = activeMovement;
                animatedState = activeMovement.AnimationState;
                if (ChangeAnimationState != null)
                {
                    // Loop is false only for DeathMovement, so every other state's animation
                    // repeats.
                    ChangeAnimationState(this, new AnimationEventArgs { State = animatedState, Loop = !(activeMovement is DeathMovement) });
                }
            }
            if (timeScale != animatedTimeScale)
            {
                animatedTimeScale = timeScale;
                // The event args are empty, so listeners read TimeScale themselves, as
                // AnimationBridge does.
                if (TimeScaleChangeEvent != null)
                {
                    TimeScaleChangeEvent(this, new TimeScaleChangeEventArgs());
                }
            }
        }

        protected virtual void InitMovement()
        {
            AnimationBridge = GetComponentInChildren<AnimationBridge>();
            movements = GetComponentsInChildren<Movement>();
            // Each component fills the slot of the first type it matches, so a subclass lands in
            // its base's slot; for example, a DamageMovement_Common becomes DamageMovement. If two
            // components match the same slot, the later one found wins.
            foreach (Movement m in movements)
            {
                if (m is IdleMovement idle) IdleMovement = idle;
                else if (m is GroundMovement ground) GroundMovement = ground;
                else if (m is DamageMovement damage) DamageMovement = damage;
                else if (m is DeathMovement death) DeathMovement = death;
                else if (m is BlastUpMovement blastUp) BlastUpMovement = blastUp;
                else if (m is StandUpMovement standUp) StandUpMovement = standUp;
                else if (m is Freezemovement freeze) Freezemovement = freeze;
                else if (m is DizzyMovement dizzy) DizzyMovement = dizzy;
                else if (m is DodgeMovement dodge) DodgeMovement = dodge;
                else if (m is RollingMovement rolling) RollingMovement = rolling;
                else if (m is JumpMovement jump) JumpMovement = jump;
                else if (m is PoseMovement pose) PoseMovement = pose;
                else if (m is FallMovement fall) FallMovement = fall;
                else if (m is StruggleMovement struggle) StruggleMovement = struggle;
                else if (m is Attacks_Customized attacks) Attacks = attacks;
            }
            // Init runs in a second pass so that every slot is already assigned before any
            // movement initialises.
            foreach (Movement m in movements)
            {
                m.Init(this);
            }
        }

        /// <summary>
        /// Invoked after the delay set in Player.Init. It needs IdleMovement to be present. Nulling
        /// animatedMovement makes the next Update send the idle animation even if it matches the
        /// one last shown before pooling.
        /// </summary>
        public void LaunchMovement()
        {
            animatedMovement = null;
            activeMovement = IdleMovement;
            activeMovement.GainingControl();
            OnMovementChanged();
        }

        protected virtual void DoUpdate()
        {
        }

        /// <summary>
        /// An attack that wants to fire takes over from idle or ground; otherwise the next movement
        /// takes control unless the active one holds it. Death is final.
        /// </summary>
        protected virtual void TransitionMovementControl()
        {
            if (activeMovement == DeathMovement)
            {
                return;
            }
            Movement next = nextMovement;
            // The attack branch is taken only from idle or ground. It bypasses the null,
            // same-movement and ForceMaintainControl checks below, so a pending request from
            // elsewhere is overridden that frame.
            if (Attacks != null && Attacks.enabled && (activeMovement == IdleMovement || activeMovement == GroundMovement) && Attacks.WantsAttack())
            {
                next = Attacks;
            }
            else if (next == null || next == activeMovement || (activeMovement.enabled && activeMovement.ForceMaintainControl()))
            {
                return;
            }
            // The old movement releases control before the new one takes it. Because Update calls
            // DoMove after this method, the new movement moves in the same frame it gains control.
            activeMovement.LosingControl();
            next.GainingControl();
            activeMovement = next;
            OnMovementChanged();
        }

        protected void OnMovementChanged()
        {
            if (ChangeMovement != null)
            {
                ChangeMovement(this);
            }
        }

        public virtual void CalculateProperty()
        {
            // Player overrides this to read npc data and the current attack instead.
            AttackValue = CharacterData.attackValue;
            DefenceValue = CharacterData.defenceValue;
            MaxBlood = CharacterData.hpValue;
        }

        /// <summary>
        /// The value is stored without clamping to 0..MaxBlood. Player.Init passes notify false at
        /// spawn and then refreshes the bar through CharacterUIController.Reset.
        /// </summary>
        public void SetBlood(float value, bool notify)
        {
            previousBlood = blood;
            blood = value;
            if (notify && ChangeHPEvent != null)
            {
                ChangeHPEvent(this, blood);
            }
        }

        public bool ContainsBuff(BuffType buffType)
        {
            // A unit whose BuffList was never created reads as having no buffs instead of
            // throwing.
            if (BuffList == null)
            {
                return false;
            }
            foreach (Buff buff in BuffList)
            {
                if (buff.BuffInfo.BuffData.buffType == buffType)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void Translate(float x, float y)
        {
            // x and y are world units for this one call, not per second. With timeScale 0.5,
            // Translate(2, 0) moves 1 unit and sets CurrentVelocity to (1, 0).
            transform.Translate(x * timeScale, y * timeScale, 0, Space.World);
            CurrentVelocity = new Vector2(x * timeScale, y * timeScale);
            if (TranslateEvent != null)
            {
                TranslateEvent(this);
            }
        }

        /// <summary>
        /// Leaves FacingDirection alone: subclasses flip and then call OnSwitchDirection.
        /// </summary>
        public virtual void SwitchDirection(int direction)
        {
        }

        protected void OnSwitchDirection()
        {
            if (SwitchFaceDireciton != null)
            {
                SwitchFaceDireciton(this);
            }
        }

        public void PushCharacter(float distance, float time, int direction)
        {
            StartCoroutine(Push(distance, time, direction));
        }

        private IEnumerator Push(float distance, float time, int direction)
        {
            // Each frame moves distance * deltaTime / time. With distance 3 and time 0.5 at
            // deltaTime 0.02, that is 0.12 per frame over about 25 frames, or about 3 units,
            // further scaled by timeScale inside Translate. A time of 0 or less moves nothing.
            for (float t = 0f; t < time; t += Time.deltaTime)
            {
                Translate(direction * distance * Time.deltaTime / time, 0f);
                yield return null;
            }
        }

        /// <summary>
        /// Hands the hit to the damage movement (a hit during its hold restarts it) before the hurt box
        /// and the listeners ask for other movements.
        /// </summary>
        public void OnDamage(DamageInfo info, Vector2 hpChanged)
        {
            // The hurt box reacts only when a damage movement exists. DamageInfo is set before the
            // events fire, so listeners see this hit's info.
            if (DamageMovement != null)
            {
                CharacterHurtBox.Damage();
                DamageMovement.DamageInfo = info;
                // The restart applies only when the damage movement is already in control and is
                // the DamageMovement_Common subtype.
                if (activeMovement == DamageMovement && DamageMovement is DamageMovement_Common common)
                {
                    common.RepeatGainingControl();
                }
            }
            if (DamagedEvent != null)
            {
                DamagedEvent(this, info, hpChanged);
            }
            if (HitEvent != null)
            {
                HitEvent(this, new HitEventArgs { DamageBox_Warrior = info.DamageBox, Collider2D = info.Collider2D });
            }
        }

        /// <summary>
        /// The base class only raises DeadEvent. It changes neither blood nor NextMovement.
        /// </summary>
        public virtual void Kill(DamageInfo info)
        {
            if (DeadEvent != null)
            {
                DeadEvent(this);
            }
        }

        public void OnBorn()
        {
            if (BornEvent != null)
            {
                BornEvent(this);
            }
        }

        public void ReturnToPool()
        {
            // Cancels a pending delayed ReturnToPool, so an explicit call is not followed by a
            // second one.
            CancelInvoke("ReturnToPool");
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Writing the fields directly bypasses NextMovement's death lock, so a unit that died
            // can be launched again after reuse.
            activeMovement = null;
            nextMovement = null;
            ResourceManager.Instance.ReturnObjectToPool(gameObject);
        }
    }
}

/// <summary>
/// The touch-driven hero. Init gathers the same parts a Monster does and makes this the main player.
/// </summary>
public class Player : Character
{
    public ShootController ShootController { get; set; }
    public AmmoMovement AmmoMovement { get; set; }

    /// <summary>
    /// Order matters here. The skeleton and collider controllers initialise before InitMovement.
    /// InitMovement must come before ShootController.Init and CalculateProperty, because both read
    /// Attacks. SetBlood must follow CalculateProperty so that MaxBlood is set. The children
    /// "Skeleton", "Collider", "Canvas" and "Point" must exist.
    /// </summary>
    public void Init(TeamType teamType, CharacterData characterData)
    {
        TeamType = teamType;
        CharacterData = characterData;
        // Missing npc data is filled from the dictionary by Id. An Id that is not in the
        // dictionary throws KeyNotFoundException.
        if (characterData.npcData == null)
        {
            characterData.npcData = GameData.Instance.nPCDataDictionary[characterData.Id];
        }
        input = GetComponent<BaseInput>();
        BuffList = new List<Buff>();
        SkeletonController = transform.Find("Skeleton").GetComponent<SkeletonController>();
        SkeletonController.Init(this);
        ColliderController = transform.Find("Collider").GetComponent<ColliderController>();
        ColliderController.Init(this);
        CharacterHurtBox = transform.Find("Collider").GetComponent<CharacterHurtBox>();
        CharacterUIController = transform.Find("Canvas").GetComponent<CharacterUIController>();
        CharacterUIController.Init(this);
        PointController = transform.Find("Point").GetComponent<PointController>();
        PointController.Init(this);
        ShootController = GetComponent<ShootController>();
        AmmoMovement = GetComponent<AmmoMovement>();
        InitMovement();
        ShootController.Init(this);
        CalculateProperty();
        SetBlood(MaxBlood, false);
        CharacterHurtBox.Init(this);
        ColliderController.SetAllLayerMask(Layer.Player);
        ColliderController.RagdollSwitch(false);
        CharacterUIController.Reset();
        GunBloodGameData.Instance.MainPlayer = this;
        // Clearing both fields keeps Update idle until LaunchMovement fires after
        // MovementRunDelay.
        activeMovement = null;
        nextMovement = null;
        Invoke("LaunchMovement", MovementRunDelay);
    }

    public override void CalculateProperty()
    {
        // Attack is the npc's base attack plus the current attack's bonus. For example, 10 + 5
        // gives an AttackValue of 15.
        AttackValue = CharacterData.npcData.attack + Attacks.AttackList[Attacks.CurrentAttack].attackData.attack;
        DefenceValue = CharacterData.npcData.defence;
        MaxBlood = CharacterData.npcData.hp;
    }

    /// <summary>
    /// While free (idle, walking or shooting): a roll press rolls, a held axis walks, else idle.
    /// </summary>
    protected override void DoUpdate()
    {
        Attacks.RunCD();
        PlayerInput playerInput = (PlayerInput)input;
        bool free = activeMovement == IdleMovement || activeMovement == GroundMovement || activeMovement == Attacks;
        // Only a pending request that is empty, idle or ground is overwritten, so requests from
        // damage, buffs or death survive player input.
        if (free && (nextMovement == null || nextMovement == IdleMovement || nextMovement == GroundMovement))
        {
            if (playerInput.RollButton == ButtonState.DOWN && RollingMovement != null)
            {
                nextMovement = RollingMovement;
            }
            else
            {
                nextMovement = playerInput.HorizontalAxis != 0f ? (Movement)GroundMovement : IdleMovement;
            }
        }
        // The roll press is consumed every frame even if it was not used, so a press made while
        // busy is not replayed later.
        playerInput.RollButton = ButtonState.NONE;
    }

    public override void SwitchDirection(int direction)
    {
        // Asking for the current direction is a no-op and raises no event. Otherwise the
        // skeleton's x scale is negated and copied to Point and Collider, so all three stay
        // mirrored together.
        if (FacingDirection != direction)
        {
            FacingDirection = direction;
            Transform skeleton = SkeletonController.transform;
            skeleton.localScale = new Vector3(-skeleton.localScale.x, skeleton.localScale.y, skeleton.localScale.z);
            PointController.transform.localScale = skeleton.localScale;
            ColliderController.transform.localScale = skeleton.localScale;
            OnSwitchDirection();
        }
    }

    public override void Kill(DamageInfo info)
    {
        base.Kill(info);
        // After the base DeadEvent, the death is also posted to the global event manager with the
        // player's team.
        Singleton<XJEventManager>.Instance.PostNotification("CHARACTER_DEAD", this, new DeathEventArgs(this, TeamType));
    }
}
