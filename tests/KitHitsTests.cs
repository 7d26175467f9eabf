/*
 * Checks how damage reaches characters in FightScene_Test: limb cuts, falls, shotgun blast-ups and
 * freezes, deaths and pooling, monster strikes on the player, and the damage numbers. Hit builds a
 * DamageBox_Warrior and passes a DamageInfo straight to the target's CharacterHurtBox. This lets a
 * test choose the part, the attack id and the attacker without aiming a shot. Opponent seeds the
 * run and waits so the two monsters have spawned in a fixed order. Blood is refilled with SetBlood
 * before hits that are measured, so each loss is counted from full.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    public class KitHitsTests
    {
        /// <summary>A hit as Attacks_Player makes it: a DamageBox_Warrior of the attacker, the struck collider's tag as the part.</summary>
        internal static void Hit(Character target, string part, string attackId, Character attacker = null)
        {
            // With no attacker given, the hit comes from the main player.
            attacker = attacker ?? GunBloodGameData.Instance.MainPlayer;
            DamageBox_Warrior box = new GameObject("DamageBox").AddComponent<DamageBox_Warrior>();
            box.character = attacker;
            // The box's damage data comes from GameData's attack entry for attackId, so an unknown
            // id throws.
            box.DamageBoxData = GameData.Instance.attackDataDictionary[attackId].damageBoxData;
            box.transform.position = attacker.transform.position + Vector3.up;
            Collider2D collider;
            // The push direction follows the attacker's facing, and HurtPart keeps the given name.
            DamageInfo info = new DamageInfo(box, new Vector3(attacker.FacingDirection, 0f), null) { HurtPart = part };
            // A part name missing from the target's collider dictionary still hits, through the
            // Body collider.
            info.Collider2D = target.ColliderController.ColliderBoxDictionary.TryGetValue(part, out collider) ? collider : target.ColliderController.ColliderBoxDictionary["Body"];
            target.CharacterHurtBox.Damage(info);
        }

        /// <summary>
        /// Seeds 1 and waits 0.2 s so the spawn order is fixed, then returns the monster at that
        /// index on the opponent team.
        /// </summary>
        static Monster Opponent(Session session, int index)
        {
            session.Run("seed 1", "wait 0.2");
            return (Monster)CharacterLoader.Instance.OpponentTeamList[index];
        }

        [Fact]
        public void HitPlaysTheHitClipCutsALimbAndALegHitFallsForTheFallClip()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster monster = Opponent(session, 0);
            // A hit on LeftArm_0 cuts the arm, and a Stump object is spawned where it was.
            Hit(monster, "LeftArm_0", "0");
            Stump stump = Object.FindObjectOfType<Stump>();
            Vector3 cut = stump.transform.position;
            Assert.Matches("actor " + monster.name + " \\S+ \\S+ anim=HIT[01]\n", session.Run("wait 0.15"));
            // Blood is refilled so the next hit is measured from full.
            monster.SetBlood(monster.MaxBlood, false);
            Hit(monster, "Body", "0");
            session.Run("wait 0.15");
            Assert.Same(monster.DamageMovement, monster.CurrentMovement);
            string screen = session.Run("wait 0.2");
            Assert.NotSame(monster.DamageMovement, monster.CurrentMovement);
            // A body hit with attack 0 takes 54 of the monster's 100 blood, so 46 is left and the
            // HP bar reads 0.46.
            Assert.Equal(46, monster.Blood);
            Assert.Contains("fill " + monster.name + "/Canvas/HpBar: 0.46", screen);
            Assert.Equal("LeftArm_0", stump.tag);
            // The stump's hinge is off, so it has flown more than one unit from the cut. The arm's
            // collider is hidden and its blood point is shown.
            Assert.False(stump.GetComponent<HingeJoint2D>().enabled);
            Assert.True(stump.transform.position.x > cut.x + 1f);
            Assert.False(monster.ColliderController.ColliderBoxDictionary["LeftArm_0"].gameObject.activeSelf);
            Assert.True(monster.transform.Find("Skeleton/yao/shenti2/shneti1/LeftArmBloodPoint").gameObject.activeSelf);
            session.Run("wait 3");
            // After 3 s the stump has been destroyed and compares equal to null.
            Assert.True(stump == null);

            monster.SetBlood(monster.MaxBlood, false);
            // A leg hit plays the fall clip. About 0.85 s after the hit the monster is back in its
            // ground movement.
            Hit(monster, "LeftLeg_1", "0");
            Assert.Matches("actor " + monster.name + " \\S+ \\S+ anim=fall1\n", session.Run("wait 0.75"));
            Assert.Same(monster.FallMovement, monster.CurrentMovement);
            session.Run("wait 0.1");
            Assert.Same(monster.GroundMovement, monster.CurrentMovement);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShotgunBlastsUpTheMonsterWhichStandsUpAndASecondHitWhileFrozenHoldsIt()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster monster = Opponent(session, 1);
            float ground = monster.transform.position.y;
            // Attack 2 lifts monster 1 between 0.35 and 0.45 units and freezes it.
            Hit(monster, "Body", "2");
            session.Run("wait 0.4");
            Assert.Same(monster.BlastUpMovement, monster.CurrentMovement);
            Assert.InRange(monster.transform.position.y - ground, 0.35f, 0.45f);
            Assert.True(monster.ContainsBuff(BuffType.Buff_Freeze));
            // After landing at ground height it stands up, and then walks more than 2 units left.
            session.Run("wait 0.6");
            Assert.Equal(ground, monster.transform.position.y);
            Assert.Same(monster.StandUpMovement, monster.CurrentMovement);
            float landed = monster.transform.position.x;
            session.Run("wait 0.5");
            Assert.True(monster.transform.position.x < landed - 2f);

            Hit(monster, "Body", "2");
            session.Run("wait 0.5");
            // The effect object is looked up now so its later state can be checked after the hold.
            GameObject effect = Session.Find(monster.name + "/penxue");
            Assert.Same(monster.Freezemovement, monster.CurrentMovement);
            Assert.True(monster.ContainsBuff(BuffType.Buff_Freeze));
            Vector3 held = monster.transform.position;
            // Through the hold the effect is switched off while the monster stays frozen in place.
            // By 2.8 s the freeze is gone and it moves again.
            session.Run("wait 1.3");
            Assert.False(effect.activeSelf);
            Assert.Same(monster.Freezemovement, monster.CurrentMovement);
            Assert.Equal(held, monster.transform.position);
            session.Run("wait 1.5");
            Assert.False(monster.ContainsBuff(BuffType.Buff_Freeze));
            Assert.NotSame(monster.Freezemovement, monster.CurrentMovement);
            Assert.NotEqual(held.x, monster.transform.position.x);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AHitWhileStandingUpHoldsPastTheStandUpClip()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster monster = Opponent(session, 1);
            Hit(monster, "Body", "2");
            // One second after the blast the monster has landed and is standing up.
            session.Run("wait 1");
            Assert.Same(monster.StandUpMovement, monster.CurrentMovement);
            // The stand-up clip ends 0.1 s after this hit, whose hold lasts 0.2 s.
            session.Run("wait 0.75");
            Hit(monster, "Body", "0");
            session.Run("wait 0.15");
            // The damage movement is still current 0.15 s after the hit, even though the stand-up
            // clip has ended.
            Assert.Same(monster.DamageMovement, monster.CurrentMovement);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HeadCutKillsTheUnitLeavesItsTeamAndComesBackWholeFromThePool()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster monster = Opponent(session, 0);
            Monster tough = (Monster)CharacterLoader.Instance.OpponentTeamList[1];
            // Both monsters lose their heads, monster 1 to attack 2.
            Hit(monster, "Head", "0");
            Hit(tough, "Head", "2");
            session.Run("wait 0.02");
            // The ragdoll push scales once by the box strength: 2 x (1..2), for one 0.02 s step.
            Assert.InRange(tough.ColliderController.RigidBody2DArray.First(r => r.tag == "Head").velocity.x, 0.04f, 0.08f);
            session.Run("wait 0.08");
            Assert.Equal(0, monster.Blood);
            // A head cut kills even with blood left: monster 1 keeps 42 blood but is dead.
            Assert.Equal(42, tough.Blood);
            Assert.True(tough.IsDead);
            Assert.Same(tough.DeathMovement, tough.CurrentMovement);
            Assert.True(monster.IsDead);
            Assert.Same(monster.DeathMovement, monster.CurrentMovement);
            // A dead monster is taken off the opponent team, and its ragdoll bodies turn dynamic.
            Assert.DoesNotContain(monster, CharacterLoader.Instance.OpponentTeamList);
            Assert.Equal(RigidbodyType2D.Dynamic, monster.ColliderController.RigidBody2DArray[0].bodyType);
            // The body stays active until about 7.5 s and is gone by 8 s.
            session.Run("wait 7.5");
            Assert.True(monster.gameObject.activeSelf);
            session.Run("wait 0.5");
            Assert.False(monster.gameObject.activeSelf);

            // Resetting the stage brings the same monster back from the pool whole: on the team,
            // alive, with 100 blood and every collider active. Its head blood point is hidden and
            // its bodies are static again.
            FightSceneManager.Instance.Reset("1001");
            session.Run("wait 0.1");
            Assert.Contains(monster, CharacterLoader.Instance.OpponentTeamList);
            Assert.False(monster.IsDead);
            Assert.Equal(100, monster.Blood);
            Assert.True(monster.ColliderController.ColliderBoxDictionary.Values.All(c => c.gameObject.activeSelf && c.enabled));
            Assert.False(monster.transform.Find("Skeleton/yao/shenti2/shneti1/HeadBloodPoint").gameObject.activeSelf);
            Assert.Equal(RigidbodyType2D.Static, monster.ColliderController.RigidBody2DArray[0].bodyType);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AMonsterInRangeStrikesTheIdlePlayerWhoTakesNothingWhileRollingAndDiesOnceWithGameFail()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster monster = Opponent(session, 0);
            // Monster 1 is killed first, so only monster 0 can strike the player.
            Hit(CharacterLoader.Instance.OpponentTeamList[1], "Head", "0");
            Player player = GunBloodGameData.Instance.MainPlayer;
            AI_Mx100 ai = monster.GetComponent<AI_Mx100>();
            int fails = 0;
            // Counts GAME_FAIL events, so a death raising them twice would show.
            ZendaRa.Singleton<ZendaRa.XJEventManager>.Instance.AddListener("GAME_FAIL", (sender, e) => fails++);
            string screen = "";
            // Waits in 0.1 s steps, for up to 10 s, until the first strike lands.
            for (int i = 0; i < 100 && player.Blood == player.MaxBlood; i++)
            {
                screen = session.Run("wait 0.1");
            }
            // npc attack 10 against defence 20: 10 x (200 - 20) / 200 = 9
            Assert.Equal(191, player.Blood);
            Assert.Matches("actor " + monster.name + " \\S+ \\S+ anim=attack0\n", screen);
            Assert.Matches("actor " + player.name + " \\S+ \\S+ anim=HIT[01]\n", screen);
            Assert.IsType<DamageMovement_Player>(player.CurrentMovement);
            // The monster's attack movement is still running 0.25 s later.
            session.Run("wait 0.25");
            Assert.Same(monster.Attacks, monster.CurrentMovement);

            // Waits until the attack is nearly off cooldown and the player is in range, so the
            // roll below overlaps the strike.
            for (int i = 0; i < 100 && (monster.Attacks.AttackList[0].CurrentCD > 0.15f || !ai.mainPlayerInAttackRange); i++)
            {
                session.Run("wait 0.05");
            }
            session.Run("enter RightButton", "up RightButton", "enter RightButton");
            Assert.Same(player.RollingMovement, player.CurrentMovement);
            session.Run("up RightButton", "wait 0.3");
            // The strike went off during the roll, so its cooldown restarted, but the player's
            // blood did not change.
            Assert.True(monster.Attacks.AttackList[0].CurrentCD > 1f);
            Assert.Equal(191, player.Blood);

            // With 5 blood the next strike kills him.
            player.SetBlood(5, false);
            for (int i = 0; i < 100 && player.Blood > 0; i++)
            {
                session.Run("wait 0.1");
            }
            session.Run("wait 0.2");
            Assert.IsType<DeathMovement_Player>(player.CurrentMovement);
            // GAME_FAIL has been raised exactly once. Two seconds later it is still once and the
            // body has not moved.
            Assert.Equal(1, fails);
            Vector3 body = player.transform.position;
            session.Run("wait 2");
            Assert.Equal(1, fails);
            Assert.Equal(body, player.transform.position);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DamageRules()
        {
            Session session = GameRun.Start("FightScene_Test");
            Monster target = Opponent(session, 1);
            Player player = GunBloodGameData.Instance.MainPlayer;
            // Refills the target, applies one hit and returns the blood it lost.
            System.Func<string, string, Character, float> loss = (part, attackId, attacker) =>
            {
                target.SetBlood(target.MaxBlood, false);
                Hit(target, part, attackId, attacker);
                return target.MaxBlood - target.Blood;
            };
            // player 40 + pistol 20 against defence 20: 60 x (200 - 20) / 200 = 54
            Assert.Equal(54, loss("Body", "0", player));
            Assert.Equal(54, loss("RightArm_1", "0", player));
            // A leg hit takes less than a body hit: 43.
            Assert.Equal(43, loss("LeftLeg_1", "0", player));
            // Attack 0 does nothing through the Invincible3 part, while attack 2 does the full 54.
            Assert.Equal(0, loss("Invincible3", "0", player));
            Assert.Equal(54, loss("Invincible3", "2", player));
            // Monster 0 as attacker, with attack 10, loses 9 to the same defence.
            Assert.Equal(9, loss("Head", "0", CharacterLoader.Instance.OpponentTeamList[0]));
            // Buff "3" on the player doubles the body hit to 108.
            BuffSystem.GetInstance().AddSingleBuff(new BuffInfo(GameData.Instance.buffDataDictionary["3"]), player, player);
            Assert.Equal(108, loss("Body", "0", player));
            // At 30 blood a head hit brings the target to 0 and queues its death movement.
            target.SetBlood(30, false);
            Hit(target, "Head", "0");
            Assert.Equal(0, target.Blood);
            Assert.Same(target.DeathMovement, target.NextMovement);
            Assert.Empty(Engine.Errors);
        }
    }
}
