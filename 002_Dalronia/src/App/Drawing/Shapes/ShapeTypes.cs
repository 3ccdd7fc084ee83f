/*
 * Declares two enumerations for shape drawing and two holders of compile-time constants: unsigned
 * values near the top of the uint range and two buffer sizes.
 */
namespace App.Drawing.Shapes {

    public enum SegmentKind {
        Alpha,
        Beta,
        Gamma,
        Delta,
        Epsilon,
        Zeta
    }

    public enum FillMode {
        Primary,
        Secondary
    }

    /// <summary>
    /// Each value is its named negative number read as a 32-bit uint, for example 4294967295 is -1.
    /// MinusOne and AllBits are the same value.
    /// </summary>
    internal static class UintConstants {
        internal const uint ReservedMinus6 = 4294967290u;
        internal const uint ReservedMinus4 = 4294967292u;
        internal const uint ReservedMinus3 = 4294967293u;
        internal const uint ReservedMinus2 = 4294967294u;
        internal const uint MinusOne = 4294967295u;
        internal const uint AllBits = 4294967295u;
    }

    internal static class BufferSizes {
        internal const int SmallBufferSize = 128;
        internal const int LargeBufferSize = 512;
    }
}
