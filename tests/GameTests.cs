using Microsoft.Xna.Framework;
using RALRORIO.Dragoon;
using Xunit;

namespace Dragoon.Tests
{
    // 002: the game as a player starts it.
    public class GameTests
    {
        const string MainMenu = "x120\nEnter\nx60\n";

        [Fact]
        public void EnterOnTheTitleOpensTheMainMenu()
        {
            var run = new GameRun(MainMenu);
            Assert.Equal(MenuState.Open, GameRun.Field<MenuDisplay>(run.Core, "menu").State);
            Assert.Contains("cue StoneSlide", run.Printed);
        }

        [Fact]
        public void ExitFromTheMainMenuEndsRun()
        {
            var run = new GameRun(MainMenu + "S\n\nS\n\nS\n\nS\n\nS\n\nZ\nx1000\n");
            Assert.EndsWith("cue MenuClick\n", run.Printed.Replace("\r", ""));
            Assert.Equal("x1000\n", run.Unread);
        }
    }
}
