/*
 * Declares shared value types for the rest of the program: plain and [Flags] enums, a few
 * field-only structs, interfaces for checksums, name matching, name encoding and stream opening,
 * and event delegates, spread over several namespaces. None of this code runs logic; it fixes
 * numeric values and member shapes that other code stores, casts and compares, so renumbering a
 * member changes every such value. A member without an explicit value takes its declaration
 * position counting from zero, or one more than the member before it. The zero value, which every
 * unassigned field or default expression holds, is the first listed member only where no explicit
 * numbers move it. Some layouts repeat in separate namespaces, such as the two entry-flag enums,
 * the three strategy enums and the two checksum interfaces; these are distinct types, so moving
 * between them needs a cast or a separate implementation.
 */
using System;

namespace Dalronia.XML.Geometry
{
    /// <summary>
    /// Members take implicit values 0 to 28 in declaration order, so None is the default and
    /// Partial is 28.
    /// </summary>
    internal enum XmlToken
    {
        None,
        Element,
        Attribute,
        Text,
        Close,
        End,
        CData,
        Comment,
        ProcessingInstruction,
        Declaration,
        Whitespace,
        EntityRef,
        CharRef,
        DocType,
        Eof,
        Error,
        Start,
        Name,
        Value,
        StartTag,
        EndTag,
        EmptyTag,
        Prefix,
        Namespace,
        Ignorable,
        Reserved,
        Pending,
        Skipped,
        Partial,
    }

    /// <summary>
    /// Unset is 0, so a field never assigned reads as Unset; Both is an ordinary value 3 and not a
    /// combination, because the type is not marked [Flags].
    /// </summary>
    internal enum Direction
    {
        Unset,
        Forward,
        Backward,
        Both,
        Left,
        Right,
        Up,
        Down,
    }

    internal enum ViewDensity
    {
        Normal,
        Compact,
        Expanded,
    }
}
namespace Dalronia.Xml
{
    namespace FO
    {
        namespace Formatting
        {
            /// <summary>
            /// Each member is its own bit, so kinds combine, for example Block | Floating is 5;
            /// there is no zero member, so an empty set has no name and prints as 0.
            /// </summary>
            [Flags]
            internal enum AreaKind : int
            {
                Block = 1,
                Inline = 2,
                Floating = 4,
                Absolute = 8,
            }
        }
    }
}
namespace Dalronia.Xml.FO
{
    namespace Formatting
    {
        namespace Elements
        {
            /// <summary>
            /// Inherited is 6, the bits of Hidden (2) and Collapsed (4) together, so Hidden |
            /// Collapsed compares equal to Inherited, and a test for Hidden or for Collapsed is
            /// true on an Inherited value.
            /// </summary>
            [Flags]
            internal enum VisibilityFlags
            {
                Visible = 1,
                Hidden = 2,
                Collapsed = 4,
                Inherited = 6,
            }
        }

        namespace Elements.Tabs
        {
            /// <summary>
            /// A default Tab has Alignment Left, since that member is 0, and Offset 0.0.
            /// </summary>
            internal struct Tab
            {
                public TabAlignment Alignment;
                public double Offset;
            }

            internal enum TabAlignment
            {
                Left,
                Center,
                Right,
            }
        }
    }
}
namespace Dalronia.Core
{
    #region Enums

    /// <summary>
    /// Values 0 to 15 are single choices, not flags, so one value cannot hold both Background and
    /// Paused at once.
    /// </summary>
    internal enum ProcessState
    {
        Idle,
        Busy,
        Paused,
        Thread,
        Main,
        Background,
        Foreground,
        Hide,
        Show,
        Minimize,
        Maximize,
        Restore,
        Normal,
        Activate,
        Deactivate,
        Closing,
    }

    internal enum ThreadControl
    {
        Start,
        Stop,
    }

    /// <summary>
    /// None gives the empty set a name; with only Public defined, a value is 0 or 1 unless other
    /// bits are cast in.
    /// </summary>
    [Flags]
    internal enum BindingScope
    {
        None = 0,
        Public = 1,
    }

