/*
 * Wraps a fighter's input so it can be recorded or replayed. A recorder and a replayer share one
 * button list. In record mode the recorder updates Source and appends its current buttons; in
 * replay mode the replayer feeds that list back in order through its own InputState. Mode picks
 * the active stream, and State, Frame, Clear and Update all forward to it.
 */
using System.Collections.Generic;

namespace RALRORIO.Dragoon
{
    class InputSwitcher : IInput
    {
        /// <summary>
        /// Preallocated for 0X10000 entries so long recordings avoid regrowth.
        /// </summary>
        readonly List<InputButtons> stream = new List<InputButtons>(0X10000);
        readonly Replayer replayer = new Replayer();
        readonly Recorder recorder = new Recorder();

        public BrainKind BrainKind { get { return Source.BrainKind; } }

        /// <summary>
        /// True once replay has consumed every recorded entry.
        /// </summary>
        public bool Finished { get { return Mode == InputMode.Replay && replayer.Frame >= stream.Count; } }

        InputMode mode;
        readonly IInputStream[] items;
        IInputStream current;
        public IInputStream Current { get { return current; } }
        public InputSwitcher()
        {
            // Mode's value is used as an index, so the enum order must match these slots; slot 0
            // holds no stream.
            items = new IInputStream[]
            {
                null,
                recorder,
                replayer,
            };
            replayer.Stream = stream;
            recorder.Stream = stream;
            Mode = InputMode.Record;
        }
        /// <summary>
        /// In record mode this discards the recording; in replay mode it only rewinds to the first
        /// entry.
        /// </summary>
        public void Clear()
        {
            current.Clear();
        }
        public int Frame { get { return current.Frame; } }
        public IInput Source
        {
            get { return recorder.Source; }
            set { recorder.Source = value; }
        }
        public void Update()
        {
            current.Update();
        }

        class Replayer : IInputStream
        {
            List<InputButtons> stream;
            public List<InputButtons> Stream { get { return stream; } set { stream = value; } }
            int frame;
            public void Clear()
            {
                frame = 0;
            }
            public int Frame { get { return frame; } }
            public void Update()
            {
                if (frame < stream.Count)
                    state.Update(stream[frame++]);
            }

            public BrainKind BrainKind{ get{ return BrainKind.None; } }

            readonly InputState state = new InputState();
            public InputState State{ get{ return state; } }
        }

        class Recorder : IInputStream
        {
            public IInput Source;
            List<InputButtons> stream;
            public List<InputButtons> Stream{ get{ return stream; } set{ stream = value; } }
            /// <summary>
            /// The recorded frame count is simply the number of entries stored so far.
            /// </summary>
            public int Frame { get { return stream.Count; } }
            public void Clear()
            {
                Stream.Clear();
            }
            public void Update()
            {
                // Source must be set first; the list stores the state read after Source updates.
                Source.Update();
                Stream.Add(Source.State.Current);
            }

            public BrainKind BrainKind { get { return BrainKind.None; } }

            public InputState State { get { return Source.State; } }
        }

        public InputMode Mode
        {
            get { return mode; }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    current = items[(int)mode];
                }
            }
        }

        public InputState State { get { return current.State; } }
    }
}
