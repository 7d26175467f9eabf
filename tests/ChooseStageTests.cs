/*
 * Drives the home-scene menus, which are the chapter list, the stage list, the settings and the
 * quit dialog, and checks how a stage click builds the fight scene. ReenterHome writes a saved
 * progress and reloads HomeScene so the menus rebuild from it. Locked items appear as "off" lines
 * in the screen dump. The asserts read the dump as well as live objects through Session.Find and
 * the game's singletons. The Escape test ends by running a second Host process, because confirming
 * the quit ends the process it runs in.
 */
using System.Diagnostics;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZendaRa;

namespace Tests
{
    /// <summary>choosing a chapter and a stage, starting the fight, Escape asks to quit.</summary>
    public class ChooseStageTests
    {
        // The saved progress a player would have reached, then the chapter screen entered again.
        static void ReenterHome(Session session, string progress)
        {
            // Progress is written before the load so the menus built by the new scene read it;
            // LoadScene takes effect on a later frame, so the wait lets the scene start before the
            // caller looks.
            GameData.Instance.profileDictionary["0"].MainMissionProgress = progress;
            SceneManager.LoadScene("HomeScene");
            session.Run("wait 0.1");
        }

        static string SpriteOf(string path)
        {
            // Find and GetComponent throw when the path or Image is absent, failing the test at
            // the lookup.
            return Session.Find(path).GetComponent<Image>().sprite.name;
        }

        [Fact]
        public void ChapterScreenOpensChaptersByProgressAndItsButtonsWork()
        {
            Session session = GameRun.Start();
            Assert.Contains("views: ChooseChapterView > ChooseStageView", session.Run("click chapter1frame/chapter1"));
            // Return leaves the stage list, and the setting button then opens SettingView over the
            // chapter view.
            Assert.Contains("views: ChooseChapterView > SettingView", session.Run("click chapter1frame/chapter1", "click return", "click bg/setting"));

            // Progress 1006 unlocks chapter 2 with frame sprite chapter/box_1 while chapter 3
            // stays off.
            ReenterHome(session, "1006");
            string screen = session.ScreenText();
            Assert.DoesNotContain("off ChooseChapterView/bg/chapter2frame/chapter2", screen);
            Assert.Contains("off ChooseChapterView/bg/chapter3frame/chapter3", screen);
            Assert.Equal("chapter/box_1", SpriteOf("chapter2frame"));
            Assert.Contains("views: ChooseChapterView > ChooseStageView", session.Run("click chapter2frame/chapter2"));
            // Opening chapter 2 shows only its own stage group.
            Assert.False(ChooseStageView.Instance.transform.Find("bg/chapter1").gameObject.activeSelf);
            Assert.True(ChooseStageView.Instance.transform.Find("bg/chapter2").gameObject.activeSelf);

            ReenterHome(session, "1010");
            Assert.DoesNotContain("off ChooseChapterView/bg/chapter3frame/chapter3", session.ScreenText());
            // Chapter 3 skips the stage list and goes straight to the fight; currentChapterId is
            // "2" here and "1" for chapter 2, one below the chapter's number.
            Assert.Contains("scene: FightScene", session.Run("click chapter3frame/chapter3", "wait 0.1"));
            Assert.Equal("2", GunBloodGameData.Instance.currentChapterId);
            Assert.Equal("1010", GunBloodGameData.Instance.currentStageId);
        }

        [Fact]
        public void ArrivingHomeAfterAStageOpensTheStageListOfTheProgressChapter()
        {
            Session session = GameRun.Start();
            // Set before the reload so arrival opens the stage list of progress 1007's chapter;
            // ChooseStageContext.chapterId is 2 here, counting from one unlike currentChapterId.
            HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.HomeView_Stage;
            ReenterHome(session, "1007");
            Assert.Contains("views: ChooseChapterView > ChooseStageView", session.ScreenText());
            Assert.Equal(2, ChooseStageContext.Instance.chapterId);
            Assert.True(Session.Find("bg/chapter2").activeSelf);
            // Static, so it is set back for later sessions.
            HomeSceneManager.enterHomeSceneMode = EnterHomeSceneMode.none;
        }

        [Fact]
        public void StageScreenOpensStagesUpToProgressAndAStageStartsAfterATenthOfASecond()
        {
            Session session = GameRun.Start();
            string screen = session.Run("click chapter1frame/chapter1");
            // New progress leaves frameTwo locked; clicking it is ignored, so after 0.3 seconds
            // the scene is still HomeScene.
            Assert.Contains("off ChooseStageView/bg/chapter1/frameTwo/one", screen);
            Assert.Contains("scene: HomeScene", session.Run("click chapter1/frameTwo/one", "wait 0.3"));
            // Return goes back to the chapter view alone.
            Assert.Contains("views: ChooseChapterView\n", session.Run("click return"));
            // Entered again, a stage click plays its tone once: the listeners of the first entry are gone.
            session.Run("click chapter1frame/chapter1");
            int tones = AudioManager.Instance.Tones.Count;
            session.Run("click chapter1/frameOne/one");
            Assert.Equal(tones + 1, AudioManager.Instance.Tones.Count);

            ReenterHome(session, "1006");
            screen = session.Run("click chapter2frame/chapter2");
            // In chapter 2 with progress 1006, frameOne is open with no mask and frameTwo carries
            // a lock.
            Assert.DoesNotContain("off ChooseStageView/bg/chapter2/frameOne/one", screen);
            Assert.Contains("off ChooseStageView/bg/chapter2/frameTwo/one", screen);
            Assert.Null(Session.Find("chapter2/frameOne/mask"));
            Assert.NotNull(Session.Find("chapter2/frameTwo/lock"));

            session.Run("click chapter2/frameOne/one");
            // The clicked frame switches to sprite stage/box_1 at once.
            Assert.Equal("stage/box_1", SpriteOf("chapter2/frameOne"));
            // Still home at 0.05 seconds and in the fight by 0.15, the tenth-of-a-second delay.
            Assert.Contains("scene: HomeScene", session.Run("wait 0.05"));
            Assert.Contains("scene: FightScene", session.Run("wait 0.1"));
            Assert.Equal("1", GunBloodGameData.Instance.currentChapterId);
            // Stage 1006 is the first of chapter 2, currentChapterId "1".
            Assert.Equal("1006", GunBloodGameData.Instance.currentStageId);
        }

