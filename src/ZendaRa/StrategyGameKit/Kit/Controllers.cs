/*
 * Provides the per-character helper components and the AI. Input objects carry axis and button
 * state that PlayerInput's touch handling or an AI writes and that movements read. Each controller
 * attaches to a Character through Init or by subscribing to its events, then acts on its own child
 * objects: renderer sorting, body-part poses, the hp bar fill, animation names and time scale.
 * BaseAI throttles its thinking with a timer and hands back movement choices from AIData. AI_Mx100
 * turns the main player's horizontal distance into alert and attack flags, button presses and
 * chase or dodge decisions.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace ZendaRa
{
    /// <summary>
    /// A character's input: the AI or the player's controls write it, movements read it.
    /// </summary>
    public class BaseInput : MonoBehaviour
    {
        public Vector2 Axis { get; set; }
        public ButtonState ActionButton { get; set; }
    }
}

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// The touch buttons set HorizontalAxis and RollButton; a world press (not over UI) is the
    /// action button.
    /// </summary>
    public class PlayerInput : BaseInput
    {
        public float HorizontalAxis { get; set; }
        public ButtonState RollButton { get; set; }

        private void Update()
        {
            // The button is DOWN on the press frame, HELD while held and NONE otherwise. A press
            // that starts over UI stays NONE for its whole hold, because HELD requires a state
            // other than NONE.
            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
                ActionButton = eventSystem != null && eventSystem.IsPointerOverGameObject(0) ? ButtonState.NONE : ButtonState.DOWN;
            }
            else if (UnityEngine.Input.GetMouseButton(0) && ActionButton != ButtonState.NONE)
            {
                ActionButton = ButtonState.HELD;
            }
            else
            {
                ActionButton = ButtonState.NONE;
            }
        }
    }

    public class SkeletonController : MonoBehaviour
    {
        private Character character;

        public SkeletonAnimation[] SkeletonAnimation { get; set; }
        public BoneFollowController BoneFollowController { get; set; }
        public bool LegLosed { get; set; }

        /// <summary>
        /// The setter pushes the value to every child MeshRenderer present at that moment. The
        /// getter returns only the cached value.
        /// </summary>
        public string SortingLayerName
        {
            get { return sortingLayerName; }
            set
            {
                sortingLayerName = value;
                foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
                {
                    meshRenderer.sortingLayerName = value;
                }
            }
        }
        private string sortingLayerName;

        public int SortingOrder
        {
            get { return sortingOrder; }
            set
            {
                sortingOrder = value;
                foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
                {
                    meshRenderer.sortingOrder = value;
                }
            }
        }
        private int sortingOrder;

        public void Init(Character character)
        {
            this.character = character;
            SkeletonAnimation = GetComponentsInChildren<SkeletonAnimation>();
            BoneFollowController = GetComponentInChildren<BoneFollowController>();
        }

        /// <summary>
        /// The first call (after ColliderController.Init) records the body parts' poses; later calls
        /// put severed or ragdolled parts back, so a pooled unit comes back whole.
        /// </summary>
        public void Reset()
        {
            LegLosed = false;
            AnimatorEnabled(true, 0f);
            if (poses == null)
            {
                poses = new Dictionary<Transform, Vector3>();
                rotations = new Dictionary<Transform, Quaternion>();
                // Poses are keyed by each collider box's transform, so only parts that have a
                // collider are recorded and restored.
                foreach (Collider2D box in character.ColliderController.ColliderBoxDictionary.Values)
                {
                    poses[box.transform] = box.transform.localPosition;
                    rotations[box.transform] = box.transform.localRotation;
                }
                return;
            }
            foreach (Transform part in poses.Keys)
            {
                // Reactivating the part brings back pieces that were hidden when severed.
                part.gameObject.SetActive(true);
                part.localPosition = poses[part];
                part.localRotation = rotations[part];
            }
        }
        private Dictionary<Transform, Vector3> poses;
        private Dictionary<Transform, Quaternion> rotations;

        public void AnimatorEnabled(bool enabled, float delay)
        {
            // Toggles Spine playback on every skeleton found in Init, so Init must run first.
            foreach (SkeletonAnimation skeletonAnimation in SkeletonAnimation)
            {
                skeletonAnimation.enabled = enabled;
            }
        }
    }

    public class BoneFollowController : MonoBehaviour
    {
        public void SwitchFollowMode(SkeletonUtilityBone.Mode mode, bool includeChildren)
        {
            // With includeChildren, every bone in the subtree, including this object's own, is
            // switched. Otherwise only this object's own bone is switched, and if it has none, the
            // null entry is skipped.
            foreach (SkeletonUtilityBone bone in includeChildren ? GetComponentsInChildren<SkeletonUtilityBone>() : new[] { GetComponent<SkeletonUtilityBone>() })
            {
                if (bone != null)
                {
                    bone.mode = mode;
                }
            }
        }
    }

    /// <summary>
    /// The hp bar: the first Image under the character's Canvas, filled to Blood / MaxBlood.
    /// </summary>
    public class CharacterUIController : MonoBehaviour
    {
        private Character character;
        private Image hpBar;

        public void Init(Character character)
        {
            this.character = character;
            hpBar = GetComponentInChildren<Image>();
            // The bar follows every notified SetBlood through this subscription.
            character.ChangeHPEvent += OnHpChanged;
        }

        public void Reset()
        {
            // Refreshes the bar from the current blood without raising an event.
            OnHpChanged(character, character.Blood);
        }

        public void EnableHpBar(bool enable)
        {
            if (hpBar != null)
            {
                hpBar.gameObject.SetActive(enable);
            }
        }

        private void OnHpChanged(object sender, float blood)
        {
            // The blood argument is ignored in favour of character.Blood. A MaxBlood of 0 leaves
            // the bar untouched instead of dividing by zero. For example, 30 / 120 fills a quarter
            // of the bar.
            if (hpBar != null && character.MaxBlood > 0f)
            {
                hpBar.fillAmount = character.Blood / character.MaxBlood;
            }
        }
    }

    /// <summary>
    /// Keeps its object at the rotation it had at Init.
    /// </summary>
    public class FollowRotator : MonoBehaviour
    {
        private Quaternion rotation;
        private bool initialized;

        public void Init()
        {
            rotation = transform.rotation;
            initialized = true;
        }

        /// <summary>
        /// LateUpdate runs after Update and animation, so the stored rotation overrides any parent
        /// rotation every frame. Before Init, nothing is changed.
        /// </summary>
        private void LateUpdate()
        {
            if (initialized)
            {
                transform.rotation = rotation;
            }
        }
    }

    /// <summary>
    /// Plays the character's animation state on its skeletons (by name) and follows its time scale.
    /// </summary>
    public class AnimationBridge : MonoBehaviour
    {
        [SerializeField]
        protected AnimationType animationType = AnimationType.SkeletonAnimation_Spine;
        protected SkeletonAnimation[] skeletonAnimation;
        protected Character character;
        protected AnimationEventArgs args;
        public Animator animator;

        public SkeletonAnimation[] SkeletonAnimation { get { return skeletonAnimation; } }

        protected virtual void Start()
        {
            character = GetComponentInParent<Character>();
            skeletonAnimation = GetComponentsInChildren<SkeletonAnimation>();
            character.ChangeAnimationState += AnimationStateChanged;
            character.TimeScaleChangeEvent += OnTimeScaleChanged;
        }

        public void StopAllCoroutine()
        {
            StopAllCoroutines();
        }

        protected virtual void AnimationStateChanged(object sender, AnimationEventArgs args)
        {
            this.args = args;
            foreach (SkeletonAnimation skeleton in skeletonAnimation)
            {
                skeleton.loop = args.Loop;
                // The enum member's name is used as the Spine animation name, so each state needs
                // an animation with exactly that name.
                skeleton.AnimationName = args.State.ToString();
            }
        }

        protected virtual void OnTimeScaleChanged(object sender, TimeScaleChangeEventArgs e)
        {
            foreach (SkeletonAnimation skeleton in skeletonAnimation)
            {
                // Reads the character's TimeScale because the event args carry no value.
                skeleton.timeScale = character.TimeScale;
            }
        }
    }

    public class PlayerAnimationBridge : AnimationBridge
    {
    }

    /// <summary>
    /// Decides every AIData.thinkTime seconds (or when Sense reports a change). A movement someone
    /// else asked for (hit, death, buff...) or a dodge under way is kept; the AI picks idle or ground
    /// (or a dodge) only from idle or ground.
    /// </summary>
    public class BaseAI : MonoBehaviour
    {
        protected Character character;
        protected AIData aiData = new AIData();
        private float timer;

        public void Init(Character character)
        {
            this.character = character;
            Reset();
        }

        public void Reset()
        {
            timer = 0f;
            if (character != null)
            {
                NPCData npcData = character.CharacterData.npcData;
                // TryGetValue sets aiData to null on a miss, which is why a fresh AIData replaces
                // it.
                if (npcData == null || !GameData.Instance.aIDataDictionary.TryGetValue(npcData.aiId, out aiData))
                {
                    aiData = new AIData();
                }
            }
        }

        public bool UpdateTimer()
        {
            // Leftover time is dropped when the timer resets. With a thinkTime of 0.5 and frames
            // of 0.2 s, the calls return false, false, then true at 0.6, and counting restarts
            // from 0. A thinkTime of 0 returns true every frame.
            timer += Time.deltaTime;
            if (timer < aiData.thinkTime)
            {
                return false;
            }
            timer = 0f;
            return true;
        }

        public virtual bool Sense()
        {
            return false;
        }

        public virtual Movement Decide()
        {
            Movement next = character.NextMovement;
            if (next != null && next != character.IdleMovement && next != character.GroundMovement)
            {
                return next;
            }
            return character.IdleMovement;
        }
    }

    /// <summary>
    /// The player's gun: GunIK (found by name), the aim point and the current weapon slot.
    /// </summary>
    public class ShootController : MonoBehaviour
    {
        private Player player;

        public int CurrentWeaponIndex { get; set; }
        public Transform GunIK { get; set; }
        public Vector3 AimPoint { get; set; }

        public void Init(Player player)
        {
            this.player = player;
            GunIK = transform.FindDeepChild("GunIK");
            CurrentWeaponIndex = player.Attacks.CurrentAttack;
            ResetAimDirection(player.FacingDirection);
        }

        public void InitForUI(Player player, string gunId)
        {
            this.player = player;
            GunIK = transform.FindDeepChild("GunIK");
        }

        public void ResetAimDirection(int direction)
        {
            // The aim point is 10 units toward the facing side and 1 unit up. For a player at (0,
            // 0) facing -1, it is (-10, 1).
            AimPoint = player.transform.position + new Vector3(10f * direction, 1f, 0f);
        }

        public void AimTarget()
        {
            GunIK.position = AimPoint;
        }
    }

    public class AimLine : MonoBehaviour
    {
    }

    public class TimeController : MonoBehaviour
    {
    }

    public class SkinChanger : MonoBehaviour
    {
        public Dictionary<ItemType, string> slots = new Dictionary<ItemType, string>();

        public void ChangeSlotTexture(ItemType itemType, string id)
        {
            // Only the latest id per slot is kept.
            slots[itemType] = id;
        }
    }

    /// <summary>
    /// Its CurveUnit children, keyed by object name ("0", "1").
    /// </summary>
    public class CurveHelper : MonoBehaviour
    {
        private Dictionary<string, CurveUnit> curveDictionary;

        public Dictionary<string, CurveUnit> CurveDictionary
        {
            get
            {
                // The dictionary is built on the first read from the children present then. Units
                // added later are not seen unless the dictionary is replaced through the setter.
                if (curveDictionary == null)
                {
                    curveDictionary = new Dictionary<string, CurveUnit>();
                    foreach (CurveUnit unit in GetComponentsInChildren<CurveUnit>())
                    {
                        curveDictionary[unit.name] = unit;
                    }
                }
                return curveDictionary;
            }
            set { curveDictionary = value; }
        }
    }

    /// <summary>
    /// A curve (prefab: Curve=[t0,v0,t1,v1,...]) scaled by YmapToValue.
    /// </summary>
    public class CurveUnit : MonoBehaviour
    {
        public AnimationCurve Curve = new AnimationCurve();
        public float YmapToValue = 1f;

        public float GetValueAt(float t)
        {
            // For example, a curve value of 0.5 with a YmapToValue of 2 returns 1.
            return Curve.Evaluate(t) * YmapToValue;
        }
    }
}

/// <summary>
/// Walks at the main player; alert (IsWarning) within AIData.warningRange, stops within
/// attackRange and holds the action button there while the player lives, and sometimes dodges
/// while alert.
/// </summary>
public class AI_Mx100 : BaseAI
{
    public bool IsWarning { get; set; }
    public bool mainPlayerInAttackRange;

    public override bool Sense()
    {
        Player player = GunBloodGameData.Instance.MainPlayer;
        // Only horizontal distance counts. With no main player, the distance is float.MaxValue, so
        // both flags turn false.
        float distance = player == null ? float.MaxValue : Mathf.Abs(player.transform.position.x - transform.position.x);
        // Reports true when either flag flips, which prompts an early decision.
        bool changed = IsWarning != distance < aiData.warningRange || mainPlayerInAttackRange != distance < aiData.attackRange;
        IsWarning = distance < aiData.warningRange;
        mainPlayerInAttackRange = distance < aiData.attackRange;
        // player.Blood is read only when the player is in attack range, which requires a player to
        // exist. For example, with a warningRange of 8, an attackRange of 2 and a distance of 5,
        // the unit is alert but the button is NONE.
        character.Input.ActionButton = mainPlayerInAttackRange && player.Blood > 0f ? ButtonState.HELD : ButtonState.NONE;
        return changed;
    }

    public override Movement Decide()
    {
        Movement next = base.Decide();
        Player player = GunBloodGameData.Instance.MainPlayer;
        // AI_Mx100 steers only when the base decision is idle. Any request made by someone else
        // passes through.
        if (next != character.IdleMovement || player == null)
        {
            return next;
        }
        // The axis points at the player even when the unit stays idle in attack range.
        character.Input.Axis = new Vector2(player.transform.position.x > transform.position.x ? 1f : -1f, 0f);
        if (mainPlayerInAttackRange)
        {
            return character.IdleMovement;
        }
        // While alert, each decision has a 25% chance to dodge instead of walking.
        if (IsWarning && character.DodgeMovement != null && Random.Range(0f, 1f) < 0.25f)
        {
            return character.DodgeMovement;
        }
        return character.GroundMovement;
    }
}