    /// <summary>
    /// Auto is a third choice at 2, so code that treats any nonzero value as On also counts Auto as
    /// On.
    /// </summary>
    internal enum ToggleMode
    {
        Off = 0,
        On = 1,

        Auto = 2,
    }

    internal enum BorderStyle
    {
        Solid,
        Dashed,
        Dotted,
        Inset,
        Underline,
    }

    internal enum MarkerShape
    {
        Square,
        Round,
        Triangle,
        Diamond,
        Arrow,
        None,
        Cross,
        Star,
        Plus,
    }

    internal enum ButtonStyle
    {
        None,
        Invert,
        Flat,
        Push,
        Auto,
    }

    /// <summary>
    /// Never takes 3, after High, so ordering by numeric value puts Never above High.
    /// </summary>
    internal enum Priority
    {
        Low,
        Medium,
        High,
        Never
    }

    internal enum EnabledState
    {
        Disabled,
        Enabled,
    }

    /// <summary>
    /// Both is 3, the bitwise OR of Horizontal 1 and Vertical 2, so a bit test such as (mode &amp;
    /// Horizontal) != 0 holds for Both even though the type is not marked [Flags].
    /// </summary>
    internal enum ResizeMode
    {
        Unset,
        Horizontal,
        Vertical,
        Both,
    }

    /// <summary>
    /// Default is 0 and separate from Top (1), so an unassigned field is distinguishable from an
    /// explicit Top.
    /// </summary>
    internal enum VerticalAlign
    {
        Default = 0,
        Top = 1,
        Bottom = 2,
        Middle = 3,
    }

    internal enum Intensity
    {
        Low,
        Normal,
        High,
    }

    internal enum LineJoin2
    {
        Miter,
        Round,
        Bevel,
    }

    internal enum ControlKind
    {
        Button,
        Text,
        Image,
        Link,
    }

    /// <summary>
    /// Bits are spread across the 32-bit range, from 0x0001 up to 0x08000000. Grid and MultiSelect
    /// share 0x200000, so setting or testing one sets or tests the other, and ToString shows a
    /// single name for that bit.
    /// </summary>
    [Flags]
    internal enum TextBoxOptions
    {
        None = 0,
        ReadOnly = 0x0001,
        Password = 0x0002,
        Hidden = 0x0004,
        Multiline = 0x1000,
        RightAligned = 0x2000,
        Uppercase = 0x400000,
        Lowercase = 0x800000,
        Visible = 0x1000000,
        Autosize = 0x02000000,
        Numeric = 0x100000,
        Grid = 0x200000,
        Sort = 0x80000,
        Border = 0x00010000,
        Wrap = 0x00004000,
        Scroll = 0x00008000,
        MultiSelect = 0x200000,
        Accept = 0x08000000,
        Tabs = 0x040000,
        Cached = 0x4000000,
    }

    /// <summary>
    /// ReadWrite is 3, both bits, so a test for Read or for Write on a ReadWrite value is true.
    /// </summary>
    [Flags]
    internal enum AccessMode
    {
        Read = 1,
        Write = 2,
        ReadWrite = Read | Write
    }

    internal enum MessageAnswer
    {
        Ok = 0,
        Cancel = 1,
        Yes = 2,
        No = 3,
        Retry = 4,
        Ignore = 5,
        Abort = 6
    }

    /// <summary>
    /// Large is 3, which contains the bit of Small, so (Large &amp; Small) == Small holds even
    /// without [Flags].
    /// </summary>
    internal enum SizeClass
    {
        Small = 1,
        Large = Small | 2
    }

    /// <summary>
    /// Values are sparse (1, 5, 6, 10, 16) and none is zero, so a default SizeTier is an unnamed 0
    /// and a cast such as (SizeTier)7 names no member.
    /// </summary>
    internal enum SizeTier
    {
        Tiny = 1,
        Compact = 5,
        Medium = 6,
        Large = 10,
        Huge = 16
    }

    internal enum Quadrant
    {
        Zero = 0x0000,
        One = 0x0001,
        Two = 0x0002,
        Three = 0x0003,
    }

    internal enum ConnectionState
    {
        Closed = 0,
        Open = 1,
        Pending = 2,
        Failed = 3
    }

