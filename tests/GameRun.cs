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

        public GameRun(string script)
        {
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
            this.Unread = reader.ReadToEnd();
        }

        public DragoonCore Core
        {
            get { return this.Game.Components.OfType<DragoonCore>().Single(); }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }
}
