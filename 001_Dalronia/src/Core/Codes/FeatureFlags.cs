/*
 * Bit flags meant to be combined with |, where most members take one bit.
 */
namespace Dalronia.Core.Codes {
    using System;

    [Flags]
    internal enum FeatureFlags {
        Read       = 0x0001,
        /// <summary>
        /// 0x0006 sets bits 0x2 and 0x4 together, so test it with (x &amp; Method) == Method.
        /// </summary>
        Method          = 0x0006,
        Header    = 0x0008,
        Body      = 0x0010,
        Trailer      = 0x0020,
        Extended     = 0x0040,
        Experimental    = 0x1000,
        Reserved   = 0x2000,
    }
}
