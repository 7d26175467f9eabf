/*
 * Starts the FightScene_Test scene, where the kit's CharacterLoader loads a player team and an
 * opponent team, and a FightViewTest overlay adds IMGUI buttons driven by "gui" commands. The 切换UI
 * button toggles between the overlay and FightView. The weapon buttons, shown only in overlay
 * mode, rewrite the profile's WeaponId and rearm the player. A slider sets the time scale.
 */
using Host;
using Xunit;
using ZendaRa.StrategyGameKit;

namespace Tests
{
    public class FightSceneTestOverlayTests
    {
        [Fact]
        public void FightSceneTestStartsKitShowsOverlaySwitchesUIsAndRearmsPlayer()
        {
            Session session = GameRun.Start("FightScene_Test");
            string screen = session.Run("seed 1", "wait 0.5");
            Assert.Contains("views: FightViewTest > FightView", screen);
            Assert.Contains("actor Player - No.1 (-3, -1.96) anim=idle0", screen);
            Assert.Contains("actor EnemyMx100 - No.2", screen);
            Assert.Contains("actor EnemyMx110 - No.3", screen);
            // MainPlayer is the first member of the player team, facing two opponents.
            Assert.Same(GunBloodGameData.Instance.MainPlayer, CharacterLoader.Instance.PlayerTeamList[0]);
            Assert.Equal(2, CharacterLoader.Instance.OpponentTeamList.Count);
            Assert.Contains("gui button: 切换UI", screen);
            Assert.DoesNotContain("gui button: 2 Shotgun", screen);

            Character first = CharacterLoader.Instance.OpponentTeamList[0];
            // A second of holding hurts the first opponent; toggling then shows the overlay alone,
            // with gun texts, an fps readout and weapon buttons.
            screen = session.Run("hold", "wait 1", "release", "gui 切换UI", "wait 0.1");
            Assert.True(first.Blood < first.MaxBlood);
            Assert.Contains("views: FightViewTest\n", screen);
            Assert.Contains("text FightViewTest/gun1: \"8/12   0.1\"", screen);
            Assert.Contains("text FightViewTest/gun2: \"30/30   0.0\"", screen);
            Assert.Contains(" fps", screen);
            Assert.Contains("gui button: 2 Shotgun", screen);

            screen = session.Run("gui 2 Shotgun", "wait 0.1");
            // Shotgun id 2 takes the first slot and the second slot holds "0"; both guns show full
            // ammo, 6/6 and 12/12.
            Assert.Equal(new[] { "2", "0" }, GameData.Instance.profileDictionary["0"].WeaponId);
            Assert.Contains("text FightViewTest/gun1: \"6/6   0.0\"", screen);
            Assert.Contains("text FightViewTest/gun2: \"12/12   0.0\"", screen);

            // Moving the slider to 0.5 sets the time scale and its label.
            screen = session.Run("slide timeScaleSlider 0.5", "wait 0.1");
            Assert.Contains("time scale: 0.5", screen);
            Assert.Contains("text FightViewTest/timeScaleText: \"TimeMachine: x0.5\"", screen);

            // Toggling again returns to FightView and the gun texts go.
            screen = session.Run("gui 切换UI", "wait 0.1");
            Assert.Contains("views: FightViewTest > FightView", screen);
            Assert.DoesNotContain("FightViewTest/gun1", screen);
        }

        [Fact]
        public void AWeaponButtonArmsAPlayerWhoseProfileHoldsOneWeapon()
        {
            Session session = GameRun.Start("FightScene_Test");
            // With a single slot the button replaces it, the array stays one long, and no engine
            // error is logged.
            GameData.Instance.profileDictionary["0"].WeaponId = new[] { "0" };
            string screen = session.Run("seed 1", "wait 0.5", "gui 切换UI", "wait 0.1", "gui 2 Shotgun", "wait 0.1");
            Assert.Equal(new[] { "2" }, GameData.Instance.profileDictionary["0"].WeaponId);
            Assert.Contains("text FightViewTest/gun1: \"6/6   0.0\"", screen);
            Assert.Empty(UnityEngine.Engine.Errors);
        }
    }
}
