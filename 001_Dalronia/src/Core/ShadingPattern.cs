/*
 * Wraps a pattern dictionary with PatternType 2 that refers to a shading and, optionally, an
 * extended graphics state. Create builds the dictionary around a given shading. Each property
 * wraps its entry on first read and caches that wrapper.
 */
namespace Dalronia.Core
{
	using System;
	using Dalronia.n0001;
	
	internal class ShadingPattern : n0E13
	{
		public static ShadingPattern Create(n378A shading)
		{
			var na = PdfObjectFactory.n0333();
			na["Type"] = PdfObjectFactory.n0336("Pattern");
			na["PatternType"] = PdfObjectFactory.n033B(2);
			na["Shading"] = shading.n02A4;
			return new ShadingPattern(na);
		}

		public ShadingPattern(PdfDirectObject directObject) : base(directObject) { }

		private n378A shading;
		public n378A Shading
		{
			get
			{
				// Without n02AB, the entry is wrapped directly through the type's Factory.
				// Otherwise it is looked up in n02AB's Resources.
				if (shading is null)
				{
					if (n0318["Shading"] is null)
						return null;
					if (n0318.n02AB is null)
						shading = (n378A)n378A.Factory(n0318["Shading"].n02A4);
					else
						shading = (n378A)n0318.n02AB.Resources[n0318["Shading"], typeof(n378A)];
				}
				return shading;
			}
			set
			{
				// The setter updates the cache and the entry together, so the next get returns
				// this same object.
				shading = value;
				n0318["Shading"] = value.n02A4;
			}
		}

		private ExtendedGraphicsState extGState;
		public ExtendedGraphicsState ExtGState
		{
			get 
			{
				if (extGState is null)
				{
					if (n0318["ExtGState"] is null)
						return null;
					if (n0318.n02AB is null)
						extGState = (ExtendedGraphicsState)ExtendedGraphicsState.Factory(n0318["ExtGState"].n02A4);
					else
						extGState = (ExtendedGraphicsState)n0318.n02AB.Resources[n0318["ExtGState"], typeof(ExtendedGraphicsState)];
				}
				return extGState;
			}
			set
			{
				extGState = value;
				n0318["ExtGState"] = value.n02A4;
			}
		}
	}
}
