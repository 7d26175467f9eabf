/*
 * Holds the movement states a Character switches between and the attack states built on them. Each
 * state is bound to its owner by Init, names its animation, and ends itself by setting
 * character.NextMovement (mostly to IdleMovement) from GainingControl or DoMove. The attack states
 * share slot data: Attacks_Customized keeps per-slot cool-downs and the current slot, and
 * Attacks_Player adds magazines. AmmoMovement refills those magazines and SwitchGunMovement moves
 * the slot on. Init must run before the other members, since they all read the character field it
 * sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// The base class's defaults are an idle animation, LosingControl and DoMove returning true,
    /// and ForceMaintainControl returning false; subclasses override only what differs.
    /// </summary>
    public class Movement : MonoBehaviour
    {
        protected Character character;

        public virtual AnimationState AnimationState
        {
            get { return AnimationState.IDLE0; }
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// Returns this so a call can bind and store the movement in one expression.
        /// </summary>
        public virtual Movement Init(Character character)
        {
            this.character = character;
            return this;
        }

        public virtual void GainingControl()
        {
        }

        public virtual bool LosingControl()
        {
            return true;
        }

        public virtual bool DoMove()
        {
            return true;
        }

        public virtual bool ForceMaintainControl()
        {
            return false;
        }
    }

    public class GroundMovement : Movement
    {
        public override AnimationState AnimationState
        {
            get { return AnimationState.walk0; }
        }
    }

    public class DamageMovement : Movement
    {
        public DamageInfo DamageInfo { get; set; }

        public override AnimationState AnimationState
        {
            get { return AnimationState.HIT0; }
        }
    }

    public class DeathMovement : Movement
    {
        public override AnimationState AnimationState
        {
            get { return AnimationState.die0; }
        }
    }

    /// <summary>
    /// Thrown up at BlastVelocityRemain (units a second) from Monster.StartBlastUp's height; on landing
    /// there Monster.FinishBlastUp ends it and the unit stands up.
    /// </summary>
    public class BlastUpMovement : Movement
    {
        /// <summary>
        /// Set before control is gained; DoMove moves by it and lowers it by 5 each second.
        /// </summary>
        public float BlastVelocityRemain { get; set; }

        public override AnimationState AnimationState
        {
            get { return AnimationState.FLY0; }
        }

        public override void GainingControl()
        {
            ((Monster)character).StartBlastUp();
        }

        public override bool DoMove()
        {
            Monster monster = (Monster)character;
            // Starting at 5, the unit climbs for 1 s to 2.5 units above the base and is back there
            // after about 2 s.
            character.Translate(0f, BlastVelocityRemain * Time.deltaTime);
            BlastVelocityRemain -= 5f * Time.deltaTime;
            // The landing test waits for a negative velocity, so the first frame at the base
            // height does not end the blast at once.
            if (BlastVelocityRemain < 0f && transform.position.y <= monster.BlastUp_baseY)
            {
                // The last step can overshoot below the base, so the position is snapped back onto
                // it.
                transform.position = new Vector3(transform.position.x, monster.BlastUp_baseY, transform.position.z);
                monster.FinishBlastUp();
                character.NextMovement = character.StandUpMovement;
            }
            return true;
        }
    }

    /// <summary>
    /// Held by an opponent: each action press counts, and the player is free after enough presses.
    /// </summary>
    public class StruggleMovement : Movement
    {
        private int strggleClickCountCurrent;
        private int strggleClickCountMax = 10;

        public override AnimationState AnimationState
        {
            get { return AnimationState.IDLE1; }
        }

        public override void GainingControl()
        {
            // Resets on every grab, so presses from an earlier hold do not count.
            strggleClickCountCurrent = 0;
        }

        public override bool DoMove()
        {
            // The counter rises only on a DOWN frame, because && skips the increment otherwise;
            // holding the button adds nothing, and the tenth press frees the player.
            if (character.Input.ActionButton == ButtonState.DOWN && ++strggleClickCountCurrent >= strggleClickCountMax)
            {
                character.NextMovement = character.IdleMovement;
            }
            return true;
        }
    }

    /// <summary>
    /// Reloads the current weapon for its attack data's reloadTime.
    /// </summary>
    public class AmmoMovement : Movement
    {
        private float remain;

        public override void GainingControl()
        {
            Attacks_Player attacks = (Attacks_Player)character.Attacks;
            // The reload time is read once at the start, from the slot that is current then.
            remain = attacks.AttackList[attacks.CurrentAttack].attackData.reloadTime;
        }

        public override bool DoMove()
        {
            remain -= Time.deltaTime;
            if (remain <= 0f)
            {
                Attacks_Player attacks = (Attacks_Player)character.Attacks;
                // Refills to the full magazine rather than adding rounds. A reload replaced before
                // remain runs out changes no ammo.
                attacks.CurrentAmmo[attacks.CurrentAttack] = attacks.AmmoMax[attacks.CurrentAttack];
                character.NextMovement = character.IdleMovement;
            }
            return true;
        }
    }

    public class SwitchGunMovement : Movement
    {
        public override void GainingControl()
        {
            Attacks_Customized attacks = character.Attacks;
            // Wraps around: with 3 slots, slot 2 goes to 0. An empty list makes the int modulo
            // throw DivideByZeroException.
            attacks.CurrentAttack = (attacks.CurrentAttack + 1) % attacks.AttackList.Count;
            ((Player)character).ShootController.CurrentWeaponIndex = attacks.CurrentAttack;
            character.CalculateProperty();
            // The switch takes no time; control goes back to idle in the same call.
            character.NextMovement = character.IdleMovement;
        }
    }

    public class Attacks : Movement
    {
        public override AnimationState AnimationState
        {
            get { return AnimationState.ATTACK0; }
        }
    }

    /// <summary>
    /// Attack slots with cool-downs; a unit without slots of its own gets the AttackData row keyed by
    /// its character id. An attack is wanted while the input's action button is down or held (a
    /// monster's AI holds it while the player is in attack range) and the current slot is cooled
    /// down; it holds control for its attackData.duration (0: one frame). An opponent's attack
    /// strikes the main player's body.
    /// </summary>
    public class Attacks_Customized : Attacks
    {
        /// <summary>
        /// Created on the first Strike and reused after that.
        /// </summary>
        private DamageBox_Warrior damageBox;
        private float remain;

        public List<AttackUnit> AttackList { get; set; }
        public int CurrentAttack { get; set; }

        public override Movement Init(Character character)
        {
            // Attacks_Player sets its own list before calling this Init; here a row keyed by the
            // character id is added only when the list is still empty. With no such row the list
            // stays empty and WantsAttack is always false.
            if (AttackList == null)
            {
                AttackList = new List<AttackUnit>();
            }
            AttackData attackData;
            if (AttackList.Count == 0 && GameData.Instance.attackDataDictionary.TryGetValue(character.CharacterData.Id, out attackData))
            {
                AttackList.Add(new AttackUnit { attackData = attackData });
            }
            return base.Init(character);
        }

        public void RunCD()
        {
            foreach (AttackUnit unit in AttackList)
            {
                // Clamped to [0, cd], so it never goes below 0: with cd 0.3, 0.1 left and a 0.016
                // s frame, 0.084 remains.
                unit.CurrentCD = Mathf.Clamp(unit.CurrentCD - Time.deltaTime, 0f, unit.attackData.cd);
            }
        }

        public virtual bool WantsAttack()
        {
            // The count is tested first, so an empty list never indexes CurrentAttack, and a null
            // Input gives false.
            return AttackList.Count > 0 && character.Input != null && AttackList[CurrentAttack].CurrentCD <= 0f
                && (character.Input.ActionButton == ButtonState.DOWN || character.Input.ActionButton == ButtonState.HELD);
        }

        public override void GainingControl()
        {
            // The cool-down starts with the attack, so a held button with cd 0.3 attacks at most
            // once every 0.3 s.
            AttackList[CurrentAttack].CurrentCD = AttackList[CurrentAttack].attackData.cd;
            remain = AttackList[CurrentAttack].attackData.duration;
            character.NextMovement = this;
            // For an opponent the hit lands at once, with no range test here. The main player's
            // collider dictionary must hold "Body", or the lookup throws KeyNotFoundException.
            Player player = GunBloodGameData.Instance.MainPlayer;
            if (character.TeamType == TeamType.Opponent && player != null)
            {
                Strike(player.ColliderController.ColliderBoxDictionary["Body"]);
            }
        }

        /// <summary>
        /// Hits the unit owning the collider with the slot's damage box, placed at the attacker's
        /// chest and turned its way.
        /// </summary>
        protected void Strike(Collider2D collider)
        {
            if (damageBox == null)
            {
                GameObject box = new GameObject("DamageBox");
                box.transform.SetParent(transform, false);
                damageBox = box.AddComponent<DamageBox_Warrior>();
                damageBox.character = character;
            }
            damageBox.DamageBoxData = AttackList[CurrentAttack].attackData.damageBoxData;
            // The box sits one unit above the attacker's position. Facing 1 keeps 0 degrees, and
            // any other facing turns it 180 degrees.
            damageBox.transform.position = transform.position + Vector3.up * 1f;
            damageBox.transform.rotation = Quaternion.Euler(0f, 0f, character.FacingDirection == 1 ? 0f : 180f);
            DamageInfo info = new DamageInfo(damageBox, new Vector3(character.FacingDirection, 0f), null);
            info.HurtPart = collider.tag;
            info.Collider2D = collider;
            // The collider or one of its parents must carry a CharacterHurtBox, or this throws
            // NullReferenceException; Attacks_Player checks for one before calling.
            collider.GetComponentInParent<CharacterHurtBox>().Damage(info);
        }

        public override bool DoMove()
        {
            remain -= Time.deltaTime;
            // Hands over only when nothing else was asked for, so a hit or other movement set
            // during the attack is kept.
            if (remain <= 0f && (character.NextMovement == this || character.NextMovement == null))
            {
                character.NextMovement = character.IdleMovement;
            }
            return true;
        }

        public void FinishWholeAttack()
        {
            // Only a still pending attack is ended; another requested movement is left alone.
            if (character.NextMovement == this)
            {
                character.NextMovement = character.IdleMovement;
            }
        }

        public void FinishOneAfterRoll()
        {
            FinishWholeAttack();
        }
    }

    /// <summary>
    /// One slot per weapon in profile "0" (AttackData rows keyed by weapon id). A shot spends one
    /// round and hits the first unit with a hurt box along the facing; an empty magazine hands over
    /// to AmmoMovement.
    /// </summary>
    public class Attacks_Player : Attacks_Customized
    {
        public int[] CurrentAmmo { get; set; }
        public int[] AmmoMax { get; set; }

        public override Movement Init(Character character)
        {
            // Profile "0" and an AttackData row for every weapon id must exist, or the dictionary
            // throws KeyNotFoundException.
            string[] weaponIds = GameData.Instance.profileDictionary["0"].WeaponId;
            // The list is rebuilt on every Init, so the base Init sees slots and adds no
            // character-id row, unless the profile has no weapons.
            AttackList = new List<AttackUnit>();
            CurrentAmmo = new int[weaponIds.Length];
            AmmoMax = new int[weaponIds.Length];
            for (int i = 0; i < weaponIds.Length; i++)
            {
                AttackData attackData = GameData.Instance.attackDataDictionary[weaponIds[i]];
                AttackList.Add(new AttackUnit { attackData = attackData });
                // Every magazine starts full.
                AmmoMax[i] = CurrentAmmo[i] = attackData.ammo;
            }
            CurrentAttack = 0;
            return base.Init(character);
        }

        public override bool WantsAttack()
        {
            if (CurrentAmmo[CurrentAttack] == 0 && base.WantsAttack())
            {
                // A reload cut short (by a hit) starts again on the next press.
                character.NextMovement = ((Player)character).AmmoMovement;
                return false;
            }
            // With rounds left this is the base test; with none it is always false.
            return CurrentAmmo[CurrentAttack] > 0 && base.WantsAttack();
        }

        public override void GainingControl()
        {
            base.GainingControl();
            // The round is spent after the base starts the cool-down, even when the ray finds
            // nothing.
            CurrentAmmo[CurrentAttack]--;
            // The ray starts one unit above the position and runs 30 units along the facing, on
            // every layer except Player; the loop stops at the first result whose collider or a
            // parent has a hurt box.
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position + Vector3.up * 1f, new Vector2(character.FacingDirection, 0f), 30f, ~(1 << Layer.Player)))
            {
                if (hit.collider.GetComponentInParent<CharacterHurtBox>() != null)
                {
                    Strike(hit.collider);
                    break;
                }
            }
        }

        public override bool DoMove()
        {
            // Once the last round is spent, the next frame goes straight to the reload instead of
            // waiting out the attack duration.
            if (CurrentAmmo[CurrentAttack] == 0)
            {
                character.NextMovement = ((Player)character).AmmoMovement;
                return true;
            }
            return base.DoMove();
        }
    }
}
