/*
 * Drives stage 1010 through a scripted session. StartRun saves progress 1010, reloads the home
 * scene and opens chapter 3 with a fixed seed. Each test then feeds taps and waits and checks the
 * returned screen text and the live objects. Runner, Dog and Smoke read the current instances from
 * the game data on every use. WaitForDogBehind steps single frames until the dog closes on the
 * runner, so the chase and jump tests can act at the moment of contact.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZendaRa;

namespace Tests
{
    /// <summary>stage 1010, the run - jump, chasers, fades, win view or capture.</summary>
    public class RunStageTests
    {
        // Progress 1010 saved, the chapter screen entered again, chapter 3 started.
        static Session StartRun(string seed = "1")
        {
            Session session = GameRun.Start();
            // The progress is written before the home scene reloads, so the chapter screen built
            // by that load sees it.
            GameData.Instance.profileList[0].MainMissionProgress = "1010";
            SceneManager.LoadScene("HomeScene");
            // The seed is set before the chapter is clicked, so random draws during the stage,
            // such as the dog's dash draw, repeat from run to run.
            session.Run("wait 0.1", "seed " + seed, "click chapter3frame/chapter3", "wait 0.1");
            return session;
        }

        static PlayerNew Runner { get { return GunBloodGameData.Instance.MainPlayerNew; } }

        static MonsterDog Dog { get { return GunBloodGameData.Instance.policeDog; } }

        /// <summary>
        /// If the child named Smork were missing, Find would return null and this property would
        /// throw.
        /// </summary>
        static bool Smoke { get { return Runner.transform.Find("Smork").gameObject.activeSelf; } }

        // Frame by frame until the dog's box is this near the runner's (both at scale 0.9).
        static void WaitForDogBehind(Session session, float gap)
        {
            // The sum of both box widths times 0.45 is half of each width at scale 0.9; for
            // example, widths 1 and 0.8 give 0.81.
            float halves = (Runner.GetComponent<BoxCollider2D>().size.x + Dog.GetComponent<BoxCollider2D>().size.x) * 0.45f;
            // Ends once the space between the two boxes' facing edges is at most gap, or after
            // 1200 frames (about 20.4 s). It asserts nothing on timeout, so the callers' later
            // checks catch that case. The measure assumes the dog is to the left.
            for (int i = 0; i < 20 * 60 && Runner.transform.position.x - Dog.transform.position.x - halves > gap; i++)
            {
                session.Execute("wait 0.017");
            }
        }

        [Fact]
        public void RunnerWaitsAtTheStopThenJumpsWithASmallColliderAndLandsOnTheGround()
        {
            Session session = StartRun();
            string screen = session.Run("wait 1");
            // One second in, the runner waits at x -11.1 with speed 0 until the first tap.
            Assert.Contains("actor PlayerNew(Clone) (-11.1, 0) anim=run0", screen);
            Assert.Equal(0f, Runner.speed);
            Assert.True(Smoke && Runner.transform.Find("Shadow").gameObject.activeSelf);
            Assert.Null(Session.Find("FightView/noiseBg"));
            Assert.Null(Session.Find("FightView/timeBg"));

            BoxCollider2D box = Runner.GetComponent<BoxCollider2D>();
            // Vector2 is a struct, so this keeps the pre-jump size for the check after landing.
            Vector2 size = box.size;
            screen = session.Run("tap");
            Assert.Contains("anim=jump", screen);
            Assert.Contains("Jump", screen);
            // The tap shrinks the collider to 0.1 by 0.1, starts movement at speed 2 and hides the
            // smoke.
            Assert.Equal(new Vector2(0.1f, 0.1f), box.size);
            Assert.True(Runner.transform.position.y > 0.9f);
            Assert.Equal(2f, Runner.speed);
            Assert.False(Smoke);

            screen = session.Run("wait 0.6");
            Assert.Equal(size, box.size);
            // The runner is back on the ground, to two decimal places.
            Assert.Equal(0f, Runner.transform.position.y, 2);
            Assert.True(Runner.transform.position.x > -10f);
            Assert.True(Smoke);
            Assert.Contains("anim=run0", screen);

            Assert.Null(Session.Find("FightView/UI_Fire"));
            session.Run("wait 4");
            Assert.True(Runner.isBreaking);
            Assert.NotNull(Session.Find("FightView/UI_Fire"));
        }

        [Fact]
        public void DogSlowsHopsThenChargesAndCatchesARunnerWhoDoesNotJump()
        {
            Session session = StartRun();
            session.Run("tap", "wait 6.5");
            // Timeline from the tap: by 6.5 s the dog is between local x -3 and -1 at speed 0.5,
            // and 4 s later it runs at 2.
            Assert.InRange(Dog.transform.localPosition.x, -3f, -1f);
            Assert.Equal(0.5f, Dog.moveSpeed);
            session.Run("wait 4");
            Assert.Equal(2f, Dog.moveSpeed);

            float top = 0;
            // Runs at most 600 frames and stops once the dog passes x 4, keeping the highest y
            // reached.
            for (int i = 0; i < 10 * 60 && Dog.transform.position.x < 4; i++)
            {
                session.Execute("wait 0.017");
                top = System.Math.Max(top, Dog.transform.position.y);
            }
            Assert.True(top > 0.5f, "the dog hops over the block at x 3");

            session.Run("wait 4");
            Assert.Equal(5f, Dog.moveSpeed);
            WaitForDogBehind(session, 0);
            string screen = session.Run("wait 0.5");
            Assert.Contains("anim=down", screen);
            Assert.Contains("text FightView/Text: \"Caught!\"", screen);
            Assert.Equal(0f, GunBloodGameData.Instance.policeman.moveSpeed);
            float caughtAt = Dog.transform.position.x;
            Assert.Contains("views: FightView > FailView", session.Run("wait 2"));
            // This is an exact comparison, so the dog must not move at all after the catch.
            Assert.Equal(caughtAt, Dog.transform.position.x);
        }

        [Fact]
        public void TheAPointGivesTheDogOneDashDraw()
        {
            // Seed 2: the one draw after the a-point says no dash, so the dog keeps the runner's pace.
            Session session = StartRun("2");
            // From 9.5 s, 100 samples 0.1 s apart (10 s in all) must all show speed 2.
            session.Run("tap", "wait 9.5");
            for (int i = 0; i < 100; i++)
            {
                Assert.Equal(2f, Dog.moveSpeed);
                session.Run("wait 0.1");
            }
            Assert.DoesNotContain("FailView", session.ScreenText());
        }

        [Fact]
        public void DarkZoneFadesInWithItsTextAndOutAgainAtTheAPoint()
        {
            Session session = StartRun();
            string screen = session.Run("tap", "wait 5.4");
            Assert.Contains("text FightView/Text: \"Hide in the dark!\"", screen);
            // The prefix 0. matches a partial alpha, so the image is still fading in.
            Assert.Contains("alpha FightView/Image: 0.", screen);
            screen = session.Run("wait 3");
            // The image line has left the screen text; 1.5 s later the text is gone too and the
            // image is fading again.
            Assert.DoesNotContain("alpha FightView/Image", screen);
            screen = session.Run("wait 1.5");
            Assert.DoesNotContain("text FightView/Text", screen);
            Assert.Contains("alpha FightView/Image: 0.", screen);
            // The newline pins the final alpha at exactly 0 rather than a value starting with 0.
            Assert.Contains("alpha FightView/Image: 0\n", session.Run("wait 3"));
        }

        [Fact]
        public void JumpingOverTheChargingDogWinsTheRun()
        {
            Session session = StartRun();
            session.Run("tap", "wait 14");
            // The second tap comes while the boxes are still 0.3 apart, so the jump is under way
            // before they meet.
            WaitForDogBehind(session, 0.3f);
            session.Run("tap", "wait 1");
            Assert.True(Dog.transform.position.x > Runner.transform.position.x, "the dog ran on under the jump");
            // The progress bar fill is runner x divided by 42, checked to one decimal.
            Assert.Equal(Runner.transform.position.x / 42f, FightView.Instance.progress.fillAmount, 1);

            string screen = session.Run("wait 10");
            Assert.Contains("text FightView/Text: \"You made it!\"", screen);
            Assert.True(Runner.transform.position.x >= 42f);
            Assert.Contains("views: FightView > WinView", session.Run("wait 2.5"));
        }

        [Fact]
        public void PolicemanCatchingTheRunnerStopsTheDogAndFails()
        {
            Session session = StartRun();
            session.Run("tap", "wait 1");
            MonsterNew policeman = GunBloodGameData.Instance.policeman;
            // Places the policeman 0.6 to the left of and 0.405 below the runner, so the catch
            // begins within 0.1 s.
            policeman.transform.position = Runner.transform.position + new Vector3(-0.6f, -0.405f, 0);
            session.Run("wait 0.1");
            Assert.Equal("idle_up", Runner.sa.AnimationName);
            Assert.Equal(0f, Dog.moveSpeed);
            // The catch sets the runner to idle_up, stops the dog and sets stopTouch, and 0.6 s
            // later the policeman attacks.
            Assert.True(Runner.stopTouch);
            session.Run("wait 0.6");
            Assert.Equal("attack", policeman.ani.AnimationName);
            Assert.Equal("down", Runner.sa.AnimationName);
            Assert.Contains("views: FightView > FailView", session.Run("wait 2.2"));
        }
    }
}
