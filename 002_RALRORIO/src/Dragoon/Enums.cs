/*
 * Declares the game's enumerations for body parts, bout flow, modes, motions, sounds, input
 * buttons, icons, zones, brains and music. Several end in a Maximum or Max member that equals
 * their value count. EnumMaxima registers this count for MotionKind and SoundKind. Several enums
 * also add alias members that share another member's value.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Dragoon
{
    internal enum BodyPart
    {
        Head, Neck,
        ShoulderL, ShoulderR, UArmL, UArmR, LArmL, LArmR, HandL, HandR, WeaponL, WeaponR, FingersL, FingersR,
        Chest, Waist, Abdomen, Hip, ULegL, ULegR, LLegL, LLegR, FootL, FootR, ToeL, ToeR,
        BustL, BustR, Thumb1L, Thumb1R, Finger11L, Finger11R, Finger12L, Finger12R, Finger13L, Finger13R,
        /// <summary>
        /// Placed after the 36 parts, Maximum equals the part count.
        /// </summary>
        Maximum
    }

    internal enum BoutStep
    {
        None, Ready, Play, Result, CloseResult,
    }

    internal enum BoutResult
    {
        Undecided, LeftWon, Drew, RightWon
    }

    internal enum CameraMode : byte
    {
        Battle,
        Select
    }

    internal enum GameMode : byte
    {
        Demo = 0,
        PlayerVsAuto,
        AutoVsPlayer,
        PlayerVsPlayer,
        Title,
        Selector,
        Credits
    }

    internal enum GameState : byte
    {
        Stop = 0,
        Play,
        Pause,
    }

    internal enum Language : byte
    {
        /// <summary>
        /// Max is 2, the number of languages before it.
        /// </summary>
        English, Japanese, Max
    }

    internal enum MenuState : byte
    {
        Open, Close, Hide,
    }

    /// <summary>
    /// Aliases such as GuardStart = GuardFromConfront don't advance the count. The next member
    /// continues one past the aliased value, which keeps the numbers in the T comments in step.
    /// </summary>
    internal enum MotionKind : byte {
        Minimum,
        None = Minimum,
	Ready,                                    // T: 01
	Confront,                                 // T: 02

	WalkForward,                              // T: 03
	WalkBackward,                             // T: 04
	Dash,                                     // T: 05

	GuardFromConfront,                        // T: 06
	GuardStart = GuardFromConfront,

	Guard,                                    // T: 07

	ConfrontFromGuard,                        // T: 08
	GuardFromCrouchGuard,                     // T: 09
	CrouchGuardFromGuard,                     // T: 10

	DodgeForward,                             // T: 11
	DodgeBackward,                            // T: 12

	CrouchFromConfront,                       // T: 13

	Crouch,                                   // T: 14

	ConfrontFromCrouch,                       // T: 15
	CrouchGuardFromCrouch,                    // T: 16

	CrouchGuard,                              // T: 17

	CrouchFromCrouchGuard,                    // T: 18

	CrouchSlash,                              // T: 19
	CrouchKick,                               // T: 20

	Lunge,                                    // T: 21
	Crusher,                                  // T: 22
	Sweep,                                    // T: 23
	KickFromLunge,                            // T: 24
	BackKickFromKick,                         // T: 25
	LungeFromBackKick,                        // T: 26

	Slash,                                    // T: 27
	SlashDown,                                // T: 28
	KneeKick,                                 // T: 29
	Kick,                                     // T: 30

	Damage,                                   // T: 31
	Tumble,                                   // T: 32
	Flip,                                     // T: 33
	Repelled = Flip,

	GuardTreat,                               // T: 34
	GuardLoop = GuardTreat,

	Bash,                                     // T: 35

	JumpFlip,                                 // T: 36
	Jump,                                     // T: 37
	ForwardJump,                              // T: 38
	BackJump,                                 // T: 39
	JumpCrusher,                              // T: 40
	JumpKick,                                 // T: 41
	JumpDamage,                               // T: 42
	Launched = JumpDamage,
	JumpRecover,                              // T: 43
	Land,                                     // T: 44
	FallFromConfront,                         // T: 45
	Down = FallFromConfront,
	Fall,                                     // T: 46
	Rise,                                     // T: 47

	Win,                                      // T: 48
	Lose,                                     // T: 49
	Draw,                                     // T: 50
        Caracole,
        AirRepelled,
        BackKick,
        BackSlash,
        ComboKick1,
        ComboKick2,
        ComboSlash,
        CrouchGuardStart,
        CrouchStart,
        ForwardSlash,
        GuardSlash,
        JumpBackward,
        JumpForward,
        JumpSlash,
        JumpUp,
        KickDamage,
        Special234,
        Special423,
	/// <summary>
	/// The 18 members after Draw (50) take 51 to 68, so Maximum is 69, the length of the MotionKind
	/// name table.
	/// </summary>
	Maximum
    }

    internal enum SoundKind : byte
    {
        None,
        BodyDrop,
        SlashLight,
        SlashHeavy,
        Guard,
        Punch,
        Kick,
        Flip,
        Footstep,
        Whoosh,
        FlapLight,
        FlapHeavy,
        StoneSlide,
        MenuMove,
        MenuClick,
        MenuBack,
        MenuOpen,
        MenuClose,
        DragoonTheme1,
        Slash,
        /// <summary>
        /// Maximum equals 20, the number of sound kinds before it.
        /// </summary>
        Maximum
    }

    /// <summary>
    /// Each button owns one bit, so held buttons combine, e.g. Left | Slash = 17. Neutral is an
    /// alias of None.
    /// </summary>
    [Flags] internal enum InputButtons : uint {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8,
        Slash = 16,
        Action = 32,
        Shift = 64,
        Guard = 128,
        Okay = 256,
        Cancel = 512,
        Dodge = 1024,
        Neutral = None,
    }

    /// <summary>
    /// Values are cell indexes into the 8x8 sheet that IconDisplay slices. 0x20 = 32 is row 4,
    /// column 0, and Power = 63 is row 7, column 7.
    /// </summary>
    internal enum IconKind : byte {
        Left = 0x20, Right, Up, Down,
        D0, D1, D2, D3, Stop, Pause, SkipBackward, SkipForward,
        D4, D5, D6, D7, Minus, Plus, Head, Foot,
        /// <summary>
        /// Yes = 56 skips 55 after DSpace (54), and Power = 63 skips 60 to 62.
        /// </summary>
        D8, D9, DSpace, Yes = 56, No, Minimize, Record, Power = 63, Size,
    }

    /// <summary>
    /// Inside and Center are aliases of Upper (0) and Lower (1).
    /// </summary>
    internal enum Zone : byte {
        Upper, Lower, Hide,
        None,
        Inside = Upper,
        Center = Lower,
    }

    internal enum BrainKind
    {
	/// <summary>
	/// Starting at -1 makes Player1 0 and Auto 4.
	/// </summary>
	None = -1,
	Player1,   
        Player2,
        Player3,
        Player4,
        Auto
    }

    internal enum RelativeBoutState {
        Undecided,
        Won,
        Drew,
        Lost,
    }

    internal enum InputMode {
        None,
        Record,
        Replay,
    }

    /// <summary>
    /// sbyte allows None to be -1. Title refers forward to None and so is -1. Entry is 1 and Result
    /// is 2, and the remaining aliases reuse 0, 1 or -1.
    /// </summary>
    internal enum MusicKind : sbyte {
        Title = None,
        Theme = 0,
        Entry,
        Result,
        Credits = Entry,
        Mysterious = Title,
        BattleTheme = Entry,
        Task1 = Theme,
        None = -1
    }
}
