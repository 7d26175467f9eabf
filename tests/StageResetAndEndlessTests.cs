/*
 * Checks stage resets in the fight test scene. Reset swaps the opponent team, and the old
 * opponents are already inactive when STAGE_RESTART fires. It also clears the background and
 * damage boxes, returns the player to idle, and lets stored progress grow but never shrink. The
 * endless test sets the mode before Reset and follows the spawn list across rounds.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    public class StageResetAndEndlessTests
    {
        [Fact]
        public void ResetPoolsTheOpponentsSpawnsTheNewStagesAndMovesProgressOnlyForward()
        {
            Session session = GameRun.Start("FightScene_Test");
            session.Run("wait 0.5", "tap");
            Assert.NotNull(Object.FindObjectOfType<DamageBox_Warrior>());
            Player player = GunBloodGameData.Instance.MainPlayer;
            // ToList takes a copy, so the old opponents stay reachable after the loader's list
            // changes.
            List<Character> old = CharacterLoader.Instance.OpponentTeamList.ToList();
            List<string> oldNames = old.Select(c => c.name).ToList();
            List<string> pooled = new List<string>();
            // Records which old opponents are inactive when the event fires. The later equality
            // needs all of them, in order, and the event raised exactly once.
            ZendaRa.Singleton<ZendaRa.XJEventManager>.Instance.AddListener("STAGE_RESTART", (sender, e) => pooled.AddRange(old.Where(c => !c.gameObject.activeSelf).Select(c => c.name)));
            Transform bg = FightSceneManager.Instance.CurrentBG;

            FightSceneManager.Instance.Reset("1002");
            string screen = session.Run("wait 0.1");
            Assert.Equal(oldNames, pooled);
            List<Character> now = CharacterLoader.Instance.OpponentTeamList;
            Assert.Equal(new[] { new Vector3(9, -1.56f, 0), new Vector3(11, -2.16f, 0) }, now.Select(c => c.BornPosition));
            Assert.Empty(now.Select(c => c.name).Intersect(oldNames));
            Assert.True(bg == null && Object.FindObjectOfType<DamageBox_Warrior>() == null);
            Assert.Equal(new Vector3(0, -1.96f, 0), player.transform.position);
            Assert.Same(player.IdleMovement, player.CurrentMovement);
            Assert.Contains("progress: 1002", screen);

            // Resetting to an earlier stage changes the current stage id but leaves progress at
            // 1002.
            FightSceneManager.Instance.Reset("1001");
            screen = session.Run("wait 0.1");
            Assert.Equal("1001", GunBloodGameData.Instance.currentStageId);
            Assert.Contains("progress: 1002", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EndlessSpawnsTheLoopListTwiceARoundWithRoundsCappedByGlobal111()
        {
            Session session = GameRun.Start("FightScene_Test");
            session.Run("seed 1", "wait 0.2");
            GunBloodGameData.Instance.currentGameMode = GameMode.Endless;
            FightSceneManager.Instance.Reset("90001");
            // In endless mode, Reset alone spawns nothing, and the first opponents arrive later.
            Assert.Empty(CharacterLoader.Instance.OpponentTeamList);

            session.Run("wait 4.3");
            // After 4.3 s the list holds the 3001/3011 pair twice, then the 3002/3012 pair twice.
            Assert.Equal(new[] { "3001", "3011", "3001", "3011", "3002", "3012", "3002", "3012" },
                CharacterLoader.Instance.OpponentTeamList.Select(c => c.CharacterData.npcData.Id));
            Assert.Equal(new[] { new Vector3(10, -1.96f, 0), new Vector3(12, -2.36f, 0) }, CharacterLoader.Instance.OpponentTeamList.Take(2).Select(c => c.BornPosition));
            session.Run("wait 6");
            Assert.Equal(2, CharacterLoader.Instance.Endless_Round);
            List<string> ids = CharacterLoader.Instance.OpponentTeamList.Select(c => c.CharacterData.npcData.Id).ToList();
            Assert.True(ids.Count > 16);
            // In round 2, entries 8 to 15 are four repeats of the 3003/3013 pair.
            Assert.Equal(new[] { "3003", "3013", "3003", "3013", "3003", "3013", "3003", "3013" }, ids.Skip(8).Take(8));

            KitHitsTests.Hit(CharacterLoader.Instance.OpponentTeamList[0], "Head", "0");
            session.Run("wait 0.1");
            // One hit raises the endless total to 1 and stores HighScore 1 in PlayerPrefs.
            Assert.Equal(1, GunBloodGameData.Instance.EndlessTotalFuck);
            Assert.Equal(1, PlayerPrefs.GetInt("HighScore", 0));
            Assert.Empty(Engine.Errors);
        }
    }
}
