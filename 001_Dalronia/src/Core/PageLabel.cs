/*
 * Wraps a page-label dictionary and reads and writes its P, St and S entries through typed
 * properties. A missing entry reads back as a default: an empty prefix, a start of 1, or the
 * Unknown style. Create wraps a new object from PdfObjectFactory.n0333, fills in all three values
 * and can pass the result to n0787.
 */
namespace Dalronia.Core
{
	using System;
	using Dalronia.n0001;
	
	internal class PageLabel : PdfWrapper
	{
		internal static PdfWrapper Factory(PdfDirectObject directObject) => new PageLabel(directObject);

		public static PageLabel Create(string prefix, int start, n0663 style, bool register)
		{
			var pageLabel = Dalronia.Core.Resources.Get(PdfObjectFactory.n0333(), typeof(PageLabel)) as PageLabel;
			pageLabel.Prefix = prefix;
			pageLabel.Start = start;
			pageLabel.NumberingStyle = style;

			// When register is false, the label is returned without the n0787 call.
			if (register)
				PdfObjectFactory.n0787(pageLabel.n02A4);

			return pageLabel;
		}

		internal PageLabel(PdfDirectObject directObject) : base(directObject) { }

		public string Prefix
		{
			get
			{
				PdfString str = n0318["P"] as PdfString;
				if (str == null)
					return "";
				else
					return str.Value;
			}
			set
			{
				// An empty prefix removes P rather than storing an empty string, and the getter
				// gives back "" either way. A null value throws on Length.
				if (value.Length == 0)
					n0318.Remove("P");
				else
					n0318["P"] = PDF.n02F0(value);
			}
		}

		public int Start
		{
			get
			{
				PdfInteger i = n0318["St"] as PdfInteger;
				// A missing St entry, or one that is not a PdfInteger, reads as 1.
				if (i == null)
					return 1;
				else
					return i.n02AF;
			}
			set
			{
				n0318["St"] = PDF.n02F0((object)value);
			}
		}

		public n0663 NumberingStyle
		{
			get
			{
				PdfName name = n0318["S"] as PdfName;
				if (name == null)
					return n0663.Unknown;
				// Matching is case-sensitive, so "R" and "r" map to different styles.
				switch (name.Value)
				{
					case "D":
						return n0663.n0AB4;
					case "R":
						return n0663.n420B;
					case "r":
						return n0663.n420C;
					case "A":
						return n0663.n420D;
					case "a":
						return n0663.n420E;
					default:
						return n0663.Unknown;
				}
			}
			set 
			{
				switch (value)
				{
					case n0663.n0AB4:
						n0318["S"] = PDF.n0388("D");
						break;
					case n0663.n420B:
						n0318["S"] = PDF.n0388("R");
						break;
					case n0663.n420C:
						n0318["S"] = PDF.n0388("r");
						break;
					case n0663.n420D:
						n0318["S"] = PDF.n0388("A");
						break;
					case n0663.n420E:
						n0318["S"] = PDF.n0388("a");
						break;
					// None removes S, so reading the style afterwards returns Unknown, not None.
					case n0663.None:
						n0318.Remove("S");
						break;
					default:
						// Unknown, or any value not listed, throws instead of writing an S entry.
						throw new ArgumentException("Can not set numbering style to unknown");
				}
			}
		}
	}
}
