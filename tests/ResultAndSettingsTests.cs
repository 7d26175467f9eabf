/*
 * Plays the result, pause and settings screens from a real fight entered through the chapter menu.
 * It checks the view stack, time scale, gold, stage progress, PlayerPrefs, and the service events
 * (ads, store, leaderboard, opened links) that the screen dump reports. WinView and FailView are
 * pushed onto the ContextManager directly, or FailView is reached by letting the stage timer run
 * out. StoreService answers purchases as unpaid unless PayNextPurchaseForTest is called first.
 * Save folders let the sound settings and the no-ads purchase be checked across restarts.
 */
using System;
using System.Linq;
using Host;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZendaRa;

namespace Tests
{
    /// <summary>Win, fail, pause and settings screens; ads, store and leaderboard.</summary>
    public class ResultAndSettingsTests
    {
        /// <summary>
        /// Seeds 4, opens chapter 1's first stage and waits 0.5 s for the fight view. It can start
        /// from a running home-scene session as well as from a new run.
        /// </summary>
        static Session Fight(Session s = null)
        {
            s = s ?? GameRun.Start();
            s.Execute("seed 4");
            s.Run("click chapter1frame/chapter1", "click frameOne/one", "wait 0.5");
            return s;
        }

        /// <summary>Caught, as MonsterNew pushes FailView (the timer way is in the fail test).</summary>
        static void Caught(Session s)
        {
            Singleton<ContextManager>.Instance.Push(new FailContext());
        }

        /// <summary>
        /// The name of the sprite on the Image at the path. Buttons that are switched off show
        /// btnSpriteArray/btn_gray.
        /// </summary>
        static string Sprite(string path)
        {
            return Session.Find(path).GetComponent<Image>().sprite.name;
        }

