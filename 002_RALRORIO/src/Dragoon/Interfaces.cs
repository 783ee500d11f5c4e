/*
 * IInput exposes per-update state and a brain kind. IInputStream adds a settable button list, a
 * frame counter and Clear.
 */
using System;
using System.Collections.Generic;

namespace RALRORIO.Dragoon
{
    interface IInput
    {
        InputState State { get; }
        void Update();
        BrainKind BrainKind { get; }
    }

    interface IInputStream : IInput
    {
        List<InputButtons> Stream { get; set; }
        Int32 Frame { get; }
        void Clear();
    }
}
