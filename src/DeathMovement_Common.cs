/*
 * Death handling shared by characters: the animation state is chosen from the cause of death,
 * whether the character is a Monster, and the facing of killer and victim. GainingControl needs
 * DamageInfo to be set first; it records the killer's facing, hides the HP bar, calls Kill, plays
 * a random death tone, and then, by death type, switches to a ragdoll pushed along the damage box
 * or sets the Spine skeletons to a die clip. Every path schedules BeStatic on the collider
 * controller and ReturnToPool on the character, so the body is frozen and then pooled a second
 * later.
 */
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;
using Spine.Unity;

/// <summary>
///     Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DeathMovement_Common : ZendaRa.StrategyGameKit.DeathMovement
{
    /// <summary>
    /// Public cause of death compared against DeadCause.ByExecute; Init, Reset and LosingControl
    /// all clear it to 0, so it has to be set again for each death.
    /// </summary>
    public int deathCause;

    private Vector2 damageBoxDirection;

    /// <summary>
    /// Hit that caused the death; GainingControl reads its damage box's character first thing, so
    /// it has to be assigned before control is gained.
    /// </summary>
    public ZendaRa.StrategyGameKit.DamageInfo DamageInfo;

    /// <summary>
    /// Death tone names; filled from CharacterData in Init and, for non-player characters, replaced
    /// from the monster data table in GainingControl.
    /// </summary>
    private string[] deathTone;

    /// <summary>
    /// Facing of the character that owned the damage box, taken in GainingControl and read by
    /// AnimationState.
    /// </summary>
    private int killerFaceDirection;

    public DeathMovement_Common()
    {
    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            // An execution death plays the melee1 animation; it is checked first, so it wins over every
            // other rule.
            if (deathCause == DeadCause.ByExecute)
            {
                return ZendaRa.StrategyGameKit.AnimationState.melee1;
            }
            // Monsters not killed by execution keep idle0 and rely on ragdoll or pure animation for
            // the death look.
            if (character is Monster)
            {
                return ZendaRa.StrategyGameKit.AnimationState.idle0;
            }
            // With facings of 1 and -1, die1 plays when killer and victim face the same way and
            // die0 when they face opposite ways; a killerFaceDirection of 0 is treated like -1.
            if (killerFaceDirection == 1)
            {
                if (character.FacingDirection == 1)
                    return ZendaRa.StrategyGameKit.AnimationState.die1;
                else
                    return ZendaRa.StrategyGameKit.AnimationState.die0;
            }
            if (character.FacingDirection == 1)
                return ZendaRa.StrategyGameKit.AnimationState.die0;
            else
            {
                return ZendaRa.StrategyGameKit.AnimationState.die1;
            }

        }
    }

    public override void Reset()
    {
        base.Reset();
        deathCause = 0;
        DamageInfo = null;
        // A BeStatic call still pending from an earlier death is cancelled here, so a reset
        // character is not frozen later by it.
        if (character.ColliderController.IsInvoking("BeStatic"))
            character.ColliderController.CancelInvoke("BeStatic");
    }

    public override ZendaRa.StrategyGameKit.Movement Init(ZendaRa.StrategyGameKit.Character character)
    {
        deathCause = 0;
        deathTone = character.CharacterData.deathTone;
        return base.Init(character);
    }

    /// <summary>
    /// Called by name through Invoke for execution deaths, once the melee1 clip has played.
    /// </summary>
    private void RagdollSwitch()
    {
        character.ColliderController.RagdollSwitch(true);
    }
    public override void GainingControl()
    {
        base.GainingControl();
        killerFaceDirection = DamageInfo.DamageBox.character.FacingDirection;
        character.CharacterUIController.EnableHpBar(false);

        character.Kill(DamageInfo);
        // A tone is played only when the list has entries and its first one is not "-1";
        // Random.Range(0, n) with ints gives an index from 0 to n-1, so any entry can be chosen.
        if (character.TeamType == TeamType.Player)
        {
            if (character.CharacterData.deathTone != null && character.CharacterData.deathTone.Length > 0 && !character.CharacterData.deathTone[0].Equals("-1"))
                AudioManager.Instance.PlayTone(character.CharacterData.deathTone[Random.Range(0, character.CharacterData.deathTone.Length)]);
        }
        else
        {
            // 怪物死亡音效采用monsterData中的归属ID找到角色下的DeathTone
            deathTone = GameData.Instance.monsterDataDictionary[character.CharacterData.npcData.characterId].deathTone;
            // Same "-1" rule as for players, applied to the tone list of the monster entry found
            // by the npc's characterId.
            if (deathTone.Length > 0 && !deathTone[0].Equals("-1"))
                AudioManager.Instance.PlayTone(deathTone[Random.Range(0, deathTone.Length)]);
        }

        // Characters that are neither Monster nor Player keep PurePhysical; monsters take the type
        // from their monster data and players always use PureAnimation.
        var deathType = DeathType.PurePhysical;
        if (character is Monster)
            deathType = character.CharacterData.monsterData.deathType;
        if (character is Player)
            deathType = DeathType.PureAnimation;
        switch (deathType)
        {
            case DeathType.PhysicalMixAnimation:
                {
                    if (deathCause != DeadCause.ByExecute)
                    {
                        character.ColliderController.RagdollSwitch(true);
                        if (DamageInfo != null)
                        {
                            damageBoxDirection = GameDataUtil.DegreeToDirection(DamageInfo.DamageBox.transform.rotation.eulerAngles.z);
                            // The push follows the damage box rotation and is scaled by strength;
                            // x is randomised between 1 and 2, and the integer range (1, 2) always
                            // yields 1, so y is doubled.
                            character.ColliderController.AddForce(DamageInfo.Collider2D.tag, new Vector2(Random.Range(1f, 2f) * damageBoxDirection.x, 2f * Random.Range(1, 2) * damageBoxDirection.y) * DamageInfo.DamageBox.DamageBoxData.strength);
                        }
                    }
                    else
                    {
                        // For an execution death the ragdoll waits until the melee1 clip has
                        // finished.
                        Invoke("RagdollSwitch", this.character.AnimationBridge.animator.GetClipLength("melee1"));
                    }
                    // Of the three death types, only this one plays the death effect, placed at
                    // the AimPoint; the body becomes static after 7 s and goes back to the pool
                    // after 8 s.
                    ZendaRa.Singleton<ParticleManager>.Instance.PlayEffect(this.character.CharacterData.DeathSpecialEffect, this.character.PointController.GetPoint("AimPoint").position);
                    this.character.ColliderController.Invoke("BeStatic", 7.0f);
                    this.character.Invoke("ReturnToPool", 8.0f);
                }
                break;
            case DeathType.PureAnimation:
                {
                    character.ColliderController.Invoke("BeStatic", 7.0f);
                    character.Invoke("ReturnToPool", 8.0f);

					// Every child SkeletonAnimation is switched to a non-looping die0 or die1
					// matching AnimationState; for idle0 or melee1 the skeletons are left as they
					// are.
					SkeletonAnimation[] allSkeleton = character.transform.GetComponentsInChildren<SkeletonAnimation>();
					for (int i = 0; i < allSkeleton.Length; i++)
					{
						if(AnimationState == ZendaRa.StrategyGameKit.AnimationState.die0)
						{
							allSkeleton[i].loop = false;
							allSkeleton[i].AnimationName = "die0";
						}
						else if(AnimationState == ZendaRa.StrategyGameKit.AnimationState.die1)
						{
							allSkeleton[i].loop = false;
							allSkeleton[i].AnimationName = "die1";
						}
					}
                }
                break;

            case DeathType.PurePhysical:
                {
					if (deathCause != DeadCause.ByExecute)
					{
						character.ColliderController.RagdollSwitch(true);
						if (DamageInfo != null)
						{
							damageBoxDirection = GameDataUtil.DegreeToDirection(DamageInfo.DamageBox.transform.rotation.eulerAngles.z);
							// Example: strength 10 and a box direction of (1, 0) give a push whose
							// x lies between 10 and 20 and whose y is 0.
							character.ColliderController.AddForce(DamageInfo.Collider2D.tag, new Vector2(Random.Range(1f, 2f) * damageBoxDirection.x, 2f * Random.Range(1, 2) * damageBoxDirection.y) *  DamageInfo.DamageBox.DamageBoxData.strength);
						}
					}
					else
					{
						Invoke("RagdollSwitch", character.AnimationBridge.animator.GetClipLength("melee1"));
					}
					// Pure physical bodies settle sooner: static after 3 s and returned to the
					// pool after 4 s.
					character.ColliderController.Invoke("BeStatic", 3.0f);
					character.Invoke("ReturnToPool", 4.0f);
                }
                break;
        }
    }

    public override bool LosingControl()
    {
        deathCause = 0;
        return base.LosingControl();
    }


    public override bool DoMove()
    {
        return base.DoMove();
    }
}
