/*
 * Holds a four-member control kind list and a separate flags enum of text-box options in which
 * each nonzero value is a single bit.
 */
namespace Dalronia.Pdf {
    internal enum ControlKind {
        Button = 0,
        Text   = 1,
        CheckBox   = 2,
        ListBox   = 3,
    }
    [System.Flags]
    internal enum TextBoxOptions : int {
        /// <summary>
        /// None is 0, so HasFlag(None) returns true for any value; test for it with equality
        /// instead.
        /// </summary>
        None             = 0,
        ReadOnly         = 1,
        WordWrap        = 2,
        AutoSize = 4,
        Uppercase    = 16384,
        NoHideSelection      = 32768,
        AcceptsTab   = 65536,
        NoPrefix   = 33554432,
        /// <summary>
        /// The members are not in bit order: Multiline and Scrollable use bits 12 and 13, which lie
        /// below the bit 14 of Uppercase.
        /// </summary>
        Multiline        = 4096,
        Scrollable           = 8192,
        Numeric    = 1048576,
        Password = 4194304,
        Right   = 8388608,
        AutoHeight    = 16777216,
        ClipSiblings = 134217728,
        Border    = 2097152,
        TrailingSpace    = 262144,
        Sort             = 524288,
        MultiSelect      = 2097152,
        ForceLtr     = 67108864,
    }
}
