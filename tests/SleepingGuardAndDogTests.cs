/*
 * Covers chapter 2 stages 1006 to 1008 by driving a scripted session. EnterStage starts from a
 * save folder, writes the progress, reloads the home scene and clicks into the chosen stage with a
 * fixed seed. Tests then hold and release input, step time with Until or fixed waits, and match
 * lines of the screen text. Winning tests restart a session on the same save folder to show that
 * the new progress was stored, and failing tests check that progress stayed the same.
 */
using Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Stages 1006-1009: the sleeping guard, the walk and the dog.</summary>
    public class SleepingGuardAndDogTests
    {
        // Opens chapter 2 with the given progress, then enters the stage as a player does.
        static Session EnterStage(string progress, string stageFrame, string saveFolder, string seed = "0")
        {
            Session session = GameRun.Start("HomeScene", saveFolder);
            GameData.Instance.profileList[0].MainMissionProgress = progress;
            SceneManager.LoadScene("HomeScene");
            session.Run("wait 0.2", "seed " + seed, "click chapter2frame/chapter2", "click chapter2/" + stageFrame + "/one", "wait 0.5");
            return session;
        }

        static string ProgressAfterRestart(string saveFolder)
        {
            // Starts a new session on the same folder, so the progress line shows only what was
            // saved.
            return GameRun.Start("HomeScene", saveFolder).ScreenText();
        }

        // Steps frame by frame until the screen shows the text (or the time is up).
        static string Until(Session session, string text, float seconds)
        {
            // The screen is checked before any step, so a text that is already shown returns at
            // once.
            string screen = session.ScreenText();
            // Each step waits 0.02 s and seconds*60 steps are allowed, so the budget is 1.2 times
            // the given time: 6 gives 360 steps, or 7.2 s. On timeout the last screen is returned,
            // so the caller's assert fails.
            for (int i = 0; i < seconds * 60 && !screen.Contains(text); i++)
            {
                screen = session.Run("wait 0.02");
            }
            return screen;
        }

        [Fact]
        public void SleepingGuardStageIsWonBySquattingInBurstsAndOpens1007()
        {
            string save = GameRun.NewSaveFolder();
            Session session = EnterStage("1006", "frameOne", save);
            string screen = session.Run("hold", "wait 5");
            Assert.Contains("anim=squat_player1", screen);
            Assert.Contains("anim=sleep2", screen);
            // After 5 s of holding, the player squats, the guard shows sleep2, the progress bar is
            // half full and noise is above 0.
            Assert.Contains("fill FightView/ProgressBG/Progress: 0.5", screen);
            Assert.Contains("fill FightView/noiseBg/Progress: 0.", screen);
            Assert.Contains("FightView/UI_Fire", screen);
            screen = session.Run("release", "wait 4");
            Assert.Contains("PlayerNew(Clone) (-3, -3) anim=idle_xiuxian", screen);
            // The newline pins noise at exactly 0 after 4 s of rest.
            Assert.Contains("fill FightView/noiseBg/Progress: 0\n", screen);
            session.Execute("hold");
            // Holding again brings the guard to sleep3, and by then the progress bar has left the
            // screen.
            screen = Until(session, "anim=sleep3", 6);
            Assert.Contains("PlayerNew(Clone) (-3, -3) anim=squat_player2", screen);
            Assert.DoesNotContain("ProgressBG", screen);
            screen = session.Run("release", "wait 1.5");
            Assert.Contains("anim=walk2", screen);
            Assert.Contains("text Toast(Clone)/BG/Text: \"You escaped!\"", screen);
            screen = session.Run("wait 2");
            Assert.Contains("alpha FightView/Image: 0.", screen);
            screen = session.Run("wait 4");
            Assert.Contains("views: ChooseChapterView > ChooseStageView", screen);
            Assert.Contains("progress: 1007", screen);
            // The restarted session confirms that progress 1007 was saved.
            Assert.Contains("progress: 1007", ProgressAfterRestart(save));
        }

        [Fact]
        public void SleepingGuardWakesWhenNoiseReachesTheLimit()
        {
            Session session = EnterStage("1006", "frameOne", GameRun.NewSaveFolder());
            session.Execute("hold");
            // Holding without a break ends with the guard in attack2 and the player in player6.
            // The fail view follows only 1.5 s later, and progress stays at 1006.
            string screen = Until(session, "anim=attack2", 10);
            Assert.Contains("PlayerNew(Clone) (-3, -3) anim=player6", screen);
            Assert.Contains("Mx-101(Clone) (-1.5, -3) anim=attack2", screen);
            screen = session.Run("release", "wait 0.5");
            Assert.Contains("anim=player7", screen);
            Assert.DoesNotContain("FailView", screen);
            screen = session.Run("wait 1");
            Assert.Contains("views: FightView > FailView", screen);
            Assert.Contains("progress: 1006", screen);
        }

        [Fact]
        public void WalkStageIsWonByWalkingTheDistanceAndOpens1008()
        {
            string save = GameRun.NewSaveFolder();
            Session session = EnterStage("1007", "frameTwo", save);
            string screen = session.Run("hold", "wait 4");
            // The prefix matches any x that begins with 1.9 after 4 s of walking.
            Assert.Contains("PlayerNew(Clone) (1.9", screen);
            Assert.Contains("anim=walk0", screen);
            Assert.Contains("FightView/UI_Fire", screen);
            Assert.DoesNotContain("noiseBg", screen);
            screen = session.Run("release", "wait 1");
            Assert.Contains("anim=walk4", screen);
            Assert.DoesNotContain("UI_Fire", screen);
            session.Execute("hold");
            screen = Until(session, "PlayerNew(Clone) (9.5", 8);
            // When the player reaches x 9.5 the light is up at y -1.96, and holding on still wins.
            Assert.Contains("actor light (9.5, -1.96)", screen);
            screen = Until(session, "You escaped!", 6);
            Assert.Contains("text Toast(Clone)/BG/Text: \"You escaped!\"", screen);
            screen = session.Run("release", "wait 3.5");
            Assert.Contains("scene: HomeScene", screen);
            Assert.Contains("progress: 1008", screen);
            Assert.Contains("progress: 1008", ProgressAfterRestart(save));
        }

        [Fact]
        public void LightCatchesThePlayerWalkingIntoItWhileItIsLow()
        {
            Session session = EnterStage("1007", "frameTwo", GameRun.NewSaveFolder());
            string screen = session.Run("hold", "wait 10", "release");
            // Holding for 10 s reaches x 7.9 while the light is low. The next two Until calls wait
            // for the light to rise and fall again, so the second hold starts while it is low.
            Assert.Contains("actor light (9.5, -3.9)", screen);
            Assert.Contains("PlayerNew(Clone) (7.9", screen);
            Assert.Contains("actor light (9.5, -1.96)", Until(session, "light (9.5, -1.96)", 3));
            Until(session, "light (9.5, -3.9)", 5);
            session.Execute("hold");
            screen = Until(session, "anim=player6", 2);
            Assert.Contains("actor light (9.5, -3.9)", screen);
            // Walking into the low light gives player6 with no fail view yet; the fail view
            // appears a second later.
            Assert.DoesNotContain("FailView", screen);
            screen = session.Run("wait 1");
            Assert.Contains("views: FightView > FailView", screen);
            Assert.Contains("progress: 1007", screen);
        }

        [Fact]
        public void DogCatchesThePlayerWalkingWhileItIsThere()
        {
            Session session = EnterStage("1008", "frameThree", GameRun.NewSaveFolder(), "1");
            session.Execute("hold");
            // Seed 1 fixes when the warning tip shows, with the dog at x 900.
            string screen = Until(session, "FightView/tip at", 10);
            Assert.Contains("FightView/dog at x 900", screen);
            // Stopping during the warning: the dog runs in, barks and leaves without a catch.
            screen = session.Run("release");
            screen = Until(session, "Dog", 3);
            // After the release, the dog comes in to x 300 and no fail follows within 2.5 s.
            Assert.Contains("FightView/dog at x 300", screen);
            screen = session.Run("wait 2.5");
            Assert.DoesNotContain("FailView", screen);
            session.Execute("hold");
            screen = Until(session, "anim=player6", 15);
            // Walking while the dog is present ends in player6 before any escape toast.
            Assert.DoesNotContain("FightView/dog at x 900", screen);
            Assert.DoesNotContain("You escaped!", screen);
            screen = session.Run("wait 1");
            Assert.Contains("views: FightView > FailView", screen);
            Assert.Contains("progress: 1008", screen);
        }
    }
}
