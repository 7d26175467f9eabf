/*
 * Checks the first screen of a fresh start: the home scene, the chapter chooser with chapters 2
 * and 3 off, home music and progress 1001.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsChapterScreenWithLockedChaptersAndHomeMusic()
        {
            string screen = GameRun.Start().ScreenText();
            Assert.Contains("scene: HomeScene", screen);
            Assert.Contains("views: ChooseChapterView", screen);
            Assert.Contains("off ChooseChapterView/bg/chapter2frame/chapter2", screen);
            Assert.Contains("off ChooseChapterView/bg/chapter3frame/chapter3", screen);
            Assert.Contains("music: homebg", screen);
            Assert.Contains("progress: 1001", screen);
        }
    }
}
