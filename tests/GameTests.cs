/*
 * Checks the title, the main menu and the bloom postprocess, starting from a run stopped at the
 * open main menu, 181 frames in. Sounds show as "cue" lines in the printed text, and an exit shows
 * as script lines left unread.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
            // Sound cues are written to Console.Out, which GameRun keeps in Printed.
            Assert.Contains("cue StoneSlide", run.Printed);
        }

        [Fact]
        public void BloomOverABoundSceneTargetCombinesWithTheWholeSceneAndKeepsItsBuffers()
        {
            var bloom = GameRun.Field<BloomPostprocess.BloomComponent>(new GameRun(MainMenu).Core, "bloom");
            var device = bloom.GraphicsDevice;
            // The scene is a 1280 by 720 target bound at slot 0 before bloom draws, and Draw runs
            // twice so the second call reuses what the first made.
            var scene = new RenderTarget2D(device, 1280, 720, 1, SurfaceFormat.Color, RenderTargetUsage.PreserveContents);
            device.SetRenderTarget(0, scene);
            bloom.Draw(new GameTime());
            var buffer = GameRun.Field<RenderTarget2D>(bloom, "renderTarget1");
            bloom.Draw(new GameTime());
            // After Draw, texture slot 1 holds the full 1280-wide scene, the scene target is bound
            // again, and renderTarget1 is still the same object.
            Assert.Equal(1280, ((Texture2D)device.Textures[1]).Width);
            Assert.Same(scene, device.GetRenderTarget(0));
            Assert.Same(buffer, GameRun.Field<RenderTarget2D>(bloom, "renderTarget1"));
        }

        [Fact]
        public void ExitFromTheMainMenuEndsRun()
        {
            // Five S moves to the sixth item, Exit; after Z the game stops reading, so "x1000\n"
            // stays unread and the MenuClick cue is the last line printed.
            var run = new GameRun(MainMenu + "S\n\nS\n\nS\n\nS\n\nS\n\nZ\nx1000\n");
            Assert.EndsWith("cue MenuClick\n", run.Printed.Replace("\r", ""));
            Assert.Equal("x1000\n", run.Unread);
        }

        [Fact]
        public void MenuMovesItsCursorConfirmsTheChosenItemAndMayKeepTheCursor()
        {
            // Three S then W leaves the cursor on index 2, and Z confirms it: the demo starts and
            // the menu hides.
            var run = new GameRun(MainMenu + "S\n\nS\n\nS\n\nW\n\nZ\nx20\n");
            var menu = GameRun.Field<MenuDisplay>(run.Core, "menu");
            Assert.Equal(GameMode.Demo, run.Core.GameMode);
            Assert.Equal(MenuState.Hide, menu.State);
            var items = new[] { new MenuDisplay.Item("A", null), new MenuDisplay.Item("B", null), new MenuDisplay.Item("C", null) };
            // ShowMenuWithOldSelectedIndex keeps index 2 from the last choice, while ShowMenu puts
            // the cursor back on 0.
            menu.ShowMenuWithOldSelectedIndex(items);
            Assert.Equal(2, GameRun.Field<int>(menu, "selectedIndex"));
            menu.ShowMenu(items);
            Assert.Equal(0, GameRun.Field<int>(menu, "selectedIndex"));
        }
    }
}
