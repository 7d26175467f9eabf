/*
 * Drives the home-scene views through a scripted Session and checks what they show and store. Each
 * test starts a game run and pushes a view context onto the shared ContextManager stack. It then
 * sends text commands (click, key, wait, screen) and checks the returned screen dump, the
 * profile's gold and equipment, PlayerPrefs keys, and components found by path. Open is the entry
 * point the tests share, and it can reuse a running session. Tests that need state to survive a
 * restart create a save folder and start a second run on it.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    public class HomeViewsTests
    {
        /// <summary>
        /// Starts a new run unless a session is passed in, so a test can reopen a view on the same
        /// session. The 0.05 s wait after the push lets the view build before the caller reads the
        /// screen.
        /// </summary>
        static Session Open(BaseContext context, Session s = null)
        {
            s = s ?? GameRun.Start();
            Singleton<ContextManager>.Instance.Push(context);
            s.Run("wait 0.05");
            return s;
        }

        /// <summary>
        /// The start of the views line in the screen dump. Pushed views follow it, joined by " &gt;
        /// ", so V + "\n" means every pushed view has been popped.
        /// </summary>
        const string V = "views: ChooseChapterView";

        static GameObject Find(string path) { return Session.Find(path); }

        /// <summary>
        /// The first profile in GameData, whose Gold, AdsCount and EquipId the views write.
        /// </summary>
        static Profile Me { get { return GameData.Instance.profileList[0]; } }

        /// <summary>
        /// The sorting layer of a renderer under the player preview, which shows whether the
        /// character is drawn below or above the menu.
        /// </summary>
        static string Layer(string part) { return Find("Player(Clone)/" + part).GetComponent<Renderer>().sortingLayerName; }

        [Fact]
        public void HomeScreenShowsStageAndCharacterAndItsButtonsWork()
        {
            Session s = Open(new HomeSceneContext());
            string screen = s.Run("wait 0.6");
            Assert.Contains("text HomeSceneView/stageObj/stage/Text: \"01\"", screen);
            Assert.Contains("actor Player(Clone) (-5.7, 1) anim=idle0", screen);
            Assert.Contains("sounds: Gun", screen);
            Assert.Equal("1001", GunBloodGameData.Instance.currentStageId);
            // The home preview carries no PlayerInput, so touch input cannot move it.
            Assert.Null(Find("Player(Clone)").GetComponent<PlayerInput>());
            Assert.Contains("event leaderboard: show", s.Run("click ButtonGoogle"));
            // Entered again later: the rebuilt preview's gun bone follows the animation too.
            Singleton<ContextManager>.Instance.Pop();
            // The wait lets the popped view close before the home view is pushed again on the same
            // session.
            s.Run("wait 0.05");
            Open(new HomeSceneContext(), s);
            Assert.Equal(Spine.Unity.SkeletonUtilityBone.Mode.Follow, Find("GunIK").GetComponent<Spine.Unity.SkeletonUtilityBone>().mode);
            // Escape on the home view pushes QuitGameView on top of it.
            Assert.Contains("HomeSceneView > QuitGameView\n", s.Run("key Escape"));
            // The button's name is used as it stands in the scene; clicking it loads the fight
            // scene.
            Assert.Contains("scene: FightScene", s.Run("click HomeSceneView/strat", "wait 0.1"));
        }

        /// <summary>
        /// Lowers the stored DailyGift_day by one, so the next time sign-in opens it counts as a
        /// later day. It then runs the given command (reopening sign-in by default) and returns its
        /// screen. Two calls with no claim in between put two days between claims.
        /// </summary>
        static string NextDay(Session s, string open = "click HomeSceneView/signin")
        {
            PlayerPrefs.SetInt("DailyGift_day", PlayerPrefs.GetInt("DailyGift_day") - 1);
            return s.Run(open);
        }

        [Fact]
        public void SignInPaysOneDayADayForAWeekThenHidesItself()
        {
            string save = GameRun.NewSaveFolder();
            Session s = Open(new HomeSceneContext(), GameRun.Start("HomeScene", save));
            string screen = s.Run("click HomeSceneView/signin");
            // A fresh save lists all seven days, and day 7 pays x300.
            Assert.Contains("text Signin/box/day7/Text_day: \"Day 7\"\n  text Signin/box/day7/Text_coin: \"x300\"", screen);
            // Day 1 is not switched off, so it can be claimed.
            Assert.DoesNotContain("off Signin/box/day1\n", screen);
            Assert.Contains("gold: 20\n", s.Run("click Signin/box/day1"));
            screen = s.Run("click Signin/box/Button_close", "click HomeSceneView/signin");
            // Reopened on the same day, the claimed day 1 and the not-yet-due day 2 are both off.
            Assert.Contains("off Signin/box/day1\n", screen);
            Assert.Contains("off Signin/box/day2\n", screen);
            // A missed day starts the week over.
            NextDay(s, "click Signin/box/Button_close");
            // The first shift ran with the close command and this one reopens the view, so two
            // days have passed since day 1 was claimed.
            NextDay(s);
            Assert.DoesNotContain("off Signin/box/day1\n", s.Run("screen"));
            s.Run("click Signin/box/day1", "click Signin/box/Button_close");
            // Each pass moves one day on, checks that day's box is open and claims it.
            for (int day = 2; day <= 7; day++)
            {
                Assert.DoesNotContain("off Signin/box/day" + day + "\n", NextDay(s));
                s.Run("click Signin/box/day" + day, "click Signin/box/Button_close");
            }
            // Day 1 is paid twice, before and after the reset, so the total is 20 + 20 + 40 + 60 +
            // 80 + 100 + 150 + 300 = 770.
            Assert.Equal(20 + 20 + 40 + 60 + 80 + 100 + 150 + 300, Me.Gold);
            // The dailygiftend flag is set once day 7 is claimed, and the sign-in button is
            // removed.
            Assert.Equal(1, PlayerPrefs.GetInt("dailygiftend"));
            Assert.Null(Find("HomeSceneView/signin"));
            // A new run on the same save still hides the button.
            Open(new HomeSceneContext(), GameRun.Start("HomeScene", save));
            Assert.Null(Find("HomeSceneView/signin"));
        }

        [Fact]
        public void FreeGoldPaysForAWatchedAdAndHidesTheButton()
        {
            Session s = Open(new HomeSceneContext());
            // Cancel pops the ad view, leaving only the home view above the chapter view.
            Assert.Contains(V + " > HomeSceneView\n", s.Run("click freegold", "click AdsRewardView/bg/Button_cancel"));
            string screen = s.Run("click freegold", "click AdsRewardView/bg/Button_confirm");
            Assert.Contains("event ad: rewarded watched", screen);
            // The watched ad pays 100 gold and counts one ad in the profile.
            Assert.Equal(100, Me.Gold);
            Assert.Equal(1, Me.AdsCount);
            // stampKey holds the time of the watch, within 2 s of now.
            Assert.InRange(TimeManager.Instance.TimeStamp - PlayerPrefs.GetInt("stampKey"), 0, 2);
            Assert.Null(Find("HomeSceneView/freegold"));
            // Moving the stamp 301 s into the past lets the cooldown pass. The button is checked
            // again after the home view comes back from the equip menu.
            PlayerPrefs.SetInt("stampKey", TimeManager.Instance.TimeStamp - 301);
            s.Run("click HomeSceneView/equip", "click HomeSceneMainMenuView/back");
            Assert.NotNull(Find("HomeSceneView/freegold"));
        }

        [Fact]
        public void ShopShowsSixPacksWithPricesAndTheStoreAnswersUnpaid()
        {
            Session s = Open(new BuyCoinContext());
            // The click on the sixth pack's button also returns a screen that lists every pack's
            // amount and price.
            string screen = s.Run("click Shop/box1 (5)/Button");
            Assert.Contains("text Shop/box1/Text: \"x100\"\n  text Shop/box1/Button/Text: \"$0.99\"", screen);
            Assert.Contains("text Shop/box1 (5)/Text: \"x1200\"\n  text Shop/box1 (5)/Button/Text: \"$9.99\"", screen);
            // The store reports the purchase as unpaid, so no gold is added.
            Assert.Contains("event store: buy 5004 -> unpaid", screen);
            Assert.Null(Find("Shop/Shop/box_title/Text"));
            // Closing pops the shop and leaves the bare chapter view.
            Assert.Contains(V + "\n", s.Run("click Shop/Shop/Button_close", "wait 0.05"));
        }

        [Fact]
        public void NoGoldTipOpensTheShopAndClosesWithIt()
        {
            Session s = Open(new NoGoldTipContext());
            // Confirm pushes Shop above the tip.
            Assert.Contains(V + " > NoGoldTipView > Shop\n", s.Run("click NoGoldTipView/bg/confirm"));
            // Closing the shop also removes the tip under it.
            Assert.Contains(V + "\n", s.Run("click Shop/Shop/Button_close", "wait 0.05"));
            Open(new NoGoldTipContext(), s);
            // Cancel pops the tip on its own.
            Assert.Contains(V + "\n", s.Run("click NoGoldTipView/bg/cancel", "wait 0.05"));
        }

        [Fact]
        public void CommonTipShowsConfirmOrWatchAdsAndLeadsOn()
        {
            // isBuyDiamond hides the ads button and sends confirm to the Shop. The text comes from
            // key "17".
            Session s = Open(new CommonTipContext { textKey = "17", isBuyDiamond = true });
            string screen = s.Run("screen");
            Assert.Contains("text CommonTipView/bg/bg/decribe: \"Do you want to quit the game?\"", screen);
            Assert.Null(Find("CommonTipView/bg/Button_ads"));
            Assert.Equal("Berlin Sans FB Demi", Find("CommonTipView/bg/bg/decribe").GetComponent<Text>().font.name);
            Assert.Contains(V + " > Shop\n", s.Run("click CommonTipView/bg/Button_confirm"));
            Assert.Contains(V + "\n", s.Run("click Shop/Shop/Button_close", "wait 0.05"));
            // isWatchAds hides confirm. Its ads button plays a rewarded ad and then pops the tip.
            Open(new CommonTipContext { textKey = "17", isWatchAds = true }, s);
            Assert.Null(Find("CommonTipView/bg/Button_confirm"));
            screen = s.Run("click CommonTipView/bg/Button_ads");
            Assert.Contains("event ad: rewarded watched", screen);
            Assert.Contains(V + "\n", screen);
            // isEndlessAccounts sends confirm to StatsView.
            Open(new CommonTipContext { textKey = "17", isEndlessAccounts = true }, s);
            Assert.Contains(V + " > StatsView\n", s.Run("click CommonTipView/bg/Button_confirm"));
        }

        [Fact]
        public void StatsPausesShowsTheScoreAndKeepsTheHighScore()
        {
            Session s = GameRun.Start();
            // The score is set before the stats view opens, because the view reads it when it is
            // built.
            GunBloodGameData.Instance.EndlessTotalFuck = 42;
            string screen = Open(new StatsContext(), s).Run("screen");
            // The stats view pauses time, and a new best score of 42 is submitted to the
            // leaderboard.
            Assert.Contains("time scale: 0", screen);
            Assert.Contains("text StatsView/bg/txt_scoretitle/txt_score: \"42\"", screen);
            Assert.Contains("event leaderboard: submit YOUR_LEADERBOARD_ID 42", screen);
            // Confirm loads the home scene and sets the time scale back to 1.
            screen = s.Run("click StatsView/bg/btn_makesure", "wait 0.1");
            Assert.Contains("scene: HomeScene  time scale: 1", screen);
            // A lower score of 10 is shown but not submitted, and HighScore keeps 42.
            GunBloodGameData.Instance.EndlessTotalFuck = 10;
            screen = Open(new StatsContext(), s).Run("screen");
            Assert.Contains("txt_score: \"10\"", screen);
            Assert.DoesNotContain("submit YOUR_LEADERBOARD_ID 10", screen);
            Assert.Equal(42, PlayerPrefs.GetInt("HighScore"));
        }

        [Fact]
        public void ToastEntersByStyleAndJumpPopsItself()
        {
            // In the JUMP style the toast is still up after 1 s and has popped itself by 2.2 s.
            Session s = Open(new ToastContext("Hi", ToastStyle.JUMP));
            Assert.Contains(V + " > Toast\n", s.Run("wait 1"));
            Assert.Contains("text Toast/BG/Text: \"Hi\"", s.Run("screen"));
            Assert.Contains(V + "\n", s.Run("wait 1.2"));
            // The FADE style starts almost transparent with its tip hidden, and the tip appears
            // after 1 s.
            Open(new ToastContext("Faded", ToastStyle.FADE), s);
            Assert.Contains("alpha Toast/BG: 0.", s.Run("screen"));
            Assert.False(Find("Toast").transform.Find("BG/tip").gameObject.activeSelf);
            s.Run("wait 1");
            Assert.True(Find("Toast/BG/tip").activeSelf);
            // Calling Show on the live Toast restarts it in the SCROLL style. It starts scaled
            // below 1, reaches full size within 0.5 s and shows the new text, still on the stack.
            Find("Toast").GetComponent<Toast>().Show("Again", ToastStyle.SCROLL);
            s.Run("wait 0.02");
            Assert.True(Find("Toast/BG").transform.localScale.x < 1f);
            string screen = s.Run("wait 0.5");
            Assert.Contains(V + " > Toast\n", screen);
            Assert.Contains("Toast/BG/Text: \"Again\"", screen);
            Assert.True(Find("Toast/BG").transform.localScale.x > 0.99f);
        }

        /// <summary>
        /// Reads the shoe slot of the preview's SkinChanger. When no shoe is worn, TryGetValue
        /// leaves id null, so null is returned.
        /// </summary>
        static string WornShoe()
        {
            string id;
            Find("Player(Clone)/Skeleton/Body").GetComponent<SkinChanger>().slots.TryGetValue(ItemType.Shoe, out id);
            return id;
        }

        [Fact]
        public void EquipMenuCentresTheWornShoeEquipsOwnedShoesAndGoesBack()
        {
            string save = GameRun.NewSaveFolder();
            Session s = Open(new HomeSceneContext(), GameRun.Start("HomeScene", save));
            string screen = s.Run("click HomeSceneView/equip", "wait 0.05");
            // Equip pushes the main menu view over the home view.
            Assert.Contains(V + " > HomeSceneView > HomeSceneMainMenuView\n", screen);
            Assert.Contains("shoe_item(Clone)/name: \"Sandals\"", screen);
            // While the menu is open the preview body is on UI_Down. After going back, the
            // skeleton is on UI_Up.
            Assert.Equal("UI_Down", Layer("Skeleton/Body"));
            // No shoe worn yet: the first is centred.
            Transform panel = Find("HomeSceneMainMenuView/shoes/mask/Panel").transform;
            // The centred item is scaled to 2. The second shoe has no lock shown and the third
            // does.
            Assert.Equal(2f, panel.GetChild(0).localScale.x, 3);
            Assert.Equal("equip/shoe2", panel.GetChild(1).Find("bgdown/profile").GetComponent<Image>().sprite.name);
            Assert.False(panel.GetChild(1).Find("bgdown/lock").gameObject.activeSelf);
            Assert.True(panel.GetChild(2).Find("bgdown/lock").gameObject.activeSelf);
            Assert.Null(WornShoe());
            // The right arrow centres the next shoe and, because it is owned, equips it as 4002.
            s.Run("click shoes/right_arrow", "wait 2");
            Assert.Equal(2f, panel.GetChild(1).localScale.x, 2);
            Assert.Equal("4002", WornShoe());
            // A locked shoe changes nothing.
            s.Run("click shoes/right_arrow", "wait 2");
            Assert.Equal(2f, panel.GetChild(2).localScale.x, 2);
            // Once the last item is centred the right arrow is gone.
            Assert.Null(Find("shoes/right_arrow"));
            Assert.Equal("4002", WornShoe());
            screen = s.Run("click HomeSceneMainMenuView/back");
            Assert.Contains(V + " > HomeSceneView\n", screen);
            // Going back plays the UI_Click sound.
            Assert.Contains(", UI_Click\nprogress", screen);
            Assert.Equal("UI_Up", Layer("Skeleton"));
            // Kept in the profile: the next visit wears it and centres on it.
            Open(new HomeSceneContext(), GameRun.Start("HomeScene", save)).Run("click HomeSceneView/equip", "wait 0.05");
            Assert.Equal("4002", Me.EquipId[2]);
            Assert.Equal("4002", WornShoe());
            Assert.Equal(2f, Find("HomeSceneMainMenuView/shoes/mask/Panel").transform.GetChild(1).localScale.x, 3);
        }
    }
}
