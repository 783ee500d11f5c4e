using System;

namespace DebugSample
{   
    [Flags]
    public enum Alignment {
        None             = 0,
        Left             = 1,
        Right            = 2,
        HorizontalCenter = 4,
        Top              = 8,
        Bottom           = 16,
        VerticalCenter   = 32,
        TopLeft          = Top | Left,
        TopRight         = Top | Right,
        TopCenter        = Top | HorizontalCenter,
        BottomLeft       = Bottom | Left,
        BottomRight      = Bottom | Right,
        BottomCenter     = Bottom | HorizontalCenter,
        CenterLeft       = VerticalCenter | Left,
        CenterRight      = VerticalCenter | Right,
        Center           = VerticalCenter | HorizontalCenter
    }

    /// <summary>
    /// Options for how the number is appended to string.
    /// </summary>
    [Flags]
    public enum AppendNumberOptions {
        None = 0,
    /// <summary>
    /// Appends "+" sign before the number if it's positive.
    /// </summary>
        PositiveSign = 1,
    /// <summary>
    /// Appends comma between every three digits.
    /// </summary>
        NumberGroup = 2,
    }

    public enum DebugCommandMessage
    {
        Standard = 1,
        Error,
        Warning
    }
}
