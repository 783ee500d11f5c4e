// Stand-in for XNA Framework 3.1: the input devices read standard input, one line of held keys and buttons per frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// This class has no XNA counterpart; it drives the input stubs from lines of text instead of
    /// hardware.
    /// </summary>
    internal static class StandardInput
    {
        private static ConcurrentQueue<string> typedLines;
        private static int framesLeft;

        internal static bool FromTerminal { get; private set; }

        internal static Keys[] HeldKeys { get; private set; }

        internal static Buttons[] HeldButtons { get; private set; } = new Buttons[4];

        internal static void Start()
        {
            HeldKeys = null;
            HeldButtons = new Buttons[4];
            framesLeft = 0;
            TextReader reader = Console.In;
            FromTerminal = !Console.IsInputRedirected && IsConsoleOwn(reader);
            if (FromTerminal)
            {
                ConcurrentQueue<string> lines = typedLines = new ConcurrentQueue<string>();
                new Thread(() =>
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Enqueue(line);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        // Console.SetIn wraps the reader it is given; the console's own reader wraps one that reads the console.
        private static bool IsConsoleOwn(TextReader reader)
        {
            FieldInfo inner = reader.GetType().GetField("_in", BindingFlags.Instance | BindingFlags.NonPublic);
            if (inner == null)
            {
                return true;
            }
            object wrapped = inner.GetValue(reader);
            Assembly console = typeof(Console).Assembly;
            return wrapped.GetType().Assembly == console || (wrapped is StreamReader && ((StreamReader)wrapped).BaseStream.GetType().Assembly == console);
        }

        internal static bool NextFrame()
        {
            // A line starting with x3 keeps its keys held for three calls before the next line is
            // read.
            if (--framesLeft > 0)
            {
                return true;
            }
            string line;
            if (FromTerminal)
            {
                // At a terminal, an empty queue means nothing is held, so frames never wait for
                // typing.
                if (!typedLines.TryDequeue(out line))
                {
                    line = string.Empty;
                }
            }
            else if ((line = Console.In.ReadLine()) == null)
            {
                return false;
            }
            Hold(line);
            return true;
        }

        private static void Hold(string line)
        {
            string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int first = 0;
            int frames;
            framesLeft = 1;
            if (tokens.Length > 0 && tokens[0].StartsWith("x", StringComparison.Ordinal) && int.TryParse(tokens[0].Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out frames))
            {
                framesLeft = frames;
                first = 1;
            }
            List<Keys> keys = new List<Keys>();
            Buttons[] buttons = new Buttons[4];
            for (int i = first; i < tokens.Length; i++)
            {
                string[] parts = tokens[i].Split('.');
                Keys key;
                PlayerIndex player;
                Buttons button;
                if (parts.Length == 1 && Enum.TryParse(parts[0], out key))
                {
                    keys.Add(key);
                }
                else if (parts.Length == 2 && Enum.TryParse(parts[0], out player) && Enum.TryParse(parts[1], out button))
                {
                    buttons[(int)player] |= button;
                }
            }
            HeldKeys = keys.ToArray();
            HeldButtons = buttons;
        }
    }
}