    internal enum ToggleState
    {
        Off = 0,
        On = 1
    }

    internal enum TriState
    {
        Off = 0,
        On = 1,
        Unknown = 2
    }

    internal enum Series
    {
        Alpha,
        Beta,
        Gamma,
        Delta
    }

    internal enum SortOrder
    {
        Ascending = 0,
        Descending = 1,
        Random = 2
    }

    internal enum SwitchState
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Numbering starts at 1, so a default Pair is 0 and matches no member.
    /// </summary>
    internal enum Pair
    {
        First = 1,
        Second = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so a default Tier is 0 and matches no member.
    /// </summary>
    internal enum Tier
    {
        One = 1,
        Two = 2,
        Three = 3,
    }

    internal enum Level
    {
        Low,
        Middle,
        High
    }

    internal enum ShellScope
    {
        Document = 0,
        Application = 1,
        Desktop = 2,
        Workspace = 3
    }

    internal enum ContentAlign
    {
        Auto,
        TopAligned,
        BottomAligned,
        LeftAligned,
        Center,
        RightAligned,
        Justify,
        Fill,
        Stretch,
    }

    internal enum Position2
    {
        Begin = 0,
        Middle = 1,
        End = 2
    }

    internal enum Rank
    {
        Primary,
        Secondary,
        Tertiary,
    }

    internal enum ImportMode
    {
        Default,
        Custom,
        Fixed,
        Variable
    }

    internal enum PanelState
    {
        Closed,
        Opened
    }

    /// <summary>
    /// Numbering starts at 1, so a default UiTarget is 0 and matches no member.
    /// </summary>
    internal enum UiTarget
    {
        Console = 1,
        Forms = 2,
        Web = 3
    }

    /// <summary>
    /// Sunday to Saturday take 0 to 6 by position; Invalid is declared last with an explicit -1,
    /// which does not shift the others, so a default Weekday is Sunday, not Invalid.
    /// </summary>
    internal enum Weekday
    {

        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,

        Invalid = -1,
    }

    internal enum TimeUnit
    {
        Day,
        Week,
        Month,
        Quarter,
        Year,
        Decade
    }

    internal enum Slot
    {
        Empty,
        First,
        Second,
    }

    /// <summary>
    /// There is no zero member, so the empty set prints as 0, while Italic | Bold is 3.
    /// </summary>
    [Flags]
    internal enum FontFlags
    {
        Italic = 1,
        Bold = 2,
    }

    internal enum KnownState
    {
        Unknown = 0,
        Known = 1,
        Partial = 2
    }

    internal enum StepLevel
    {
        Step0,
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6
    }

    internal enum SpacingKind
    {
        Single,
        Double,
    }

    internal enum Ordinal
    {
        First,
        Second,
        Third,
    }

    internal enum SelectionFilter
    {
        All,
        Selected,
        Checked
    }

    /// <summary>
    /// Each option is one bit, from Public 0x0001 up to Final 1 &lt;&lt; 12, which is 0x1000, the
    /// next bit after Sealed 0x0800; None is the empty set.
    /// </summary>
    [Flags]
    internal enum BindingOptions : int
    {
        None = 0x0000,

        Public = 0x0001,

        NonPublic = 0x0002,

        Static = 0x0004,

        GetMethod = 0x0008,

        Instance = 0x0010,

        DeclaredOnly = 0x0020,

        Private = 0x0040,

        Protected = 0x0080,

        Internal = 0x0100,

        Virtual = 0x0200,

        Abstract = 0x0400,

        Sealed = 0x0800,

        Final = 1 << 12

    }

    /// <summary>
    /// Each value is the member's position, not the count its name suggests: Two is 1, Six is 5 and
    /// None is 6, so casting a digit count, as in (DigitCount)2, yields Three.
    /// </summary>
    internal enum DigitCount
    {
        Zero,
        Two,
        Three,
        Four,
        Five,
        Six,
        None,
    }

    /// <summary>
    /// Zero and One match their values 0 and 1; None is 2, outside the binary range.
    /// </summary>
    internal enum BitValue
    {
        Zero,
        One,
        None,
    }