        [Fact]
        public void WinPaysGoldDoublesItOnceForAnAdAndContinueMovesProgressOn()
        {
            Session s = Fight();
            // HighScore is set before the win so the score submitted on leaving can be checked.
            PlayerPrefs.SetInt("HighScore", 7);
            // As PlayerNew does at the finish of a run.
            Singleton<ContextManager>.Instance.Push(new WinContext());
            string screen = s.ScreenText();
            Assert.Contains("time scale: 0\nviews: FightView > WinView", screen);
            // succesOrFail is true after a win and, as the fail test checks, after a loss too.
            Assert.True(FightSceneManager.Instance.succesOrFail);
            Assert.Contains("text WinView/WinViewBG/img_title/txt_title: \"Victory\"", screen);
            // Stage 1001 awards 50 gold.
            Assert.Contains("img_coin/Text: \"+50\"", screen);
            Assert.Contains("gold: 50", screen);

            // The second click does nothing. The reward doubles once to 100 gold, the button turns
            // off and grey, and only one rewarded ad is logged.
            screen = s.Run("click ButtonWatchADs", "click ButtonWatchADs");
            Assert.Contains("img_coin/Text: \"+100\"", screen);
            Assert.Contains("gold: 100", screen);
            Assert.Contains("off WinView/WinViewBG/ButtonWatchADs", screen);
            Assert.Equal("btnSpriteArray/btn_gray", Sprite("ButtonWatchADs"));
            Assert.Single(ServiceLog.Events, e => e == "ad: rewarded watched");

            // Continue returns home, submits the high score, plays an interstitial and moves
            // progress to 1002.
            screen = s.Run("click ButtonSkipLevel", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1\nviews: ChooseChapterView\n", screen);
            Assert.Contains("event leaderboard: submit YOUR_LEADERBOARD_ID 7", screen);
            Assert.Contains("event ad: interstitial GameMiddle", screen);
            Assert.Contains("progress: 1002  gold: 100", screen);
            Assert.Equal("1002", GunBloodGameData.Instance.currentStageId);
        }

        [Fact]
        public void WinOnStage3020GreysContinueAndReturnResumesTheFight()
        {
            Session s = Fight();
            // Stage 3020 is added with nextStageId -1 and a 10 gold award, which greys out
            // Continue.
            GameData.Instance.stageDataDictionary["3020"] = new StageData { Time = 60, nextStageId = "-1", goldAward = 10 };
            GunBloodGameData.Instance.currentStageId = "3020";
            Singleton<ContextManager>.Instance.Push(new WinContext());
            Assert.Contains("off WinView/WinViewBG/ButtonSkipLevel", s.ScreenText());
            Assert.Equal("btnSpriteArray/btn_gray", Sprite("ButtonSkipLevel"));

            // Clicking the greyed Continue does nothing. Return resumes the fight with no
            // interstitial and keeps progress at 1001.
            string screen = s.Run("click ButtonSkipLevel", "click WinViewBG/return", "wait 0.1");
            Assert.Contains("scene: FightScene  time scale: 1\nviews: FightView\n", screen);
            Assert.DoesNotContain("interstitial", screen);
            Assert.Contains("progress: 1001  gold: 10", screen);
        }

        [Fact]
        public void FailFromTheTimerShowsKillsAndEachButtonLeavesUnpaused()
        {
            Session s = Fight();
            PlayerPrefs.SetInt("HighScore", 3);
            GunBloodGameData.Instance.EndlessTotalFuck = 4;
            // The stage timer runs out: FightView pushes FailView.
            string screen = s.Run("wait " + (GameData.Instance.stageDataDictionary["1001"].Time + 1));
            Assert.Contains("time scale: 0\nviews: FightView > FailView", screen);
            Assert.True(FightSceneManager.Instance.succesOrFail);
            // The kill count shown comes from EndlessTotalFuck.
            Assert.Contains("text FailView/FailViewBG/img_reward/img_coin/Text: \"4\"", screen);
            Assert.Contains("text FailView/ButtonRefight/Text: \"Try again\"", screen);

            FightSceneManager before = FightSceneManager.Instance;
            // Try again plays a rewarded ad and builds a new FightSceneManager.
            screen = s.Run("click ButtonRefight", "wait 0.5");
            Assert.Contains("scene: FightScene  time scale: 1\nviews: FightView\n", screen);
            Assert.Contains("event ad: rewarded watched", screen);
            Assert.NotSame(before, FightSceneManager.Instance);

            Caught(s);
            // Upgrade goes home in HomeView_character mode. Switch player goes home in
            // HomeView_gun mode.
            screen = s.Run("click ButtonUpgrade", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1", screen);
            Assert.Equal(EnterHomeSceneMode.HomeView_character, HomeSceneManager.enterHomeSceneMode);

            Caught(Fight(s));
            screen = s.Run("click ButtonSwitchPlayer", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1", screen);
            Assert.Equal(EnterHomeSceneMode.HomeView_gun, HomeSceneManager.enterHomeSceneMode);

            Caught(Fight(s));
            // Nothing is submitted while the fail view is shown. Quit submits the high score, then
            // plays an interstitial and sets the home mode to none.
            Assert.DoesNotContain("leaderboard", s.ScreenText());
            screen = s.Run("click ButtonQuit", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1\nviews: ChooseChapterView\n", screen);
            Assert.Contains("event leaderboard: submit YOUR_LEADERBOARD_ID 3\nevent ad: interstitial GameMiddle", screen);
            Assert.Equal(EnterHomeSceneMode.none, HomeSceneManager.enterHomeSceneMode);
        }

        [Fact]
        public void PauseStopsTimeUntilClosedAndLeadsToANewFightOrHome()
        {
            Session s = Fight();
            string paused = s.Run("click Button_stop");
            Assert.Contains("time scale: 0\nviews: FightView > Pause", paused);
            Assert.True(TimeManager.Instance.IsPaused);
            // The time bar and progress lines are kept to check that nothing moves while paused.
            string timeBar = paused.Split('\n').First(l => l.Contains("timeBg/mask"));
            string progress = paused.Split('\n').First(l => l.Contains("ProgressBG/Progress")) + "\n";
            // The pause view's background catches a press on the world under it.
            string screen = s.Run("hold", "wait 5");
            Assert.Contains(timeBar, screen);
            Assert.Contains(progress, screen);
            Assert.DoesNotContain("Toast", screen);

            screen = s.Run("click Button_close", "wait 0.1");
            Assert.Contains("time scale: 1\nviews: FightView\n", screen);
            Assert.False(TimeManager.Instance.IsPaused);
            // After closing the pause view, holding changes the progress line again.
            Assert.DoesNotContain(progress, s.Run("hold", "wait 1"));

            FightSceneManager before = FightSceneManager.Instance;
            // Restarting from the pause view also plays a rewarded ad and builds a new manager.
            screen = s.Run("click Button_stop", "click Button_reFight", "wait 0.5");
            Assert.Contains("scene: FightScene  time scale: 1\nviews: FightView\n", screen);
            Assert.Contains("event ad: rewarded watched", screen);
            Assert.NotSame(before, FightSceneManager.Instance);

            // Main goes home after an interstitial.
            screen = s.Run("click Button_stop", "click Button_main", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1", screen);
            Assert.Contains("event ad: interstitial GameMiddle", screen);
        }

        [Fact]
        public void SettingsFlipSoundAndMusicOpenLinksAndAnUnpaidNoAdsChangesNothing()
        {
            Session s = GameRun.Start();
            // Both switches are turned off before the links and the unpaid NoAds purchase are
            // tried.
            string screen = s.Run("click bg/setting", "click SoundOnOrOff", "click MusicOnOrOff",
                "click bg1/Share", "click MyFavourite", "click bg1/Message", "click NoAds");
            Assert.Contains("views: ChooseChapterView > SettingView", screen);
            Assert.Contains("text SettingView/bg1/SoundOnOrOff/off: \"sound off\"", screen);
            Assert.Contains("text SettingView/bg1/MusicOnOrOff/off: \"music off\"", screen);
            Assert.Contains("music: none", screen);
            // Only one UI_Click tone is recorded, so clicks made with sound off add none.
            Assert.Equal(new[] { "UI_Click" }, AudioManager.Instance.Tones);
            Assert.Contains("url https://play.google.com/store/apps/details?id=com.example.breakout\n"
                + "url market://details?id=com.example.breakout\nurl mailto:developer@example.com", screen);
            Assert.Contains("event store: buy 9999 -> unpaid", screen);
            Assert.DoesNotContain("off SettingView/bg1/NoAds", screen);
            Assert.False(PluginManager.Instance.AdsDisable);

            // Turning both back on and leaving starts the homebg music, and the tone count reaches
            // 4.
            screen = s.Run("click SoundOnOrOff", "click MusicOnOrOff", "click bg2/Back");
            Assert.Contains("views: ChooseChapterView\n", screen);
            Assert.Contains("music: homebg", screen);
            Assert.Equal(4, AudioManager.Instance.Tones.Count);

            Fight(s);
            // Settings opened in a fight pause time, and Back resumes it.
            Assert.Contains("time scale: 0\nviews: FightView > SettingView", s.Run("click Button_setting"));
            Assert.Contains("time scale: 1\nviews: FightView\n", s.Run("click bg2/Back", "wait 0.1"));
        }

        [Fact]
        public void SoundAndMusicSettingsAreKeptAfterARestart()
        {
            string save = GameRun.NewSaveFolder();
            // This run turns both switches off, and a second run on the same save shows them still
            // off with no music and no tones.
            GameRun.Start("HomeScene", save).Run("click bg/setting", "click SoundOnOrOff", "click MusicOnOrOff");
            string screen = GameRun.Start("HomeScene", save).Run("click bg/setting");
            Assert.Contains("SoundOnOrOff/off: \"sound off\"", screen);
            Assert.Contains("MusicOnOrOff/off: \"music off\"", screen);
            Assert.Contains("music: none", screen);
            Assert.Empty(AudioManager.Instance.Tones);
        }

        [Fact]
        public void APaidNoAdsPurchaseDisablesTheButtonAndStopsInterstitialsForGood()
        {
            string save = GameRun.NewSaveFolder();
            Session s = GameRun.Start("HomeScene", save);
            // The next purchase is paid, so NoAds turns itself off and sets AdsDisable.
            StoreService.PayNextPurchaseForTest();
            string screen = s.Run("click bg/setting", "click NoAds");
            Assert.Contains("event store: buy 9999 -> paid", screen);
            Assert.Contains("off SettingView/bg1/NoAds", screen);
            Assert.True(PluginManager.Instance.AdsDisable);

            s.Run("click bg2/Back");
            // Leaving a fight through the pause menu then shows no interstitial.
            screen = Fight(s).Run("click Button_stop", "click Button_main", "wait 0.1");
            Assert.Contains("scene: HomeScene", screen);
            Assert.DoesNotContain("interstitial", screen);

            // A new run on the same save still shows NoAds off.
            Assert.Contains("off SettingView/bg1/NoAds", GameRun.Start("HomeScene", save).Run("click bg/setting"));
        }
    }
}
