/*
 * Plays stage 1001 through the text-command Session the way a player would, then checks the screen
 * dump it returns: actor lines, fill amounts, views, sounds and saved progress. Enter fixes the
 * seed before the stage is clicked, so each test gets the same guard behaviour on every run. Each
 * test then holds, releases, taps or waits and checks the result.
 * HomeSceneManager.enterHomeSceneMode is static and outlives a session, so tests that reach home
 * set it back in finally.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZendaRa;

namespace Tests
{
    /// <summary>stages 1001-1005 - hold to break out while the guard is away; the stage timer.</summary>
    public class BreakoutStageTests
    {
        // Stage 1001 entered as a player does; the seed fixes the guard's waits, targets and the group's chance.
        static Session Enter(int seed, string save = null)
        {
            Session session = GameRun.Start(saveFolder: save);
            // The seed is sent after the chapter opens but before the stage click, so every draw
            // from fight start on follows it; wait 0.2 covers the tenth of a second a stage click
            // takes to reach the fight scene.
            session.Run("click chapter1frame/chapter1", "seed " + seed, "click frameOne/one", "wait 0.2");
            return session;
        }

        static string Line(string screen, string part)
        {
            // First throws when no line contains part, so a missing actor or HUD line fails the
            // test right here rather than at a later assert.
            return screen.Split('\n').First(l => l.Contains(part));
        }

        [Fact]
        public void HoldingWhileTheGuardIsAwayWinsAndHomeOpensStage2()
        {
            // A fresh save folder, so the progress the win writes can be read back by the second
            // GameRun.Start at the end.
            string save = GameRun.NewSaveFolder();
            Session session = Enter(2, save);
            try
            {
                // With seed 2 the guard is away, and two seconds of holding fill the breakout bar
                // to 0.5, so a full breakout takes about four seconds; the player stays at (-3,
                // -1.5) playing player0 and the pencil sound is heard.
                string screen = session.Run("hold", "wait 2");
                Assert.Contains("actor PlayerNew(Clone) (-3, -1.5) anim=player0", screen);
                Assert.Contains("fill FightView/ProgressBG/Progress: 0.5", screen);
                Assert.Contains("PencilDrawing", Line(screen, "sounds:"));
                // Two more seconds fill the bar: the win toast shows, the noise fill still reads
                // below one, and succesOrFail is true.
                screen = session.Run("wait 2");
                Assert.Contains("text Toast(Clone)/BG/Text: \"You escaped!\"", screen);
                Assert.Contains("fill FightView/noiseBg/Progress: 0.", screen);
                Assert.True(FightSceneManager.Instance.succesOrFail);
                // The timer mask and guard lines are kept from the moment of the win; two seconds
                // later both print the same, so the timer and the guard stop once the stage is
                // won.
                string time = Line(screen, "timeBg/mask"), guard = Line(screen, "actor Mx-101");
                screen = session.Run("wait 2");
                Assert.Contains(time, screen);
                Assert.Contains(guard, screen);
                // About six seconds after the win the game is home with the stage list open,
                // frameTwo/one is no longer printed while frameThree/one is still off, an
                // interstitial event fired, and progress is 1002.
                screen = session.Run("wait 2");
                Assert.Contains("scene: HomeScene", screen);
                Assert.Contains("views: ChooseChapterView > ChooseStageView", screen);
                Assert.DoesNotContain("frameTwo/one", screen);
                Assert.Contains("off ChooseStageView/bg/chapter1/frameThree/one", screen);
                Assert.Contains("event ad: interstitial GameMiddle", screen);
                Assert.Contains("progress: 1002", screen);
            }
            finally
            {
                // A restart begins with the home mode unset.
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
            }
            // A new session on the same folder reads 1002 back, so the win was written to the save
            // and not only held in memory.
            string again = GameRun.Start(saveFolder: save).Run("click chapter1frame/chapter1");
            Assert.Contains("progress: 1002", again);
            Assert.DoesNotContain("frameTwo/one", again);
        }

        [Fact]
        public void ReplayingAnEarlierStageKeepsTheFurtherProgress()
        {
            Session session = GameRun.Start();
            // Progress is set ahead to 1004 before stage 1001 is played.
            GameData.Instance.profileDictionary["0"].MainMissionProgress = "1004";
            try
            {
                // Hold plus wait 8 covers the four-second breakout and the return home; progress
                // stays 1004, never moving back, while currentStageId still becomes the next
                // stage, 1002.
                string screen = session.Run("click chapter1frame/chapter1", "seed 2", "click frameOne/one", "wait 0.2", "hold", "wait 8");
                Assert.Contains("scene: HomeScene", screen);
                Assert.Contains("progress: 1004", screen);
                Assert.Equal("1002", GunBloodGameData.Instance.currentStageId);
            }
            finally
            {
                HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
            }
        }

        [Theory]
        [InlineData("frameFour", "player4", "haibao2")]
        [InlineData("frameFive", "player5", "haibao3")]
        public void Stages1004And1005SwitchTheBackgroundPiecesWhileHolding(string frame, string anim, string poster)
        {
            Session session = GameRun.Start();
            // Progress 1005 unlocks both frameFour and frameFive, so either theory case can click
            // its stage.
            GameData.Instance.profileDictionary["0"].MainMissionProgress = "1005";
            string screen = session.Run("click chapter1frame/chapter1", "seed 1", "click " + frame + "/one", "wait 0.3", "hold", "wait 0.1");
            Transform bg = FightSceneManager.Instance.CurrentBG, skeleton = GunBloodGameData.Instance.MainPlayerNew.Skeleton;
            Assert.Contains("anim=" + anim, screen);
            // While holding, haibao1 is hidden, the stage's own poster shows, and ShiTou shows
            // only on the player4 stage.
            Assert.False(bg.Find("haibao1").gameObject.activeSelf);
            Assert.True(bg.Find(poster).gameObject.activeSelf);
            Assert.Equal(anim == "player4", bg.Find("ShiTou").gameObject.activeSelf);
            // The skeleton is moved off its parent during the hold and returned to zero on
            // release.
            Assert.NotEqual(Vector3.zero, skeleton.localPosition);
            screen = session.Run("release", "wait 0.1");
            Assert.Contains("actor PlayerNew(Clone) (-3, -1.5) anim=idle", screen);
            Assert.True(bg.Find("haibao1").gameObject.activeSelf);
            Assert.False(bg.Find(poster).gameObject.activeSelf);
            Assert.False(bg.Find("ShiTou").gameObject.activeSelf);
            Assert.Equal(Vector3.zero, skeleton.localPosition);
            // After release qiang1 is active only on the player5 stage.
            Assert.Equal(anim == "player5", bg.Find("qiang1").gameObject.activeSelf);
        }

        [Fact]
        public void BreakingWhileTheGuardLooksIsCaughtAndFails()
        {
            Session session = Enter(1);
            // With seed 1 the guard stands idle at (-2, -0.6) at 5.3 seconds, inside the player's
            // breakout window.
            Assert.Contains("actor Mx-101(Clone) (-2, -0.6) anim=idle", session.Run("wait 5.3"));
            string screen = session.Run("hold", "wait 0.1");
            // One tenth of a second of holding switches him to over and prints his tips; FailView
            // appears only a second later, after the catch has played.
            Assert.Contains("actor Mx-101(Clone) (-2, -0.6) anim=over tip=", screen);
            Assert.Contains("views: FightView\n", screen);
            Assert.Contains("views: FightView > FailView", session.Run("wait 1"));
        }

        [Fact]
        public void BreakingAsTheGuardWalksInRangeStopsHim()
        {
            Session session = Enter(2);
            // With seed 2 the guard is walking at (2.8, -0.6) at 4.3 seconds.
            Assert.Contains("actor Mx-101(Clone) (2.8, -0.6) anim=walk", session.Run("wait 4.3"));
            string screen = session.Run("hold", "wait 0.3");
            Assert.Contains("anim=over tip=", screen);
            // Only the position before " anim" is kept; the same position a second later shows he
            // stopped walking when the player was caught.
            string guard = Line(screen, "actor Mx-101").Split(" anim")[0];
            Assert.Contains(guard, session.Run("wait 1"));
            Assert.Contains("views: FightView > FailView", session.ScreenText());
        }

        [Fact]
        public void StageTimerWarnsAtAQuarterAndFailsAtZero()
        {
            Session session = Enter(3);
            // With seed 3 the timer mask reads 0.23… at 22 seconds, below a quarter, and the timer
            // frame is scaled as a warning.
            Assert.Contains("fill FightView/timeBg/mask: 0.23", session.Run("wait 22"));
            Assert.NotEqual(1f, Session.Find("FightView/timeBg").transform.localScale.x);
            // Still FightView alone at 28.5 seconds and FailView at 29.5, which brackets the time
            // limit between the two; the mask is then 0.
            Assert.Contains("views: FightView\n", session.Run("wait 6.5"));
            string screen = session.Run("wait 1");
            Assert.Contains("views: FightView > FailView", screen);
            Assert.Contains("fill FightView/timeBg/mask: 0", screen);
        }

        [Fact]
        public void TipsThrobThenHideAndReset()
        {
            Session session = Enter(1);
            // A tap while the guard faces the player is enough to be caught.
            session.Run("wait 5.3", "tap");
            string screen = session.Run("wait 0.2");
            // 0.2 seconds later the tips are scaled to 0.73 and tip1 mirrored to -0.73.
            Assert.Contains("anim=over tip=0.73 tip1=-0.73", screen);
            screen = session.Run("wait 0.4");
            // 0.6 seconds after the tap the tips are no longer printed, and their scales are back
            // to 0.5 and -0.5 for the next throb.
            Assert.Contains("actor Mx-101(Clone) (-2, -0.6) anim=over\n", screen);
            Transform guard = GunBloodGameData.Instance.policeman.transform;
            Assert.Equal(0.5f, guard.Find("tip").localScale.x);
            Assert.Equal(-0.5f, guard.Find("tip1").localScale.x);
            Assert.Contains("views: FightView > FailView", session.Run("wait 0.5"));
        }

        [Fact]
        public void PatrolGroupPassesWhileTheGuardHidesThenHeReturns()
        {
            // Seed 58 brings the group: at 8.8 seconds Mx-100 stands at the entry point (5.6,
            // -0.6) and Mx-101 is gone.
            Session session = Enter(58);
            string screen = session.Run("wait 8.8");
            Assert.Contains("actor Mx-100(Clone) (5.6, -0.6) anim=idle", screen);
            Assert.DoesNotContain("actor Mx-101", screen);
            Assert.Contains("actor Mx-100(Clone) (-2, -0.6) anim=player", session.Run("wait 5.5"));
            // At 19.8 seconds the group has left and Mx-101 is back at (5.6, -0.6); four seconds
            // later he walks again.
            screen = session.Run("wait 5.5");
            Assert.DoesNotContain("actor Mx-100", screen);
            Assert.Contains("actor Mx-101(Clone) (5.6, -0.6) anim=idle", screen);
            Assert.Contains("actor Mx-101(Clone)", session.Run("wait 4"));
            Assert.Contains("anim=walk", Line(session.ScreenText(), "actor Mx-101"));
        }
    }
}
