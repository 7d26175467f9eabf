/*
 * Holds the combat data and runtime pieces that characters exchange. Hit boxes and projectiles
 * register in static lists so that Clear can destroy every live one at once. The event arg types
 * carry data from Character's events. Buffs live as components on their target: BuffSystem adds or
 * restarts them and steers the target's NextMovement, and a buff's expiry can return the target to
 * idle. The file also has a limb-twisting helper and a raycast helper aimed along its transform.
 * ParticleManager pools effect objects by name and returns each one to its pool when its time runs
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public interface IHurtable
    {
    }

    public interface IMob
    {
    }

    public interface IRaycastColliderWithIMob
    {
        IMob Mob { get; set; }
    }

    public class DamageBoxData
    {
        public float strength = 1f;
        public float targetHoldDuration = 0.2f;
        public float targetShift;
        public float targetShiftTime = 0.1f;
        public string targetEffectResourcePath = "-1";
        public AttackCountType attackCountType = AttackCountType.One;
        public bool canBlastUp;
        public float blastUpHeigh;
        public string buffId = "-1";
    }

    public class DamageBoxInfo
    {
    }

    public class ProjectileData
    {
    }

    /// <summary>
    /// A live hit box; character and Character are the same owner. Clear destroys every live box.
    /// </summary>
    public class DamageBox_Warrior : MonoBehaviour
    {
        /// <summary>
        /// Static, so the list outlives any one scene. Awake adds a box and OnDestroy removes it.
        /// </summary>
        private static List<DamageBox_Warrior> boxes = new List<DamageBox_Warrior>();

        public Character character;

        public Character Character { get { return character; } }

        public DamageBoxData DamageBoxData { get; set; }

        private void Awake()
        {
            boxes.Add(this);
        }

        private void OnDestroy()
        {
            boxes.Remove(this);
        }

        public static void Clear()
        {
            // This walks a copy, so removals from OnDestroy cannot change the list being iterated.
            // Destroyed entries compare equal to null under Unity's == and are skipped.
            foreach (DamageBox_Warrior box in boxes.ToArray())
            {
                if (box != null)
                {
                    Destroy(box.gameObject);
                }
            }
            // Destroy is deferred to the end of the frame, so the list is emptied now. The later
            // OnDestroy calls then find nothing to remove.
            boxes.Clear();
        }
    }

    public class Projectile_Evo : MonoBehaviour
    {
        private static List<Projectile_Evo> projectiles = new List<Projectile_Evo>();

        private void Awake()
        {
            projectiles.Add(this);
        }

        private void OnDestroy()
        {
            projectiles.Remove(this);
        }

        public static void Clear()
        {
            // Follows the same copy-then-clear pattern as DamageBox_Warrior.Clear.
            foreach (Projectile_Evo projectile in projectiles.ToArray())
            {
                if (projectile != null)
                {
                    Destroy(projectile.gameObject);
                }
            }
            projectiles.Clear();
        }
    }

    public class HitEventArgs : EventArgs
    {
        public DamageBox_Warrior DamageBox_Warrior { get; set; }
        public Projectile_Evo Projectile_Evo { get; set; }
        public Collider2D Collider2D { get; set; }
    }

    public class DeathEventArgs : EventArgs
    {
        /// <summary>
        /// Only the team is kept from the constructor arguments.
        /// </summary>
        public DeathEventArgs(Character character, TeamType teamType)
        {
            TeamType = teamType;
        }

        public TeamType TeamType { get; set; }
    }

    public class AnimationEventArgs : EventArgs
    {
        public AnimationState State { get; set; }
        public bool Loop { get; set; }
    }

    public class TimeScaleChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A buff on its target for BuffData.duration seconds (a negative duration lasts until removed).
    /// </summary>
    public class Buff : MonoBehaviour
    {
        public BuffInfo BuffInfo;
        protected Character target;
        protected float remain;

        /// <summary>
        /// Also used to restart an existing buff: remain is reset to the full duration and the info
        /// is replaced.
        /// </summary>
        internal void Begin(BuffInfo buffInfo, Character target)
        {
            BuffInfo = buffInfo;
            this.target = target;
            remain = buffInfo.BuffData.duration;
        }

        private void Update()
        {
            // remain keeps counting down for every buff, but only a non-negative duration ends it.
            // A duration of 3 ends on the first frame after 3 s have passed, and a duration of 0
            // ends on the first Update.
            remain -= Time.deltaTime;
            if (BuffInfo.BuffData.duration >= 0f && remain <= 0f)
            {
                End();
            }
        }

        internal void End()
        {
            target.BuffList.Remove(this);
            // Character keeps nextMovement set after a switch, so this also returns an active
            // freeze or dizzy to idle, unless that movement holds control.
            if (target.NextMovement != null && (target.NextMovement == target.Freezemovement || target.NextMovement == target.DizzyMovement))
            {
                target.NextMovement = target.IdleMovement;
            }
            // Only this component is removed. The character object stays.
            Destroy(this);
        }
    }

    public class Buff_FinalDamageChange : Buff
    {
        public float CalculateDamage(float damage)
        {
            // Scales the damage by the buff's value. For example, 100 with a Value of 1.5 gives
            // 150.
            return damage * BuffInfo.Value;
        }
    }

    /// <summary>
    /// Adds buffs as components of the target; a second buff of a type restarts the first. Freeze
    /// and dizzy hand the target to their movements (a freeze leaves a blast-up asked for by the same hit).
    /// </summary>
    public class BuffSystem
    {
        private static BuffSystem instance;

        /// <summary>
        /// Created on the first call and shared afterwards.
        /// </summary>
        public static BuffSystem GetInstance()
        {
            if (instance == null)
            {
                instance = new BuffSystem();
            }
            return instance;
        }

        public void AddSingleBuff(BuffInfo buffInfo, Character caster, Character target)
        {
            BuffType buffType = buffInfo.BuffData.buffType;
            // At most one buff exists per type, so a repeat finds the existing component and
            // restarts it through Begin instead of stacking.
            Buff buff = target.BuffList.Find(b => b.BuffInfo.BuffData.buffType == buffType);
            if (buff == null)
            {
                // Only Buff_FinalDamageChange gets its subclass. Every other type gets a plain
                // Buff.
                buff = buffType == BuffType.Buff_FinalDamageChange ? target.gameObject.AddComponent<Buff_FinalDamageChange>() : target.gameObject.AddComponent<Buff>();
                target.BuffList.Add(buff);
            }
            buff.Begin(buffInfo, target);
            if (buffType == BuffType.Buff_Freeze && target.Freezemovement != null && !(target.NextMovement is BlastUpMovement))
            {
                // Writes go through NextMovement's setter, so a target already headed for death is
                // not pulled into freeze or dizzy.
                target.NextMovement = target.Freezemovement;
            }
            if (buffType == BuffType.Buff_Dizzy && target.DizzyMovement != null)
            {
                target.NextMovement = target.DizzyMovement;
            }
        }

        public void ForceRemoveAllBuff(Character character)
        {
            // Walks a copy because End removes each buff from BuffList.
            foreach (Buff buff in character.BuffList.ToArray())
            {
                buff.End();
            }
        }
    }

    /// <summary>
    /// A severed limb: Wriggle twists it a few times.
    /// </summary>
    public class Stump : MonoBehaviour
    {
        private Rigidbody2D body;

        public void Init()
        {
            // Must run before Wriggle, which uses this body.
            body = GetComponent<Rigidbody2D>();
        }

        public void Wriggle(int times, int strength)
        {
            StartCoroutine(WriggleLoop(times, strength));
        }

        private IEnumerator WriggleLoop(int times, int strength)
        {
            for (int i = 0; i < times; i++)
            {
                // The torque sign alternates, with a 0.1 s wait after each push. For example,
                // times 3 gives +strength, -strength, +strength over 0.3 s.
                body.AddTorque(i % 2 == 0 ? strength : -strength);
                yield return Yielders.GetWaitForSeconds(0.1f);
            }
        }
    }

    public class BasicRaycast
    {
        protected int layerMask;
        protected float length;

        public virtual int LayerMask { get { return layerMask; } set { layerMask = value; } }
        public virtual float Length { get { return length; } set { length = value; } }
        protected bool Disabled { get; set; }
        protected Transform Transform { get; set; }
        protected Vector3 WorldPosition { get { return Transform.position; } }
        protected float LookAhead { get; set; }

        protected Vector3 GetDirection()
        {
            return new Vector3(0f, -1f, 0f);
        }

        /// <summary>
        /// The ray points down, rotated by Transform's rotation, and reaches Length + LookAhead.
        /// With no rotation, a Length of 1 and a LookAhead of 0.2, it casts 1.2 units straight
        /// down. Transform must be assigned before calling this.
        /// </summary>
        public virtual RaycastHit2D GetRaycastHit()
        {
            return Physics2D.Raycast(WorldPosition, Transform.rotation * GetDirection(), Length + LookAhead, LayerMask);
        }
    }
}

namespace ZendaRa
{
    /// <summary>
    /// Effects are Resources/Prefab/Effect/&lt;name&gt; copies (blank object if missing); a played
    /// effect goes back to its pool after lifeTime seconds (1 s by default) unless it loops.
    /// </summary>
    public class ParticleManager : MonoBehaviour
    {
        /// <summary>
        /// playing and endTimes are parallel lists: index i of each refers to the same effect.
        /// </summary>
        private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();
        private List<GameObject> playing = new List<GameObject>();
        private List<float> endTimes = new List<float>();

        public GameObject PlayEffect(string effectName, Vector3 position)
        {
            return PlayEffectWithRotation(effectName, position, Quaternion.identity);
        }

        public GameObject PlayEffectWithRotation(string effectName, Vector3 position, Quaternion rotation, Transform parent = null, int facingDirection = 1, bool loop = false, float lifeTime = -1f)
        {
            List<GameObject> pool;
            if (!pools.TryGetValue(effectName, out pool))
            {
                pool = pools[effectName] = new List<GameObject>();
            }
            // Pooled objects destroyed elsewhere, for example along with a parent they were
            // attached to, are dropped before reuse.
            pool.RemoveAll(go => go == null);
            GameObject effect;
            if (pool.Count > 0)
            {
                // Reuse takes from the end of the list, so the most recently returned effect comes
                // back first.
                effect = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                GameObject prefab = Resources.Load<GameObject>("Prefab/Effect/" + effectName);
                effect = prefab != null ? Instantiate(prefab) : new GameObject(effectName);
                // The name is reset to the key because Update finds the pool by object name, and
                // Instantiate would otherwise add "(Clone)".
                effect.name = effectName;
            }
            effect.transform.SetParent(parent, true);
            effect.transform.position = position;
            effect.transform.rotation = rotation;
            // The x scale mirrors the effect for a facingDirection of -1. A null parent leaves the
            // effect at the scene root.
            effect.transform.localScale = new Vector3(facingDirection, 1f, 1f);
            effect.SetActive(true);
            if (!loop)
            {
                playing.Add(effect);
                endTimes.Add(Time.time + (lifeTime > 0f ? lifeTime : 1f));
            }
            return effect;
        }

        private void Update()
        {
            // Walking backwards lets RemoveAt drop entries without skipping the next one.
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                if (playing[i] == null || Time.time >= endTimes[i])
                {
                    if (playing[i] != null)
                    {
                        playing[i].SetActive(false);
                        // Reparenting to the manager keeps the pooled effect from being destroyed
                        // along with its former parent.
                        playing[i].transform.SetParent(transform, true);
                        pools[playing[i].name].Add(playing[i]);
                    }
                    playing.RemoveAt(i);
                    endTimes.RemoveAt(i);
                }
            }
        }
    }
}
