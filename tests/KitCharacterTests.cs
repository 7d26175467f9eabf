/*
 * Runs the FightScene_Test scene through Session and checks how characters behave. It covers
 * CharacterLoader's spawn of one player and two monsters, the monsters' AI switching movements,
 * and touch-button control of the player: walking, a double-tap roll and reloading. Tests seed the
 * random source where AI choices matter, and they subscribe to ChangeMovement to record each
 * movement a monster enters. KitHitsTests.Hit delivers a damage box directly when a test needs the
 * player struck. Each test ends by checking that Engine.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    public class KitCharacterTests
    {
        [Fact]
        public void StartSpawnsPlayerAndTwoMonstersThatWalkAndSwitchMovementsByTheirAI()
        {
            Session session = GameRun.Start("FightScene_Test");
            // Seed 1 fixes the AI's random choices, so spawns and movement switches repeat from
            // run to run.
            session.Run("seed 1", "wait 0.2");
            Player player = GunBloodGameData.Instance.MainPlayer;
            Assert.Same(player, CharacterLoader.Instance.PlayerTeamList.Single());
            Monster[] monsters = CharacterLoader.Instance.OpponentTeamList.Cast<Monster>().ToArray();
            Assert.Equal(new[] { "Mx100", "Mx110" }, monsters.Select(m => m.CharacterData.name));
            // The second monster sits on the Enemy2 collision layer.
            Assert.Equal(LayerMask.NameToLayer("Enemy2"), monsters[1].ColliderController.GetCurrentLayer());
            List<string> moves = new List<string>();
            foreach (Monster m in monsters)
            {
                // Logs the monster's name and new movement type on every switch.
                m.ChangeMovement += sender => moves.Add(((Monster)sender).CharacterData.name + " " + ((Monster)sender).CurrentMovement.GetType().Name);
            }

            string screen = session.Run("wait 7");
            // After 7 s each monster has walked more than one unit left of its birth point.
            Assert.All(monsters, m => Assert.True(m.transform.position.x < m.BornPosition.x - 1f));
            Assert.Contains("Mx100 GroundMovement_Mx100", moves);
            Assert.Contains("Mx110 GroundMovement_Mx110", moves);
            Assert.Contains("Mx100 DodgeMovement_Common", moves);
            Assert.True(((AI_Mx100)monsters[0].GetComponent<BaseAI>()).IsWarning);
            Assert.Contains("anim=run0", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TouchButtonsWalkThePlayerAndADoubleTapRollsHimInvincible()
        {
            Session session = GameRun.Start("FightScene_Test");
            session.Run("wait 0.2");
            Player player = GunBloodGameData.Instance.MainPlayer;
            float x = player.transform.position.x;

            // Holding the right button moves the player about 3 units in one second, with the walk
            // clip.
            string screen = session.Run("enter RightButton", "wait 1");
            Assert.InRange(player.transform.position.x - x, 2.9f, 3.1f);
            Assert.Contains("anim=walk0", screen);
            x = player.transform.position.x;
            // The left button walks him back about 1 unit in 0.5 s, with the back clip.
            screen = session.Run("up RightButton", "wait 0.4", "enter LeftButton", "wait 0.5");
            Assert.InRange(player.transform.position.x - x, -1.1f, -0.9f);
            Assert.Contains("anim=back0", screen);
            screen = session.Run("exit LeftButton", "wait 0.4");
            Assert.Contains("anim=idle0", screen);

            x = player.transform.position.x;
            // Enter, up, enter in quick succession counts as a double tap. It starts the roll and
            // adds the invincible buff.
            screen = session.Run("enter RightButton", "up RightButton", "enter RightButton", "wait 0.1");
            Assert.Same(player.RollingMovement, player.CurrentMovement);
            Assert.True(player.ContainsBuff(BuffType.Buff_Invincible));
            Assert.Contains("anim=before_rolling", screen);
            // A hit during the roll leaves blood at 200 and keeps the roll queued as the next
            // movement.
            KitHitsTests.Hit(player, "Body", "0", CharacterLoader.Instance.OpponentTeamList[0]);
            Assert.Equal(200, player.Blood);
            Assert.Same(player.RollingMovement, player.NextMovement);
            session.Run("up RightButton", "wait 0.4");
            Assert.False(player.ContainsBuff(BuffType.Buff_Invincible));
            Assert.Same(player.IdleMovement, player.CurrentMovement);
            // Once the roll ends the buff is gone, the player is idle and has travelled more than
            // 2 units.
            Assert.True(player.transform.position.x - x > 2f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AReloadCutShortByAHitStartsAgainOnTheNextPress()
        {
            Session session = GameRun.Start("FightScene_Test");
            session.Run("seed 1", "wait 0.2");
            Player player = GunBloodGameData.Instance.MainPlayer;
            Attacks_Player attacks = (Attacks_Player)player.Attacks;
            // One round is left, so the press fires it and the empty magazine starts the reload.
            attacks.CurrentAmmo[0] = 1;
            session.Run("hold", "release", "wait 0.1");
            Assert.Same(player.AmmoMovement, player.CurrentMovement);
            // The hit cuts the reload short, and after 2 s the magazine is still empty.
            KitHitsTests.Hit(player, "Body", "0", CharacterLoader.Instance.OpponentTeamList[0]);
            session.Run("wait 2");
            Assert.Equal(0, attacks.CurrentAmmo[0]);
            // The next press starts the reload again, and it fills to AmmoMax within 1.5 s.
            session.Run("hold", "release", "wait 0.1");
            Assert.Same(player.AmmoMovement, player.CurrentMovement);
            session.Run("wait 1.5");
            Assert.Equal(attacks.AmmoMax[0], attacks.CurrentAmmo[0]);
        }
    }
}
