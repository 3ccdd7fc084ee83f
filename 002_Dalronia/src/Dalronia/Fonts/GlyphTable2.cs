/*
 * Wraps a CffFont2 parsed from the stream and passes subsetting and saving straight to it; Save
 * ignores the stamp, and Version is always 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
	internal class GlyphTable2 : IFontWriter
	{

		CffFont2 glyphs;

		public GlyphTable2(Stream stream)
		{
			glyphs = new CffFont2(stream);
		}

		public void Subset(List<int> glyphIds, IFontStamp stamp)
		{
			glyphs.Subset(glyphIds, stamp);
		}

		[CffMember]
		public CffFont2 Glyphs
		{
			get
			{
				return glyphs;
			}
		}

		public void Save(Stream stream, IFontStamp stamp)
		{
			glyphs.Save(stream);
		}

		public double Version
		{
			get
			{
				return 0;
			}
		}
	}
}
