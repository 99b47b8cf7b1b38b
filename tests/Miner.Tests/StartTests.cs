/*
 * Checks that the splash screen shows before Enter and the main menu, without Continue, in the
 * last frame.
 */
using Xunit;

namespace Miner.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashScreenLeadsToTheMainMenu()
        {
            Play play = Play.Run("wait 10", "Enter", "wait 120");

            // Everything printed before frame 132 belongs to the splash screen.
            string splash = play.Output.Substring(0, play.Output.IndexOf("--- frame 132"));
            Assert.Contains("Press Start", splash);
            Assert.Contains("Copyright   Alex Example & Sam Example   2009", splash);
            foreach (string entry in new[] { "Miner: Dig Deep", "New game", "Load", "Help", "Options", "Credits", "Unlock game", "Exit" })
                Assert.Contains(entry, play.Screen);
            Assert.DoesNotContain("Continue", play.Screen);
        }
    }
}
