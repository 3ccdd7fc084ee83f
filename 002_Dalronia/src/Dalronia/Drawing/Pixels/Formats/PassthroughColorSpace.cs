/*
 * A ColorSpace subclass with no members of its own, reachable only through its single Instance.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics.Backend;

namespace Dalronia.Drawing.Pixels.Formats
{
    internal class PassthroughColorSpace : ColorSpace
    {
        private PassthroughColorSpace()
        {}
        internal static readonly PassthroughColorSpace Instance = new PassthroughColorSpace();
    }
}
