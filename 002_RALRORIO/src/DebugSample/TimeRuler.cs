/*
 * Measures where the time of a frame goes. StartFrame opens a frame; BeginMark and EndMark record
 * named intervals inside it, which may nest or overlap; MarkFrame closes it. Draw shows the last
 * closed frame as one coloured bar per interval, the full width standing for the game's target
 * frame time, and, when ShowLog is set, the intervals' lengths as text. It draws with the sprite
 * batch, white texture and font of the DebugManager service, and registers itself as a service
 * on construction. It starts invisible and never needs Update.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DebugSample
{
    public class TimeRuler : DrawableGameComponent
    {
        const int Margin = 16;
        const int BarHeight = 8;
        const int LogLineHeight = 20;

        struct Mark
        {
            public string Name;
            public Color Color;
            public float Begin;
            public float End;
        }

        /// <summary>
        /// Restarted by StartFrame, so it tells the time since the current frame started.
        /// </summary>
        readonly Stopwatch stopwatch = Stopwatch.StartNew();
        float lastFrameLength;

        /// <summary>
        /// marks fills during the current frame; MarkFrame swaps it with lastMarks, which Draw
        /// shows.
        /// </summary>
        List<Mark> marks = new List<Mark>();
        List<Mark> lastMarks = new List<Mark>();

        readonly StringBuilder log = new StringBuilder();
        DebugManager debugManager;

        public bool ShowLog
        {
            get;
            set;
        }

        public TimeRuler(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(TimeRuler), this);
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            debugManager = (DebugManager)Game.Services.GetService(typeof(DebugManager));
            base.LoadContent();
        }

        float Now
        {
            get { return (float)stopwatch.Elapsed.TotalMilliseconds; }
        }

        public void StartFrame()
        {
            stopwatch.Reset();
            stopwatch.Start();
            marks.Clear();
        }

        public void MarkFrame()
        {
            lastFrameLength = Now;
            var swap = lastMarks;
            lastMarks = marks;
            marks = swap;
        }

        public void BeginMark(string name, Color color)
        {
            marks.Add(new Mark { Name = name, Color = color, Begin = Now, End = -1 });
        }

        /// <summary>
        /// Closes the latest open interval of that name; a name with no open interval is ignored.
        /// </summary>
        public void EndMark(string name)
        {
            for (int i = marks.Count - 1; i >= 0; i--)
            {
                var mark = marks[i];
                if (mark.End < 0 && mark.Name == name)
                {
                    mark.End = Now;
                    marks[i] = mark;
                    return;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            var spriteBatch = debugManager.SpriteBatch;
            var whiteTexture = debugManager.WhiteTexture;
            var viewport = GraphicsDevice.Viewport;
            var frameTime = (float)Game.TargetElapsedTime.TotalMilliseconds;
            int width = viewport.Width - Margin * 2;
            int top = viewport.Height - Margin - BarHeight * lastMarks.Count;

            spriteBatch.Begin();
            spriteBatch.Draw(whiteTexture, new Rectangle(Margin, top, width, BarHeight * lastMarks.Count), new Color(Color.White, 0.5f));
            for (int i = 0; i < lastMarks.Count; i++)
            {
                var mark = lastMarks[i];
                // An interval still open when the frame closed runs to the frame's end.
                var end = mark.End < 0 ? lastFrameLength : mark.End;
                int left = (int)(width * mark.Begin / frameTime);
                int right = (int)(width * end / frameTime);
                spriteBatch.Draw(whiteTexture, new Rectangle(Margin + left, top + BarHeight * i, right - left, BarHeight), mark.Color);
            }
            if (ShowLog)
            {
                log.Length = 0;
                log.AppendFormat(CultureInfo.InvariantCulture, "Frame {0:0.00} ms", lastFrameLength);
                foreach (var mark in lastMarks)
                {
                    var end = mark.End < 0 ? lastFrameLength : mark.End;
                    log.AppendFormat(CultureInfo.InvariantCulture, "\n{0} {1:0.00} ms", mark.Name, end - mark.Begin);
                }
                spriteBatch.DrawString(debugManager.DebugFont, log,
                    new Vector2(Margin, top - LogLineHeight * (lastMarks.Count + 1)), Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
