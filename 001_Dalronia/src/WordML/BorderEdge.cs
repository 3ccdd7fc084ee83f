/*
 * Holds one side of a border read from a WordML element and maps its attributes onto CSS-like
 * style names, adding a warning to the reader's resources for each style it cannot map directly.
 * The defaults set by ResetValues are null style, color and width with size and space '0'; IsUnset
 * tests for exactly these. The copy constructor copies all five strings, and a null source leaves
 * the defaults.
 */
namespace Dalronia.WordML
{
	internal class BorderEdge
	{
		private string style;
		private string color;
		private string size;
		private string borderWidth;
		private string space;

		public BorderEdge()
		{
			ResetValues();
		}

		public BorderEdge(BorderEdge source)
		{
			ResetValues();
			if (source == null)
				return;
			style = source.GetStyle();
			color = source.GetColor();
			size = source.GetSize();
			borderWidth = source.GetBorderWidth();
			space = source.GetSpace();
		}

		public BorderEdge(WordMlReader reader)
		{
			ResetValues();
			ReadAttributes(reader);
		}

		protected void ReadAttributes(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string attrVal = null;
				// 'single' and 'thick' become solid and 'nil' becomes no style; a missing or empty
				// attribute leaves the default.
				attrVal = reader.GetAttribute("wx:val");
				if (attrVal != null && attrVal.Length != 0)
				{
					if (attrVal == "single" || attrVal == "thick")
					{
						attrVal = "solid";
					}
					if (attrVal == "nil")
					{
						attrVal = null;
					}
					style = attrVal;
				}
				attrVal = reader.GetAttribute("wx:color");
				if (attrVal != null && attrVal.Length != 0)
				{
					color = attrVal;
				}
				attrVal = reader.GetAttribute("wx:sz");
				if (attrVal != null && attrVal.Length != 0)
				{
					size = attrVal;
				}
				attrVal = reader.GetAttribute("wx:bdrwidth");
				if (attrVal != null && attrVal.Length != 0)
				{
					// The width is stored as an expression string; for example, '20' becomes
					// '20pt*0.05'.
					borderWidth = attrVal + "pt*0.05";
				}
				attrVal = reader.GetAttribute("wx:space");
				if (attrVal != null && attrVal.Length != 0)
				{
					space = attrVal;
				}
				// A color of 'auto' becomes black; after that, a style of 'none' forces a
				// transparent solid line, overriding any color that was read.
				if (color == "auto")
				{
					color = "black";
				}
				if (style == "none")
				{
					color = "transparent";
					style = "solid";
				}
				if (style == "nil")
				{
					color = "transparent";
					style = "hidden";
					size = "0pt";
				}
				if (style == "thin-thick-small-gap" || style == "thick-thin-small-gap" || style == "thinThickThinMediumGap")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute value is used, replaced with double ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = "double";
				}
				if (style == "three-d-engrave")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute value is used, replaced with groove ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = "groove";
				}
				// Any style outside this list is reported and cleared, so after reading the style
				// is one of these names or null.
				if (style != null && style != "solid" && style != "dotted" && style != "dashed" && style != "groove" && style != "ridge" && style != "inset" && style != "outset" && style != "double" && style != "none")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attributes value is used ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = null;
				}
			}
			// Moves the reader from the attributes back to the element, so the caller's read loop
			// continues from there.
			reader.MoveToElement();
		}

		public string GetStyle()
		{
			return style;
		}
		public string GetColor()
		{
			return color;
		}
		public string GetSize()
		{
			return size;
		}
		public string GetBorderWidth()
		{
			return borderWidth;
		}
		// Other names: the style is the w:val, the width in points is the w:bdrwidth expression.
		public string GetValue() { return GetStyle(); }
		public string GetSizeInPoints() { return GetBorderWidth(); }
		public string GetSpace()
		{
			return space;
		}


		public bool IsUnset()
		{
			if ((style == null) && (color == null) && (size == "0") && (borderWidth == null) && (space == "0"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// size starts as '0' and is never set to null, so in practice this needs a style and a
		/// color.
		/// </summary>
		public bool IsComplete()
		{
			if ((style != null) && (color != null) && (size != null))
			{
				return true;
			}
			return false;
		}

		protected void ResetValues()
		{
			style = null;
			color = null;
			size = "0";
			borderWidth = null;
			space = "0";
		}



	}
}