        [Fact]
        public void FightSceneBuildsBackgroundActorsHudAndCamera()
        {
            Session session = GameRun.Start();
            // Stage 1001 builds the player at (-3, -1.5), the guard Mx-101 at (5.6, -0.6), chapter
            // music and a background under BGRoot.
            string screen = session.Run("click chapter1frame/chapter1", "click chapter1/frameOne/one", "wait 0.2");
            Assert.Contains("scene: FightScene", screen);
            Assert.Contains("views: FightView", screen);
            Assert.Contains("actor PlayerNew(Clone) (-3, -1.5) anim=idle", screen);
            Assert.Contains("actor Mx-101(Clone) (5.6, -0.6)", screen);
            Assert.Contains("music: chapter1Bg", screen);
            Assert.NotNull(Session.Find("BGRoot/BG_Main(Clone)"));
            // The camera follows the player within an area, and policeman refers to the spawned
            // guard.
            CameraMove cameraMove = Camera.main.GetComponent<CameraMove>();
            Assert.Equal(CameraMode.FollowTarget_Area, cameraMove.cameraMode);
            Assert.Same(GunBloodGameData.Instance.MainPlayerNew.transform, cameraMove.target);
            Assert.Same(Session.Find("Mx-101(Clone)").GetComponent<MonsterNew>(), GunBloodGameData.Instance.policeman);
        }

        [Fact]
        public void LaterChaptersBuildTheirOwnActors()
        {
            Session session = GameRun.Start();
            ReenterHome(session, "1010");
            string screen = session.Run("click chapter2frame/chapter2", "click chapter2/frameOne/one", "wait 0.3");
            // Chapter 2 places both actors at y -3 with the guard asleep, sets the player's
            // collider height to 0.9, checked to three decimals, and gives the camera area Rect(0,
            // -1, 0, 2).
            Assert.Contains("actor PlayerNew(Clone) (-3, -3)", screen);
            Assert.Contains("actor Mx-101(Clone) (-1.5, -3) anim=sleep2", screen);
            Assert.Equal(0.9f, GunBloodGameData.Instance.MainPlayerNew.GetComponent<BoxCollider2D>().size.y, 3);
            Assert.Equal(new Rect(0, -1f, 0, 2), Camera.main.GetComponent<CameraMove>().followTarget_AreaConfig.worldArea);

            ReenterHome(session, "1010");
            // Chapter 3 brings its own music, a ColliderStop, the dog Mx-102 as policeDog, and a
            // camera area 150 wide.
            screen = session.Run("click chapter3frame/chapter3", "wait 0.1");
            Assert.Contains("music: chapter3Bg", screen);
            Assert.NotNull(Session.Find("ColliderStop(Clone)"));
            Assert.Same(Session.Find("Mx-102(Clone)").GetComponent<MonsterDog>(), GunBloodGameData.Instance.policeDog);
            Assert.Equal(150, Camera.main.GetComponent<CameraMove>().followTarget_AreaConfig.worldArea.width);
        }

        [Fact]
        public void EscapeOpensQuitDialogOnceCancelPopsConfirmEndsTheHost()
        {
            Session session = GameRun.Start();
            // Two Escapes still show a single QuitGameView; the views line ends right after it,
            // and opening the dialog fires a GameEnd interstitial.
            string screen = session.Run("key Escape", "key Escape");
            Assert.Contains("views: ChooseChapterView > QuitGameView\n", screen);
            Assert.Contains("text QuitGameView/bg/Text: \"Do you want to quit the game?\"", screen);
            Assert.Contains("event ad: interstitial GameEnd", screen);
            Assert.Contains("views: ChooseChapterView\n", session.Run("click bg/cancel"));

            // Under CN the dialog prints no text line and shows its title and confirm image
            // objects.
            LTLocalization.LanguageType = LanguageType.CN;
            SceneManager.LoadScene("HomeScene");
            screen = session.Run("wait 0.1", "key Escape");
            Assert.DoesNotContain("text QuitGameView", screen);
            Assert.NotNull(Session.Find("QuitGameView/bg/title"));
            Assert.NotNull(Session.Find("QuitGameView/bg/confirm/image"));

            // Confirm kills the process, so it runs in a host process of its own.
            string folder = Path.GetDirectoryName(typeof(Session).Assembly.Location);
            // Host.dll sits beside the test assembly and is run through dotnet with both standard
            // streams redirected.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(folder, "Host.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process host = Process.Start(start))
            {
                // Closing standard input ends the command stream, so the host does not wait for
                // more.
                host.StandardInput.Write("key Escape\nscreen\nclick bg/confirm\nscreen\n");
                host.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe cannot block the child;
                // exit must come within 20 seconds with a non-zero code.
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(20000));
                Assert.NotEqual(0, host.ExitCode);
                Assert.Contains("QuitGameView", output);
                // Only one scene line appears, so the second screen command never ran: confirm
                // ended the process first.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "scene: "));
            }
        }
    }
}
