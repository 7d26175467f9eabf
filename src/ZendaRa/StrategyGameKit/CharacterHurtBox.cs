/*
 * Turns a hit on a character into knockback, damage, death or fall transitions, a physics impulse,
 * blast-up and buffs. Init must run first: it caches the attack and buff tables and three
 * body-part multipliers from global data. Damage(DamageInfo) reads the damage box, its owner and
 * the hit part from the info, computes a rounded damage value, and writes the character's blood
 * through SetBlood. It then picks the next movement and applies the damage box's buffs through
 * DealWithBuffIfExist. The parameterless Damage only chooses death or the damage movement from the
 * current blood. The private fields hold per-hit working values that each call overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class CharacterHurtBox : MonoBehaviour, IHurtable
	{
		protected Character character;
		public string hurtPosition;
		/// <summary>
		/// Part multipliers loaded in Init, applied only when the damage box belongs to a Player.
		/// </summary>
		private float head;
		private float body;
		private float leg;

		private float damageValue, factor1, factor2;
		private int pushDirection;
		private Character damageCauser;
		private DamageBoxData damageBoxData;
		private Vector3 damageBoxPosition, basePosition;
		private DamageInfo damageInfo;
		private string[] buffIds;

		private Dictionary<string, AttackData> attackDataDictionary;
		private Dictionary<string, BuffData> buffDataDictionary;

		public CharacterHurtBox() : base()
		{
		}

		public virtual Character Character => character;

		/// <summary>
		/// Must run before either Damage overload, since Damage reads the cached dictionaries and
		/// multipliers set here.
		/// </summary>
		public void Init(Character character)
		{
			this.character = character;
			factor1 = 0.05f;
			factor2 = 0f;
			attackDataDictionary = GameData.Instance.attackDataDictionary;
			buffDataDictionary = GameData.Instance.buffDataDictionary;
			head = GameData.Instance.globalDataDictionary["11"].value;
			body = GameData.Instance.globalDataDictionary["12"].value;
			leg = GameData.Instance.globalDataDictionary["13"].value;
		}
		private bool rangeDamageBox;
		/// <summary>
		/// An Invincible buff returns before anything else, so the hit causes no push, no damage
		/// and no buffs.
		/// </summary>
		public virtual void Damage(DamageInfo info)
		{
			if (character.ContainsBuff(BuffType.Buff_Invincible)) return;
			damageInfo = info;
			damageCauser = info.DamageBox.Character;
			damageBoxData = info.DamageBox.DamageBoxData;
			damageBoxPosition = info.DamageBox.transform.position;
			basePosition = character.transform.position;

			//受击位移
			if (damageBoxData.targetShift > 0 && !character.ContainsBuff(BuffType.Buff_SuperArmor))
			{
				// The push goes away from the damage box: a box to the right of the collider
				// controller gives -1 (left), and a box at the same x or to the left gives +1.
				if (info.DamageBox.transform.position.x > character.ColliderController.transform.position.x)
				{
					pushDirection = -1;
				}
				else
				{
					pushDirection = 1;
				}
				character.PushCharacter(damageBoxData.targetShift, damageBoxData.targetShiftTime, pushDirection);
				// A path of "-1" means the box has no target effect. The effect only plays when a
				// push was applied.
				if (!damageBoxData.targetEffectResourcePath.Equals("-1"))
				{
					Singleton<ParticleManager>.Instance.PlayEffectWithRotation(damageBoxData.targetEffectResourcePath, damageBoxPosition, Quaternion.identity, character.transform,
						character.FacingDirection, false, -1f);
				}
			}

			if (character.CharacterData.Id.Equals("112"))
			{
				if (info.HurtPart == "Invincible2" || info.HurtPart == "Invincible3" || info.HurtPart == "Invincible4"
					|| info.HurtPart == "Invincible5" || info.HurtPart == "Invincible8")
				{
					Singleton<ParticleManager>.Instance.PlayEffectWithRotation("Blink", damageBoxPosition, Quaternion.identity, null, character.FacingDirection, false, -1f);
				}
			}
			//计算伤害
			damageValue = damageCauser.AttackValue * ((GameData.Instance.globalDataDictionary["107"].value * 2) - character.DefenceValue) / (GameData.Instance.globalDataDictionary["107"].value * 2);
			// True only for AttackCount_AllMonster boxes. Below, this lets Invincible parts take
			// body damage from such boxes and zero from all others.
			rangeDamageBox = info.DamageBox.DamageBoxData.attackCountType == AttackCountType.AttackCount_AllMonster ? true : false;

			// Before this point damageValue is AttackValue * (2K - DefenceValue) / (2K), where K
			// is global entry "107". For example, K = 50, attack 100 and defence 20 give 100 * 80
			// / 100 = 80. Only Player-owned boxes scale this by part; hits from other causers keep
			// the base value.
			if (info.DamageBox.Character is Player)
			{
				switch (info.HurtPart)
				{
					case "Head":
						damageValue *= head;
						break;
					case "LeftLeg_0":
					case "LeftLeg_1":
					case "LeftLeg_2":
					case "RightLeg_0":
					case "RightLeg_1":
					case "RightLeg_2":
						damageValue *= leg;
						break;
					case "Invincible1":
					case "Invincible2":
					case "Invincible3":
					case "Invincible4":
					case "Invincible5":
					case "Invincible6":
					case "Invincible7":
					case "Invincible8":
					case "Invincible9":
						// A non-range box on an Invincible part sets the damage to zero, but the
						// hit still goes through OnDamage, the impulse, blast-up and buffs.
						if (!rangeDamageBox)
						{//除去清屏，只扣血
							damageValue *= 0;
						}
						else
						{
							damageValue *= body;
						}
						break;
					default:
						damageValue *= body;
						break;
				}
			}

			// The causer's final-damage buff reshapes the value after part scaling and before
			// rounding.
			if (damageCauser.ContainsBuff(BuffType.Buff_FinalDamageChange))
			{
				damageValue = damageCauser.GetComponent<Buff_FinalDamageChange>().CalculateDamage(damageValue);
			}

			// Mathf.Round rounds halves to the even integer, so 80.5 becomes 80 and 81.5 becomes
			// 82.
			damageValue = Mathf.Round(damageValue);
			// OnDamage receives the old blood and the unclamped new blood before SetBlood stores
			// the clamped value. Blood 30 and damage 80 give (30, -50), and then blood is set to
			// 0.
			character.OnDamage(info, new Vector2(character.Blood, character.Blood - damageValue));
			character.SetBlood(Mathf.Clamp(character.Blood - damageValue, 0, character.MaxBlood), true);
			if (character.Blood <= 0)//死亡 
			{
				// On death the attack is finished and the death movement gets this info. The
				// return then skips the impulse, blast-up and buffs.
				character.Attacks.FinishWholeAttack();
				((DeathMovement_Common)character.DeathMovement).DamageInfo = info;

				character.NextMovement = character.DeathMovement;
				return;
			}
			else
			{
				// A surviving hit on a leg collider marks the leg as lost and switches to the fall
				// movement. After the "fall1" clip length, the coroutine switches to the ground
				// movement. The cast requires a MonsterAnimationBridge.
				if (info.Collider2D.tag == "LeftLeg_0" || info.Collider2D.tag == "LeftLeg_1" || info.Collider2D.tag == "LeftLeg_2" ||
					info.Collider2D.tag == "RightLeg_0" || info.Collider2D.tag == "RightLeg_1" || info.Collider2D.tag == "RightLeg_2")
				{
					character.SkeletonController.LegLosed = true;
					character.NextMovement = character.FallMovement;
					float fallTime = ((MonsterAnimationBridge)character.AnimationBridge).animator.GetClipLength("fall1");
					StartCoroutine(PlayFallMovementToGroundMovement(fallTime));
				}
			}
			// The impulse is Vector2.one * 4 * strength, so a strength of 2 gives (8, 8). It goes
			// to the part named by the struck collider's tag.
			character.ColliderController.AddForce(info.Collider2D.tag, Vector2.one * 4 * damageBoxData.strength);

			// Blast-up needs a BlastUpMovement and no Freeze or SuperArmor buff. Dodge coroutines
			// are stopped first. The velocity is blastUpHeigh * timeScale * 0.2, so 10 at time
			// scale 1 gives 2.
			if (damageBoxData.canBlastUp)
			{
				if (character.BlastUpMovement != null)
				{
					if (!character.ContainsBuff(BuffType.Buff_Freeze) && !character.ContainsBuff(BuffType.Buff_SuperArmor))
					{
						if (character.CurrentMovement is DodgeMovement)
						{
							character.DodgeMovement.StopAllCoroutines();
						}
						character.NextMovement = character.BlastUpMovement;
						character.BlastUpMovement.BlastVelocityRemain = info.DamageBox.DamageBoxData.blastUpHeigh * Time.timeScale * 0.2f;
					}
				}
			}
			// Buffs are applied on every surviving hit, whatever type the causer is.
			if (info.DamageBox.Character is Player)
			{
				DealWithBuffIfExist(info);
			}
			else
			{
				DealWithBuffIfExist(info);
			}
		}

		/// <summary>
		/// Waits for the fall clip length, then sets the ground movement as next.
		/// </summary>
		private IEnumerator PlayFallMovementToGroundMovement(float aniTime)
		{
			yield return Yielders.GetWaitForSeconds(aniTime);
			character.NextMovement = character.GroundMovement;
		}

		/// <summary>
		/// Changes no blood. It starts death when blood is at or below zero; otherwise it starts
		/// the damage movement with null info, unless the character is in the dizzy or freeze
		/// movement.
		/// </summary>
		public void Damage()
		{
			if (character.Blood <= 0)
			{
				character.Attacks.FinishWholeAttack();
				character.NextMovement = character.DeathMovement;
			}
			else
			{
				if (character.CurrentMovement != character.DizzyMovement && character.CurrentMovement != character.Freezemovement)
				{
					character.NextMovement = character.DamageMovement;
					character.DamageMovement.DamageInfo = null;
				}
			}
		}

		/// <summary>处理伤害盒是否有附带Buff，也保护效果免疫</summary>
		/// <param name="info"></param>
		/// <param name="overrideValue"></param>
		/// <param name="value"></param>
		protected void DealWithBuffIfExist(DamageInfo info, bool overrideValue = false, float value = 0f)
		{
			// Buff ids are '|'-separated, so "201|202" yields two ids. Ids not in
			// buffDataDictionary are skipped without error.
			buffIds = info.DamageBox.DamageBoxData.buffId.Split('|');
			for (int i = 0; i < buffIds.Length; i++)
			{
				if (buffDataDictionary.ContainsKey(buffIds[i]))
				{
					var buffData = buffDataDictionary[buffIds[i]];
					// Freeze is blocked by AntiFreeze or AntiFreeze_Temp, and Dizzy is blocked by
					// AntiDizzy. Any other type is always added. With overrideValue, value is
					// passed into the BuffInfo.
					switch (buffData.buffType)
					{
						case BuffType.Buff_Freeze:
							if (!character.ContainsBuff(BuffType.Buff_AntiFreeze) && !character.ContainsBuff(BuffType.Buff_AntiFreeze_Temp))
							{
								if (!overrideValue)
								{
									BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData), info.DamageBox.Character, character);
								}
								else
								{
									BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData, value), info.DamageBox.Character, character);
								}
							}
							break;
						case BuffType.Buff_Dizzy:
							if (!character.ContainsBuff(BuffType.Buff_AntiDizzy))
							{
								if (!overrideValue)
								{
									BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData), info.DamageBox.Character, character);
								}
								else
								{
									BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData, value), info.DamageBox.Character, character);
								}
							}
							break;
						default:
							if (!overrideValue)
							{
								BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData), info.DamageBox.Character, character);
							}
							else
							{
								BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(buffData, value), info.DamageBox.Character, character);

							}
							break;
					}
				}
			}
		}
	}
}
