/*
 * Represents the null font object through one shared Instance made by the static initializer; the
 * private constructor allows no other creation except through Clone, which returns a new object
 * rather than Instance.
 */
using System;

namespace Dalronia.Fonts
{
    internal sealed class PsNull : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.Null; }
        }

        private static PsNull _instance = new PsNull();
        
        internal static PsNull Instance
        {
            get { return _instance; }
        }

        private PsNull()
        {
        }

        public IFontObject Clone()
        {
            return new PsNull();
        }

        public override string ToString()
        {
            return "null";
        }
    }

}