    internal enum HorizontalAlign
    {
        Left,
        Center,
        Right,
    }

    internal enum OutputTarget
    {
        View = 0,
        Print = 1,
        Save = 2,
    }

    internal enum ProcessKind
    {
        Process,
        Thread,
        Task,
    }

    #endregion Enums
}
namespace Dalronia
{
    namespace Compression
    {
        #region Structures

        /// <summary>
        /// Five Int32 fields; a default Bounds has all of them zero, including Depth next to the
        /// four plane values.
        /// </summary>
        internal struct Bounds
        {
            public Int32 X;
            public Int32 Y;
            public Int32 Width;
            public Int32 Height;
            public Int32 Depth;
        }

        /// <summary>
        /// A default instance holds Predictor 0, which matches no named PredictorMode member, since
        /// numbering there starts at 1.
        /// </summary>
        internal struct PredictorParams
        {
            public PredictorMode Predictor;
            public int Columns;
            public int Colors;
            public int BitsPerComponent;
        }

        #endregion Structures

        #region Enums

        /// <summary>
        /// Values jump from 2 to 10, so a cast such as (PredictorMode)5 yields an unnamed value for
        /// which Enum.IsDefined returns false.
        /// </summary>
        internal enum PredictorMode
        {
            NoPrediction = 1,
            Sub = 2,
            Up = 10,
            Average = 11,
            Paeth = 12,
            Optimum = 13,
            Adaptive = 14,
            Reserved = 15,
        }

        /// <summary>
        /// DefaultCompression is 3, not 0, so a default CompressionLevel is NoCompression.
        /// </summary>
        internal enum CompressionLevel
        {
            NoCompression = 0,
            BestSpeed = 1,
            BestCompression = 2,
            DefaultCompression = 3,
        }

        /// <summary>
        /// Same names and numbers, 0 to 2, as StrategyKind and ZipStrategyKind, so a cast between
        /// these types keeps the meaning.
        /// </summary>
        internal enum CompressionStrategy
        {
            Default = 0,
            Filtered = 1,
            Huffman = 2,
        }

        #endregion Enums
    }
}
namespace Dalronia.Compression.Options
{
    #region Enums

    /// <summary>
    /// Method is 6 and spans bits 1 and 2, so its two-bit field is read by masking, flags &amp;
    /// Method, while Unicode 0x1000 and Utf8 0x2000 are separate single bits.
    /// </summary>
    [Flags]
    internal enum EntryFlags
    {
        Deflate = 1 << 0,

        Method = (1 << 1) | (1 << 2),

        Extra = 1 << 3,

        Comment = 1 << 4,

        Encrypted = 1 << 5,

        Directory = 1 << 6,

        Unicode = 1 << 12,

        Utf8 = 1 << 13,
    }

    #endregion Enums
}
namespace Dalronia.Compression.Levels
{
    #region Enums

    /// <summary>
    /// Filtered and Huffman take 1 and 2 implicitly, following the explicit Default of 0.
    /// </summary>
    internal enum StrategyKind
    {
        Default = 0,
        Filtered,
        Huffman,
    }

    #endregion Enums
}
namespace Dalronia.Zip.n39D2
{
    #region Interfaces

    /// <summary>
    /// Interface to compute a data checksum used by checked input/output streams.
    /// A data checksum can be updated one byte at a time or with a byte array
    /// </summary>
    internal interface IChecksum
    {

        #region Properties

        /// <summary>
        ///		Returns the data checksum computed so far
        /// </summary>
        long Value
        {
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the data checksum as if no update was ever called.
        /// </summary>
        void Reset();

        /// <summary>
        ///		Adds one byte to the data checksum
        /// </summary>
        /// <param name="value">
        /// the data value to add
        /// </param>
        void Update(int value);

        /// <summary>
        /// Updates the data checksum with the bytes taken from the array
        /// </summary>
        /// <param name="buffer">
        /// buffer an array of bytes
        /// </param>
        void Update(byte[] buffer);

        /// <summary>
        /// Adds the byte array to the data checksum
        /// </summary>
        /// <param name="buffer">
        /// The buffer which contains the data
        /// </param>
        /// <param name="off">
        /// The offset in the buffer where the data starts
        /// </param>
        /// <param name="len">
        /// The length of the data
        /// </param>
        void Update(byte[] buffer, int off, int len);

        #endregion Methods
    }

