/*
 * Reads a WordML border element's attributes into five strings and rewrites them toward CSS
 * border-style keywords: a style, a color, a width expression, a drawing width and a spacing. The
 * reading constructor calls Reset and then ReadBorderStyle, so a missing or empty attribute keeps
 * its default. Each replaced or rejected style adds a warning to the reader's resources.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// border properties
	/// </summary>
	internal class BorderStyle
	{
		private string style;
		private string color;
		private string width;
		private string drawingWidth;
		private string space;

		public BorderStyle()
		{
			Reset();
		}

		public BorderStyle(BorderStyle other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			style = other.GetStyle();
			color = other.GetColor();
			width = other.GetWidth();
			drawingWidth = other.GetDrawingWidth();
			space = other.GetSpace();
		}

		public BorderStyle(WordMlReader reader)
		{
			Reset();

			ReadBorderStyle(reader);
		}

		protected void ReadBorderStyle(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string value = null;

				value = reader.GetAttribute("w:val");

				if (value != null && value.Length != 0)
				{
					// single and thick become solid before w:sz is read, so the width factor below
					// is chosen from the mapped style.
					if (value == "single" || value == "thick")
					{
						value = "solid";
					}
					style = value;
				}

				value = reader.GetAttribute("w:color");

				if (value != null && value.Length != 0)
				{
					color = value;
				}

				value = reader.GetAttribute("w:sz");

				if (value != null && value.Length != 0)
				{
					// These styles take three eighths of w:sz and the rest take one eighth:
					// w:sz="8" gives 8pt*0.375 (3pt) for double and 8pt*0.125 (1pt) for solid.
					if (style == "thin-thick-small-gap" || style == "thick-thin-small-gap" || style == "double" || style == "three-d-engrave")
					{
						width = value + "pt*0.375";
					}
					else
					{
						width = value + "pt*0.125";
					}
				}

				value = reader.GetAttribute("wx:bdrwidth");

				if (value != null && value.Length != 0)
				{
					drawingWidth = value;
				}

				value = reader.GetAttribute("w:space");

				if (value != null && value.Length != 0)
				{
					space = value;
				}

				// These rules run after all attributes are read, so the none and nil rules below
				// overwrite any w:color that was given.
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
					width = "0pt";
				}

				// The replacement happens after the width was chosen, so thinThickThinMediumGap
				// keeps the one-eighth factor while the other two keep three eighths.
				if (style == "thin-thick-small-gap" || style == "thick-thin-small-gap" ||
					style == "thinThickThinMediumGap")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute value is used, replaced with double ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = "double";
				}
				if (style == "three-d-engrave")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute value is used, replaced with groove ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = "groove";
				}

				// Any style outside this list is set to null with a warning, so after reading the
				// getter only returns a listed keyword or null.
				if (style != null && style != "nil" && style != "hidden" && style != "solid" && style != "dotted" && style != "dashed" && style != "groove" && style != "ridge" && style != "inset" && style != "outset" && style != "double" && style != "none")
				{
					reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attributes value is used ", "Dalronia.WordML", ElementLocation.Create(reader, style)));
					style = null;
				}
			}

			// Moves the reader from any attribute back to the element node for the caller.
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
		public string GetWidth()
		{
			return width;
		}
		// Other names: the style is the w:val, the size is the w:sz width expression.
		public string GetValue() { return GetStyle(); }
		public string GetSize() { return GetWidth(); }
		public string GetState() { return GetStyle(); }

		public string GetDrawingWidth()
		{
			return drawingWidth;
		}

		public string GetSpace()
		{
			return space;
		}

		public bool IsEmpty()
		{
			// A nil style also counts as empty, in addition to being reported by IsNil.
			if (style == null && color == null && width == "0" && drawingWidth == null && space == "0")
			{
				return true;
			}
			if (style == "nil")
			{
				return true;
			}
			return false;
		}

		public bool IsNil()
		{
			if (style == "nil")
			{
				return true;
			}
			return false;
		}

		public bool IsComplete()
		{
			if (style != null && color != null && width != null)
			{
				return true;
			}
			return false;
		}

		protected void Reset()
		{
			style = null;
			color = null;
			width = "0pt";
			drawingWidth = null;
			space = "0";
		}
	}
}
