/*
 * Plays the game from the title into fights by scripted input and checks the outcome by reading
 * private state once the run has ended. Each script line is one frame: "xN" idles N frames, "xN
 * key" holds the key for N frames, and a key alone is pressed for one frame, so a blank line
 * releases it between two presses. MainMenu, SinglePlayer, Versus and Close build on one another,
 * so changing a prefix shifts every later frame.
 */
using System.Collections.Generic;
using RALRORIO.Dragoon;
using RALRORIO.Dragoon.RingSelect;
using Xunit;

namespace Dragoon.Tests
{
    // 002: the fights, started from the main menu as a player starts them.
    public class FightTests
    {
        /// <summary>
        /// 181 frames: 120 on the title, one with Enter, then 60 for the main menu to open.
        /// </summary>
        const string MainMenu = "x120\nEnter\nx60\n";
        /// <summary>
        /// Z confirms the first item, Single Player; 242 frames in all.
        /// </summary>
        const string SinglePlayer = MainMenu + "Z\nx60\n";
        /// <summary>
        /// S then Z picks the second item, pad Two's Start joins, and 190 frames let the bout reach
        /// BoutStep.Play: 441 frames in all.
        /// </summary>
        const string Versus = MainMenu + "S\n\nZ\nx60\nTwo.Start\n\nZ\n\nTwo.DPadRight\n\nTwo.A\nx190\n";
        // Today's facing: pad Two's DPadLeft walks the right fighter toward the left one.
        const string Close = Versus + "x70 Two.DPadLeft\nx10\n";

        /// <summary>
        /// Index 0 is the left fighter; index 1 is the right one, driven by pad Two in versus and
        /// by the CPU in single player.
        /// </summary>
        static List<Actor> Actors(GameRun run)
        {
            return GameRun.Field<List<Actor>>(run.Core, "actors");
        }

        static Referee Referee(GameRun run)
        {
            return GameRun.Field<RefereeDisplay>(run.Core, "refereeDisplay").Referee;
        }

        [Fact]
        public void SinglePlayerFightsTheCpu()
        {
            // The second Z confirms the selection, and 190 frames later the bout is in play.
            var run = new GameRun(SinglePlayer + "Z\nx190\n");
            Assert.Equal(GameMode.PlayerVsAuto, run.Core.GameMode);
            Assert.Equal(BoutStep.Play, Referee(run).Step);
            Assert.Equal(BrainKind.Auto, Actors(run)[1].MotionControl.Input.BrainKind);
        }

        [Fact]
        public void PadTwoJoinsAndVersusFights()
        {
            var run = new GameRun(Versus);
            Assert.Equal(GameMode.PlayerVsPlayer, run.Core.GameMode);
            Assert.Equal(BoutStep.Play, Referee(run).Step);
            Assert.Equal(BrainKind.Player2, Actors(run)[1].MotionControl.Input.BrainKind);
        }

        [Fact]
        public void VersusBackedOutAloneOpensTheMainMenu()
        {
            // Versus is picked but B comes before a second pad joins, so the menu opens again and
            // the mode returns to Title.
            var run = new GameRun(MainMenu + "S\n\nZ\nx60\nB\nx120\n");
            Assert.Equal(MenuState.Open, GameRun.Field<MenuDisplay>(run.Core, "menu").State);
            Assert.Equal(GameMode.Title, run.Core.GameMode);
        }

        [Fact]
        public void DemoEndsItsFirstRound()
        {
            // S twice then Z picks the third item, the demo; the assert needs one round win on
            // either side, whoever won it.
            var run = new GameRun(MainMenu + "S\n\nS\n\nZ\nx6400\n");
            var actors = Actors(run);
            Assert.Equal(GameMode.Demo, run.Core.GameMode);
            Assert.True(actors[0].MotionControl.State.RoundWin + actors[1].MotionControl.State.RoundWin >= 1);
        }

        [Fact]
        public void IdleMenuStartsTheDemoAndTheTitleReturns()
        {
            // 1300 idle frames on the open menu, up to frame 1481, start the demo; 3700 more, up
            // to frame 5181, bring the title back.
            Assert.Equal(GameMode.Demo, new GameRun(MainMenu + "x1300\n").Core.GameMode);
            Assert.Equal(GameMode.Title, new GameRun(MainMenu + "x1300\nx3700\n").Core.GameMode);
        }

        [Fact]
        public void RefereeGivesTheRoundToTheMoreLife()
        {
            var run = new GameRun(Versus);
            var actors = Actors(run);
            // The right fighter is left with 40 life and the left with 0. No frame runs before the
            // asserts, so these two calls alone settle the result and the round win.
            actors[1].MotionControl.State.ReceiveHit(60);
            actors[0].MotionControl.State.ReceiveHit(100);
            Assert.Equal(BoutResult.RightWon, Referee(run).Result);
            Assert.Equal(0, actors[0].MotionControl.State.RoundWin);
            Assert.Equal(1, actors[1].MotionControl.State.RoundWin);
        }

        [Fact]
        public void TimeOutDrawsAnEvenRound()
        {
            // No hits for 5950 frames, so the clock ends the round with equal life; the draw still
            // gives the left fighter a round win.
            var run = new GameRun(Versus + "x5950\n");
            Assert.Equal(BoutStep.Result, Referee(run).Step);
            Assert.Equal(BoutResult.Drew, Referee(run).Result);
            Assert.Equal(1, Actors(run)[0].MotionControl.State.RoundWin);
        }

        [Fact]
        public void TrialMatchEndsAfterOneRoundWithThePromotion()
        {
            var run = new GameRun(SinglePlayer + "Z\nx6700\n");
            Assert.True(GameRun.Field<PromotionScreen>(run.Core, "promotion").Visible);
            Assert.Equal(GameMode.Demo, run.Core.GameMode);
        }

        [Fact]
        public void GuardTakesNoLifeAndBothRecover()
        {
            // Pad Two's X costs the left fighter 2 of its 100 life. Holding C through the same
            // frames makes it guard and keep 100.
            var clean = Actors(new GameRun(Close + "x30\nTwo.X\nx120\n"));
            var guarded = Actors(new GameRun(Close + "x30 C\nx2 C Two.X\nx120 C\n"));
            Assert.Equal(98, clean[0].MotionControl.State.Life);
            Assert.Equal(100, guarded[0].MotionControl.State.Life);
            Assert.Equal(MotionKind.Guard, guarded[0].MotionControl.Kind);
            Assert.Equal(MotionKind.Confront, guarded[1].MotionControl.Kind);
        }

        [Fact]
        public void Command234PStartsSpecial234()
        {
            // The left fighter is flipped: its Right is the A key.
            var run = new GameRun(Versus + "x12 S\nx3 S A\nx3 A\nA X\nx5\n");
            // S for 12 frames, S with A for 3, A for 3, then A with X; 5 frames later.
            Assert.Equal(MotionKind.Special234, Actors(run)[0].MotionControl.Kind);
        }

        [Fact]
        public void CpuTakesTheCostumeLeft()
        {
            // Selector 1 and the right fighter both report costume 1.
            var run = new GameRun(SinglePlayer + "Z\nx10\n");
            Assert.Equal(1, GameRun.Field<ActorSelectors>(run.Core, "actorSelectors").GetSelectedCostume(1));
            Assert.Equal(1, Actors(run)[1].CostumePlayer.Current);
        }
    }
}