    #endregion Interfaces
}
namespace Dalronia.Flow
{
    #region Enums

    /// <summary>
    /// Continue is 0, so an unassigned action reads as Continue.
    /// </summary>
    internal enum SkipAction
    {
        Continue,
        Skip,
        Abort,
    }

    #endregion Enums
}
namespace Zip
{
    namespace Events
    {
        using EntryEventArgs = System.EventArgs;
        using ProgressEventArgs = System.EventArgs;
        using SaveEventArgs = System.EventArgs;

        #region Interfaces

        /// <summary>
        /// Matcher interface for determining whether a name matches.
        /// </summary>
        internal interface IEntryFilter
        {
            bool IsMatch(
                string name
                );
        }

        internal interface INameEncoder
        {
            /// <summary>
            /// Decode is documented as restoring the original, so an encoding must be reversible:
            /// for any name n, Decode(Encode(n)) gives n back.
            /// </summary>
            string Encode(
                string name
                );

            /// <summary>
            /// Revert a transformed name to its original state.
            /// </summary>
            /// <param name="name">The name to revert.</param>
            /// <returns>The original value of name.</returns>
            string Decode(
                string name
                );
        }

        #endregion Interfaces

        #region Delegates

        /// <summary>
        /// EntryEventArgs, ProgressEventArgs and SaveEventArgs are all aliases of System.EventArgs,
        /// so these four handlers share one parameter list yet stay distinct delegate types; an
        /// instance of one cannot be assigned to another, though the same method converts to any of
        /// them.
        /// </summary>
        internal delegate void EntryEventHandler(
            object sender,
            EntryEventArgs e
        );

        internal delegate void ProgressEventHandler(
            object sender,
            ProgressEventArgs e
        );

        internal delegate void SaveEventHandler(
            object sender,
            SaveEventArgs e
        );

        internal delegate void ExtractEventHandler(
            object sender,
            SaveEventArgs e
        );

        #endregion Delegates
    }
}
namespace Zip.Archive
{
    using LogSource = Zip.Archive.ZipArchive;

    #region Enums

    /// <summary>
    /// None and Deflated are 0 and 1, the rest are sparse hexadecimal codes and Unknown is 0xffff,
    /// so casting an unlisted code gives an unnamed value.
    /// </summary>
    internal enum VersionMadeBy
    {
        None = 0x0000,
        Deflated = 0x0001,

        Version1 = 0x6601,
        Version2 = 0x6602,
        Version3 = 0x6603,
        Version4 = 0x6609,

        Version5 = 0x660e,
        Version6 = 0x660f,
        Version7 = 0x6610,

        Version8 = 0x6702,

        Version9 = 0x6801,

        Unknown = 0xffff
    }

    /// <summary>
    /// Code0 to Code19 equal their suffix, then numbering jumps straight to Code99, so a cast of 20
    /// to 98 names no member.
    /// </summary>
    internal enum StatusCode
    {
        Code0 = 0,

        Code1 = 1,

        Code2 = 2,

        Code3 = 3,

        Code4 = 4,

        Code5 = 5,

        Code6 = 6,

        Code7 = 7,

        Code8 = 8,

        Code9 = 9,

        Code10 = 10,

        Code11 = 11,

        Code12 = 12,

        Code13 = 13,

        Code14 = 14,

        Code15 = 15,

        Code16 = 16,

        Code17 = 17,

        Code18 = 18,

        Code19 = 19,

        Code99 = 99,
    }

    internal enum Toggle
    {
        Off,
        On,
    }

    internal enum StreamMode
    {

        Read,

        Write,
    }

    /// <summary>
    /// Info is 0, so an unassigned level reads as Info; numbers rise to 5 in declaration order.
    /// </summary>
    internal enum LogLevel
    {
        Info = 0x00000000,
        Warning = 0x00000001,
        Error = 0x00000002,
        Fatal = 0x00000003,
        Debug = 0x00000004,
        Trace = 0x00000005,
    }

