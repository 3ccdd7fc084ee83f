/*
 * Returns a font as a Type1Font only when its Kind is Type1 and throws for every other kind:
 * NotSupportedException for MultipleMaster, a plain Exception otherwise. The as cast yields null
 * for a Type1-kind font that is not a Type1Font object.
 */
using System;
using Dalronia.Fonts;

namespace Dalronia.Fonts.Conversion
{
	internal static class FontTypeConverter 
    {
		public static Type1Font Convert(Dalronia.Fonts.Font font) 
        {
			switch (font.Kind) 
            {
				case Dalronia.Fonts.FontKind.Type1:
					return font as Type1Font;
				case Dalronia.Fonts.FontKind.Type3:
					throw new Exception("Can not convert Type3 Fonts");
				case Dalronia.Fonts.FontKind.Pseudo:
					throw new Exception("Can not convert Pseudo Fonts");
				default:
					throw new Exception("Unknown font type");
				case Dalronia.Fonts.FontKind.MultipleMaster:
					throw new NotSupportedException();
			}
		}
	}
}
