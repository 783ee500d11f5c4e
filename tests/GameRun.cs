/*
 * Runs a whole game inside the test: the constructor points Console.In at the script and
 * Console.Out at a StringWriter, runs the game until it exits, restores both streams, and keeps
 * the printed text and the unread script. Steps become game components that run an action at one
 * frame. Console streams are shared by the whole process, so the assembly attribute runs the tests
 * one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RALRORIO.Dragoon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dragoon.Tests
{
    // Runs the game as Program does, on a script of input lines (one a frame), and reads its state afterwards.
    sealed class GameRun
    {
        public readonly DragoonGame Game = new DragoonGame();
        public string Printed;
        public string Unread;

        public GameRun(string script, params (int Frame, Action<GameRun> Act)[] steps)
        {
            foreach (var step in steps)
            {
                // Steps are added before Run, so they are updated from the first frame.
                this.Game.Components.Add(new Step(this, step.Frame, step.Act));
            }
            // Saved so the finally block restores them even when Run throws.
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var printed = new StringWriter();
            var reader = new StringReader(script);
            Console.SetIn(reader);
            Console.SetOut(printed);
            try
            {
                this.Game.Run();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            this.Printed = printed.ToString();
            // Script lines the game never read, for example "x1000\n" when an exit ends the run
            // early.
            this.Unread = reader.ReadToEnd();
        }

        public DragoonCore Core
        {
            // Single throws unless exactly one DragoonCore is among the components.
            get { return this.Game.Components.OfType<DragoonCore>().Single(); }
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads an instance field of the object's own type by name. A missing name makes
            // GetField return null and the call throw; a wrong T makes the cast throw.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        // Acts on the run at the start of one frame (the first frame is 1), for states no script reaches quickly.
        sealed class Step : Microsoft.Xna.Framework.GameComponent
        {
            readonly GameRun run;
            readonly Action<GameRun> act;
            /// <summary>
            /// Counts down once each Update; the action runs when it reaches 0.
            /// </summary>
            int frame;

            public Step(GameRun run, int frame, Action<GameRun> act)
                : base(run.Game)
            {
                this.run = run;
                this.frame = frame;
                this.act = act;
            }

            public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
            {
                // After 0 the counter only goes negative, so the action runs at most once. A frame
                // of 0 or less never reaches 0 by counting down.
                if (--this.frame == 0)
                {
                    this.act(this.run);
                }
            }
        }
    }
}
