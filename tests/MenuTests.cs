/*
 * Drives the menus, the pause during a round and the screens after a match through scripts, and
 * checks short-lived states with steps that act at given frames. Private fields are read and
 * private core methods are called by reflection. Paid runs a test as the full game by clearing the
 * trial flag for its length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RALRORIO.Dragoon;
using Xunit;

namespace Dragoon.Tests
{
    // 002: the menus and the screens around a match, as a player reaches them.
    public class MenuTests
    {
        const string MainMenu = "x120\nEnter\nx60\n";
        /// <summary>
        /// From the main menu, three S and Z open the fourth item, Settings: 189 frames.
        /// </summary>
        const string SettingsMenu = MainMenu + "S\n\nS\n\nS\n\nZ\n\n";
        // Single Player and the selector's Z: a fight against the CPU, 303 frames in.
        const string SinglePlayer = MainMenu + "Z\nx60\nZ\nx60\n";
        /// <summary>
        /// The first frame after the 303 frames of SinglePlayer; Fight + n is n frames into the
        /// round.
        /// </summary>
        const int Fight = 304;

        static MenuDisplay Menu(GameRun run)
        {
            return GameRun.Field<MenuDisplay>(run.Core, "menu");
        }

        static string[] Items(GameRun run)
        {
            return GameRun.Field<MenuDisplay.Item[]>(Menu(run), "items").Select(item => item.Text).ToArray();
        }

        static T Field<T>(GameRun run, string name)
        {
            return GameRun.Field<T>(run.Core, name);
        }

        static float Amount(GameRun run, string screen)
        {
            // The screen's transit amount: 1 when the screen is fully shown, 0 when hidden.
            return GameRun.Field<Transit>(Field<object>(run, screen), "transit").Amount;
        }

        static object Call(GameRun run, string name, params object[] args)
        {
            // Finds only non-public instance methods. The event handlers take a null sender and
            // EventArgs.Empty.
            return typeof(DragoonCore).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(run.Core, args);
        }

        static ActorState Fighter(GameRun run, int index)
        {
            // Index 0 is the player's fighter and index 1 the CPU's.
            return Field<List<Actor>>(run, "actors")[index].MotionControl.State;
        }

        // The stand-in is always the trial; a test of the full game sets it paid and restores it.
        static void Paid(Action test)
        {
            // Guide keeps the trial flag in a private static field. The finally block sets it back
            // to true, not to its earlier value. This is sound only because tests run one at a
            // time.
            FieldInfo trial = typeof(Guide).GetField("isTrialMode", BindingFlags.Static | BindingFlags.NonPublic);
            trial.SetValue(null, false);
            try
            {
                test();
            }
            finally
            {
                trial.SetValue(null, true);
            }
        }

        [Fact]
        public void SettingsToggleEachItemInPlace()
        {
            // Each Z toggles the item under the cursor and S moves down: Z and S six times toggle
            // items 0 to 5, then the last Z toggles item 6. The cursor stays on 6, so a toggle
            // keeps the menu on its item.
            var run = new GameRun(SettingsMenu + string.Concat(Enumerable.Repeat("Z\n\nS\n\n", 6)) + "Z\n\n");
            var settings = Field<Settings>(run, "settings");
            Assert.Equal(new[] { "4 Round Win", "Round Length: 60'", "Vibration : Disable", "Framerate Visible", "Bloom Visible", "Orthographic", "Actor Guide Visible", "Close" }, Items(run));
            Assert.Equal(6, GameRun.Field<int>(Menu(run), "selectedIndex"));
            // One toggle each: RoundWin goes from 3 to 4 and the round length becomes 3600 frames.
            // The bloom component follows BloomVisible.
            Assert.Equal(new object[] { 4, 3600, false, true, false, true, true },
                new object[] { settings.RoundWin.Value, settings.FramesPerRound.Value, settings.VibrationEnabled.Value, settings.PerformanceInfoVisible.Value, settings.BloomVisible.Value, settings.Orthographic.Value, settings.ActorGuideVisible.Value });
            Assert.False(Field<DrawableGameComponent>(run, "bloom").Visible);
            Assert.True(Field<DrawableGameComponent>(run, "frustumColliderDisplay").Visible);
        }

        [Fact]
        public void HowToPlayFadesInAndTheOwnersAGoesBack()
        {
            // Four S reach How To Play and pad One's A confirms it. Frame 224 is the last of the
            // 30 idle frames (181 + 8 + 5 + 30), by which the instructions have fully faded in.
            var run = new GameRun(MainMenu + "S\n\nS\n\nS\n\nS\n\nx5 One.A\nx30\nOne.A\nx20\n", (224, r =>
            {
                Assert.Equal(1f, Amount(r, "instructions"));
                Assert.Equal(MenuState.Hide, Menu(r).State);
            }));
            // The second One.A goes back, and 20 frames later the instructions are gone and the
            // main menu is open again.
            Assert.Equal(0f, Amount(run, "instructions"));
            Assert.Equal(MenuState.Open, Menu(run).State);
            Assert.Equal("Single Player", Items(run)[0]);
        }

        [Fact]
        public void TheOwnersStartPausesARoundAndCloseResumesIt()
        {
            // Start on pad One at frame 304 pauses the round. By frame 306 the pause menu is up, W
            // moves the cursor from the first item to the last, Close, and Z resumes play.
            var run = new GameRun(SinglePlayer + "One.Start\n\nW\n\nZ\nx20\n", (Fight + 2, r =>
            {
                Assert.Equal(GameState.Pause, r.Core.gameState.Value);
                Assert.Equal(new[] { "Settings", "How To Play", "Return to Main Menu", "Close" }, Items(r));
            }));
            Assert.Equal(GameState.Play, run.Core.gameState.Value);
            Assert.Equal(MenuState.Hide, Menu(run).State);
        }

        [Fact]
        public void SettingsInARoundListTheSixThatApply()
        {
            // Escape pauses as Start does, and Z opens Settings. The in-round list lacks the
            // round-count and round-length items, and B from it goes straight back to play.
            var run = new GameRun(SinglePlayer + "Escape\n\nZ\n\nB\nx20\n", (Fight + 4, r =>
            {
                Assert.Equal(GameState.Pause, r.Core.gameState.Value);
                Assert.Equal(new[] { "Vibration : Enable", "Framerate Visible", "Bloom Visible", "Orthographic", "Actor Guide Visible", "Close" }, Items(r));
            }));
            Assert.Equal(GameState.Play, run.Core.gameState.Value);
            Assert.Equal(MenuState.Hide, Menu(run).State);
        }

        [Fact]
        public void BackWithStartOnTheOwnersPadEndsRun()
        {
            // Back and Start held together on pad One end the game at once, so the idle line is
            // never read.
            var run = new GameRun(MainMenu + "One.Back One.Start\nx1000\n");
            Assert.Equal("x1000\n", run.Unread);
        }

        [Fact]
        public void BuyFullGameOpensTheMarketplaceAndGoesOnWithTheDemo()
        {
            // Six S reach the seventh item, Buy Full Game. Confirming it prints the marketplace
            // line for pad One, and the demo goes on behind the title.
            var run = new GameRun(MainMenu + string.Concat(Enumerable.Repeat("S\n\n", 6)) + "Z\nx10\n");
            Assert.Contains("marketplace One\n", run.Printed.Replace("\r", ""));
            Assert.Equal(GameMode.Demo, run.Core.GameMode);
            Assert.True(Field<DrawableGameComponent>(run, "titleDisplay").Visible);
        }

        [Fact]
        public void BuyingFromThePromotionOpensTheMarketplaceOverTheDemo()
        {
            // With the CPU's life at 0 from the first fight frame, the player takes the trial's
            // one round. 600 frames later the promotion is up, and its first item, Z, buys.
            var run = new GameRun(SinglePlayer + "x600\nZ\nx10\n", (Fight, r => Fighter(r, 1).Life = 0));
            Assert.False(Field<PromotionScreen>(run, "promotion").Visible);
            Assert.Contains("marketplace One\n", run.Printed.Replace("\r", ""));
            Assert.Equal(GameMode.Demo, run.Core.GameMode);
            Assert.True(Field<DrawableGameComponent>(run, "titleDisplay").Visible);
        }

        [Fact]
        public void ALostMatchShowsGameOverThenContinuingTheTrialOpensTheMainMenu()
        {
            // The player loses at the first fight frame. By Fight + 470 the game-over screen is
            // nearly in, and by Fight + 600 the promotion shows. S then Z picks its second item,
            // which opens the main menu without the marketplace.
            var run = new GameRun(SinglePlayer + "x600\nS\n\nZ\nx10\n",
                (Fight, r => Fighter(r, 0).Life = 0),
                (Fight + 470, r => Assert.True(Amount(r, "gameOver") > 0.9f)),
                (Fight + 600, r => Assert.True(Field<PromotionScreen>(r, "promotion").Visible)));
            Assert.False(Field<PromotionScreen>(run, "promotion").Visible);
            Assert.DoesNotContain("marketplace", run.Printed);
            Assert.Equal(MenuState.Open, Menu(run).State);
            Assert.Equal("Single Player", Items(run)[0]);
        }

        [Fact]
        public void AWonMatchOfTheFullGameRollsTheCreditsWhoseClickOpensTheMainMenu()
        {
            Paid(() =>
            {
                // Two round wins plus this round give the player 3, the default needed, so the
                // full game shows the credits rather than game over. Z on the credits opens the
                // main menu.
                var run = new GameRun(SinglePlayer + "x600\nZ\nx10\n",
                    (Fight, r =>
                    {
                        Fighter(r, 0).RoundWin = 2;
                        Fighter(r, 1).Life = 0;
                    }),
                    (Fight + 600, r =>
                    {
                        Assert.Equal(GameMode.Credits, r.Core.GameMode);
                        Assert.True(Field<CreditsScreen>(r, "credits").Visible);
                        Assert.Equal(0f, Amount(r, "gameOver"));
                    }));
                Assert.False(Field<CreditsScreen>(run, "credits").Visible);
                Assert.Equal(MenuState.Open, Menu(run).State);
                Assert.Equal("Single Player", Items(run)[0]);
            });
        }

        [Fact]
        public void F11AndFramerateVisibleShowThePerformanceDisplay()
        {
            // 199 frames bring the menu back with Framerate Visible on. F11 at frame 200 hides the
            // display by frame 202, and the second F11 shows it again while the setting stays on.
            var run = new GameRun(SettingsMenu + "S\n\nS\n\nS\n\nZ\n\nB\n\nF11\n\nF11\n\n", (202, r =>
                Assert.False(Field<PerformanceDisplay>(r, "performanceDisplay").Visible)));
            Assert.True(Field<Settings>(run, "settings").PerformanceInfoVisible.Value);
            Assert.True(Field<PerformanceDisplay>(run, "performanceDisplay").Visible);
            Assert.Equal("Single Player", Items(run)[0]);
        }

        [Fact]
        public void RoundWinCyclesFromTwoToFive()
        {
            var run = new GameRun(MainMenu);
            var roundWin = Field<Settings>(run, "settings").RoundWin;
            var seen = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                // The handler is called directly, with no frames run, so each value comes from one
                // call: 3 steps up to 5 and wraps to 2.
                Call(run, "MenuSettingsRoundWin", null, EventArgs.Empty);
                seen.Add(roundWin.Value);
            }
            Assert.Equal(new[] { 4, 5, 2, 3 }, seen);
        }

        [Fact]
        public void SettingsListEightItemsOnTheTitleAndSixInAMatch()
        {
            var run = new GameRun(MainMenu);
            Call(run, "ReopenMenuSettings");
            Assert.Equal(8, Items(run).Length);
            // Only the mode field is changed, with no match set up, so the item count depends on
            // gameMode alone.
            typeof(DragoonCore).GetField("gameMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(run.Core, GameMode.PlayerVsPlayer);
            Call(run, "ReopenMenuSettings");
            Assert.Equal(6, Items(run).Length);
        }

        [Fact]
        public void CloseMenuResumesOnlyAPausedGame()
        {
            var run = new GameRun(MainMenu);
            // Closing from the title leaves the game stopped and marks the menu Close; only a
            // paused game is set back to Play.
            Call(run, "CloseMenu", null, EventArgs.Empty);
            Assert.Equal(GameState.Stop, run.Core.gameState.Value);
            Assert.Equal(MenuState.Close, Menu(run).State);
            run.Core.gameState.Value = GameState.Pause;
            Call(run, "CloseMenu", null, EventArgs.Empty);
            Assert.Equal(GameState.Play, run.Core.gameState.Value);
        }

        [Fact]
        public void AMatchIsCompletedOnlyWhenThePlayerWinsIt()
        {
            Paid(() =>
            {
                var run = new GameRun(SinglePlayer);
                PropertyInfo over = typeof(DragoonCore).GetProperty("IsGameOver", BindingFlags.Instance | BindingFlags.NonPublic);
                PropertyInfo completed = typeof(DragoonCore).GetProperty("IsGameCompleted", BindingFlags.Instance | BindingFlags.NonPublic);
                // Three round wins end the match, the default count. IsGameOver holds when either
                // side reaches it, but IsGameCompleted holds only when the player, index 0, has.
                Fighter(run, 1).RoundWin = 3;
                Assert.Equal(new object[] { true, false }, new[] { over.GetValue(run.Core), completed.GetValue(run.Core) });
                Fighter(run, 0).RoundWin = 3;
                Fighter(run, 1).RoundWin = 0;
                Assert.Equal(new object[] { true, true }, new[] { over.GetValue(run.Core), completed.GetValue(run.Core) });
            });
        }
    }
}