    /// <summary>
    /// Each member name spells its value, for example Eleven is 11.
    /// </summary>
    internal enum ZipCode
    {

        Zero = 0,

        Eight = 8,

        Nine = 9,

        Eleven = 11,

        /// <summary>
        /// Dummy value to indicate an uninitialized or invalid state.
        /// </summary>
        Ninety9 = 99,
    }

    /// <summary>
    /// The bit layout is the same as Dalronia.Compression.Options.EntryFlags, so the numeric value
    /// of the two types can be cast across unchanged.
    /// </summary>
    [Flags]
    internal enum ZipEntryFlags
    {

        Deflate = 1 << 0,

        Method = (1 << 1) | (1 << 2),

        Extra = 1 << 3,

        Comment = 1 << 4,

        Encrypted = 1 << 5,

        Directory = 1 << 6,

        Unicode = 1 << 12,

        Utf8 = 1 << 13,
    }
    #endregion Enums

    #region Delegates

    /// <summary>
    /// LogSource aliases ZipArchive, so the source argument is the archive instance that produced
    /// the message.
    /// </summary>
    internal delegate void LogMessageHandler(
        LogSource source,
        string message
    );

    #endregion Delegates

    #region Interfaces

    /// <summary>
    /// Dispose is declared on this interface instead of coming from IDisposable, so a value typed
    /// as IStreamProvider cannot go in a using statement and must be disposed by an explicit call.
    /// </summary>
    internal interface IStreamProvider
    {
        StreamMode Mode
        {
            get;
        }

        System.IO.Stream OpenRead();

        System.IO.Stream OpenWrite();

        System.IO.Stream Transform(System.IO.Stream stream);

        void Dispose();
    }

    /// <summary>
    /// The entry and a separate name are both passed, so the name used to open the stream need not
    /// come from the entry.
    /// </summary>
    internal interface IEntryStreamOpener
    {
        System.IO.Stream OpenEntryStream(ZipEntry entry, string name);
    }

    internal interface IStreamOpener
    {
        System.IO.Stream OpenStream();
    }

    #endregion Interfaces
}
namespace Zip.Archive.Modes
{
    #region Enums

    internal enum ZipStrategyKind
    {
        Default = 0,
        Filtered,
        Huffman,
    }

    #endregion Enums
}
namespace n380D.n380E.n39D2
{
    #region Interfaces

    /// <summary>
    /// Interface to compute a data checksum used by checked input/output streams.
    /// A data checksum can be updated one byte at a time or with a byte array
    /// </summary>
    internal interface IChecksum
    {

        #region Properties

        /// <summary>
        /// Returns the data checksum computed so far
        /// </summary>
        long Value
        {
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the data checksum as if no update was ever called.
        /// </summary>
        void Reset();

        /// <summary>
        /// Adds one byte to the data checksum
        /// </summary>
        /// <param name="value">
        /// the data value to add
        /// </param>
        void Update(int value);

        /// <summary>
        /// Updates the data checksum with the bytes taken from the array
        /// </summary>
        /// <param name="buffer">
        /// buffer an array of bytes
        /// </param>
        void Update(byte[] buffer);

        /// <summary>
        /// Adds the byte array to the data checksum
        /// </summary>
        /// <param name="buffer">
        /// The buffer which contains the data
        /// </param>
        /// <param name="offset">
        /// The offset in the buffer where the data starts
        /// </param>
        /// <param name="count">
        /// The length of the data
        /// </param>
        void Update(byte[] buffer, int offset, int count);

        #endregion Methods
    }

    #endregion Interfaces
}
namespace Zip.Messages
{
    using ZipSender = Zip.Archive.ZipArchive;
    using ZipEventArgs = Zip.Archive.ZipEntry;

    #region Delegates

    /// <summary>
    /// ZipEventArgs aliases ZipEntry, so args is an archive entry and not an EventArgs, while
    /// ZipSender aliases ZipArchive.
    /// </summary>
    internal delegate void ZipMessageHandler(
        ZipSender sender,
        ZipEventArgs args,
        string message
    );

    #endregion Delegates
}
