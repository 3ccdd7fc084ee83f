/*
 * Builds a StyleSheet from a parsed styles element tree. ReadStyles stores the target sheet, then
 * InitHandlers fills two tables keyed by collection token id: one holds the record reader to call
 * and the other the sheet dictionary that reader fills. Each child collection of the root is
 * looked up in both tables, and each of its records is read with its position as the dictionary
 * key. The readers share the color helpers, and theme colors resolve through the stored sheet, so
 * the sheet must be set before any record is read. ReadFont and ReadIndexedColor can also be
 * called on their own.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Spreadsheet.Parsing;
using Dalronia.Styling;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Spreadsheet.Layout.Formatting
{
	/// <summary>
	/// styles reader
	/// </summary>
	internal class StyleReader : ElementReaderBase
	{
		/// <summary>
		/// Signature shared by every record reader: the record element, its position among its
		/// siblings, and the dictionary the result is added to.
		/// </summary>
		private delegate void RecordHandler(SpreadsheetElement node, int index, Dictionary<int, object> target);
		private Dictionary<int, RecordHandler> handlers = new Dictionary<int, RecordHandler>();
		/// <summary>
		/// For each collection token id, holds the StyleSheet dictionary that the matching handler
		/// writes into; it is filled together with handlers.
		/// </summary>
		private Dictionary<int, Dictionary<int, object>> targets = new Dictionary<int, Dictionary<int, object>>();

		private readonly FieldContext context;
		/// <summary>
		/// Replaced by the target in ReadStyles; until then, theme lookups in ReadColor use this
		/// separately created sheet.
		/// </summary>
		private StyleSheet styleSheet = new StyleSheet();

		public StyleReader(FieldContext fieldContext)
		{
			context = fieldContext;
		}

		/// <summary>
		/// Dispatches one collection. A handler and a target must both be registered for its token
		/// id, or its records are skipped without error. Record i among the children is passed
		/// index i, so three font children give the Fonts dictionary the keys 0, 1 and 2.
		/// </summary>
		private void ReadCollection(SpreadsheetElement collection)
		{
			ReadNumber(collection, (int)XmlToken.count);
			RecordHandler method = null;
			Dictionary<int, object> target = null;
			handlers.TryGetValue(collection.TokenId, out method);
			targets.TryGetValue(collection.TokenId, out target);
			if (method != null && target != null)
			{
				for (int i = 0; i < collection.Children.Count; i++)
				{
					// Every child is cast to SpreadsheetElement, so the children list is expected
					// to hold only that type.
					method((SpreadsheetElement)collection.Children[i], i, target);
				}
			}
		}

		#region cell styles

		/// <summary>
		/// Reads a named style from its attributes, taking the name and the pivotLineups number as
		/// StyleIndex; other attributes are ignored.
		/// </summary>
		private void ReadNamedStyle(SpreadsheetElement element, int index, Dictionary<int, object> namedStyles)
		{
			NamedStyle style = new NamedStyle();
			foreach(var at in element.Attributes)
			{
				var name = at.Key;
				switch(name.Code)
				{
					case (int)XmlToken.name:
						style.Name = ReadString(element, (int)XmlToken.name);
						break;
					case (int)XmlToken.pivotLineups:
						style.StyleIndex =
							(int)ReadNumber(element, (int)XmlToken.pivotLineups);
						break;
				}
			}
			// Keyed by StyleIndex, not by position, so two styles with the same StyleIndex make
			// Dictionary.Add throw ArgumentException.
			namedStyles.Add(style.StyleIndex, style);
		}

		#endregion


		#region fonts

		/// <summary>
		/// Reads a single font element outside any collection: it runs the record reader into a
		/// one-entry dictionary at key 0 and returns that entry.
		/// </summary>
		public Font ReadFont(SpreadsheetElement element)
		{
			Dictionary<int, object> fonts = new Dictionary<int, object>(1);
			ReadFontRecord(element, 0, fonts);
			return (Font)fonts[0];
		}

		/// <summary>
		/// Builds a Font from its child elements, setting one property per child token. Unknown
		/// children are ignored, and when a token repeats, the later child wins. Both name and
		/// rFont children set Name.
		/// </summary>
		private void ReadFontRecord(SpreadsheetElement element, int index, Dictionary<int, object> fonts)
		{
			var font = new Font();
			foreach(SpreadsheetElement node in element.Children)
			{
				switch(node.TokenId)
				{
					case (int)ElementToken.b:
						font.Bold = ReadBool(node);
						break;
					case (int)ElementToken.sz:
						font.PointSize =
							(int)ReadNumber(node, (int)XmlToken.val);
						break;
					case (int)ElementToken.color:
						font.Color = ReadColor(node);
						break;
					case (int)ElementToken.i:
						font.Italic = ReadBool(node);
						break;					
					case (int)ElementToken.name:
					case (int)ElementToken.rFont:
						font.Name = ReadString(node, (int)XmlToken.val);
						break;
					case (int)ElementToken.strike:
						font.Strikeout = ReadBool(node);
						break;
					case (int)ElementToken.u:
						font.Underline = ReadChoice(node, (int)XmlToken.val);
						break;
					case (int)ElementToken.outline:
						font.Outline = ReadBool(node);
						break;
					case (int)ElementToken.vertAlign:
						font.Size = (double)ReadNumber(node, (int)XmlToken.val);
						break;
					case (int)ElementToken.scheme:
						// When the scheme child yields no choice, a single-style attribute is
						// stored, so this case never leaves Scheme null.
						font.Scheme = ReadChoice(node, (int)XmlToken.val) ?? new BorderStyleAttribute((int)AttrValue.single, "single");
						break;
					case (int)ElementToken.condense:
						font.Condense = ReadChoice(node, (int)XmlToken.val);
						break;
				}
			}
			fonts.Add(index, font);
		}

		#endregion


		#region colors

		/// <summary>
		/// indexed colors palette
		/// </summary>
		public ColorValue ReadIndexedColor(int colorIndex)
		{
			// Looks up a 24-bit value for the palette index. An index with no case keeps 0, so it
			// gives the same result as index 0.
			uint argb = 0;
			switch (colorIndex)
			{
				case 0:
					argb = 0;
					break;

				case 1:
					argb = 16777215;
					break;

				case 2:
					argb = 16711680;
					break;

				case 3:
					argb = 65280;
					break;

				case 4:
					argb = 255;
					break;

				case 5:
					argb = 16776960;
					break;

				case 6:
					argb = 16711935;
					break;

				case 7:
					argb = 65535;
					break;

				case 8:
					argb = 0;
					break;

				case 9:
					argb = 16777215;
					break;

				case 10:
					argb = 16711680;
					break;

				case 11:
					argb = 65280;
					break;

				case 12:
					argb = 255;
					break;

				case 13:
					argb = 16776960;
					break;

				case 14:
					argb = 16711935;
					break;

				case 15:
					argb = 65535;
					break;

				case 16:
					argb = 8388608;
					break;

				case 17:
					argb = 32768;
					break;

				case 18:
					argb = 128;
					break;

				case 19:
					argb = 8421376;
					break;

				case 20:
					argb = 8388736;
					break;

				case 21:
					argb = 32896;
					break;

				case 22:
					argb = 12632256;
					break;

				case 23:
					argb = 8421504;
					break;

				case 24:
					argb = 10066431;
					break;

				case 25:
					argb = 10040166;
					break;

				case 26:
					argb = 16777164;
					break;

				case 27:
					argb = 13434879;
					break;

				case 28:
					argb = 6684774;
					break;

				case 29:
					argb = 16744576;
					break;

				case 30:
					argb = 26316;
					break;

				case 31:
					argb = 13421823;
					break;

				case 32:
					argb = 128;
					break;

				case 33:
					argb = 16711935;
					break;

				case 34:
					argb = 16776960;
					break;

				case 35:
					argb = 65535;
					break;

				case 36:
					argb = 8388736;
					break;

				case 37:
					argb = 8388608;
					break;

				case 38:
					argb = 32896;
					break;

				case 39:
					argb = 255;
					break;

				case 40:
					argb = 52479;
					break;

				case 41:
					argb = 13434879;
					break;

				case 42:
					argb = 13434828;
					break;

				case 43:
					argb = 16777113;
					break;

				case 44:
					argb = 10079487;
					break;

				case 45:
					argb = 16751052;
					break;

				case 46:
					argb = 13408767;
					break;

				case 47:
					argb = 16764057;
					break;

				case 48:
					argb = 3368703;
					break;

				case 49:
					argb = 3394764;
					break;

				case 50:
					argb = 10079232;
					break;

				case 51:
					argb = 16763904;
					break;

				case 52:
					argb = 16750848;
					break;

				case 53:
					argb = 16737792;
					break;

				case 54:
					argb = 6710937;
					break;

				case 55:
					argb = 9868950;
					break;

				case 56:
					argb = 13158;
					break;

				case 57:
					argb = 3381606;
					break;

				case 58:
					argb = 13056;
					break;

				case 59:
					argb = 3355392;
					break;

				case 60:
					argb = 10040064;
					break;

				case 61:
					argb = 10040166;
					break;

				case 62:
					argb = 3355545;
					break;
					
				case 63:
					argb = 3355443;
					break;

                case 64:
                    argb = 4278190080;
                    break;

                case 65:
                    argb = 0xffffff;
                    break;
			}

			// Adding 4278190080 (0xFF000000) to a value below 2^24 sets the top byte, so
			// ColorFromArgb reads a full alpha of 1.0 for such entries.
			return ColorFromArgb(argb + 4278190080);
		}

		/// <summary>
		/// Keeps one color per fill: bgColor children go through ReadPatternFillColor and fgColor
		/// children through ReadGradientFillColor, and the last such child decides the value. A
		/// fill with neither child stores null at its index.
		/// </summary>
		private void ReadFill(SpreadsheetElement element, int index, Dictionary<int, object> fills)
		{
			ColorValue color = null;
			foreach(SpreadsheetElement at in element.Children)
			{
				var token = at.TokenId;
				switch(token)
				{
					case (int)ElementToken.bgColor:
						color = ReadPatternFillColor(at);
						break;
					case (int)ElementToken.fgColor:
						color = ReadGradientFillColor(at);
						break;
				}
			}
			fills.Add(index, color);
		}

		#endregion


		#region borders

		/// <summary>
		/// Each child is parsed by ReadBorderEdge before its token is checked, and the edge is
		/// stored on the side its token names; children with any other token are parsed and then
		/// dropped.
		/// </summary>
		private void ReadBorder(SpreadsheetElement element, int index, Dictionary<int, object> borders)
		{
			BorderFormat edge;

			var border = new Border();
			foreach(SpreadsheetElement at in element.Children)
			{
				edge = ReadBorderEdge(at);
				var token = at.TokenId;
				switch(token)
				{
					case (int)ElementToken.bottom:
						border.Bottom = edge;
						break;
					case (int)ElementToken.top:
						border.Top = edge;
						break;
					case (int)ElementToken.left:
						border.Left = edge;
						break;
					case (int)ElementToken.right:
						border.Right = edge;
						break;
					case (int)ElementToken.diagonal:
						border.Diagonal = edge;
						break;
					case (int)ElementToken.vertical:
						border.Vertical = edge;
						break;
					case (int)ElementToken.horizontal:
						border.Horizontal = edge;
						break;
				}
			}
			borders.Add(index, border);
		}

		/// <summary>
		/// Reads one border edge: its color comes from a color child and its type from the style
		/// attribute of the edge element itself, after which type and dash length are normalized.
		/// </summary>
		private BorderFormat ReadBorderEdge(SpreadsheetElement element)
		{
			var edge = new BorderFormat();
			foreach(SpreadsheetElement at in element.Children)
			{
				var token = at.TokenId;
				switch(token)
				{
					case (int)ElementToken.color:
						edge.Color = ReadColor(at);
						break;
				}
			}
			// When no color child set a color, a fallback built with 0.0 and channels 1.0, 1.0,
			// 1.0 is used, so Color is not null afterwards.
			edge.Color = edge.Color ?? new ColorValue(0.0, ColorPalette.Instance, new double[] { 1.0, 1.0, 1.0 });

			// A missing style attribute gives the none type, so NormalizeBorderStyle always has a
			// non-null Type to read.
			edge.Type = ReadChoice(element, (int)XmlToken.style)
				?? new BorderStyleAttribute((int)AttrValue.none, "none");

			NormalizeBorderStyle(edge);
			return edge;
		}

		/// <summary>
		/// Resets DashLength to 8.0, then maps some styles onto a base style with a dash length:
		/// mediumDashDotDot becomes medium with 16.0, mediumDashed becomes medium with 8.0,
		/// slantDashDot becomes medium with 24.0, and double1 becomes double2. Any other type keeps
		/// its value and the 8.0 length.
		/// </summary>
		private void NormalizeBorderStyle(BorderFormat border)
		{
			border.DashLength = 8.0;
			switch (border.Type.Type)
			{
				case (int)AttrValue.double1:
					border.Type = new BorderStyleAttribute((int)AttrValue.double2, "double");
					border.DashLength = 8.0;
					break;
				case (int)AttrValue.mediumDashDotDot:
					border.Type = new BorderStyleAttribute((int)AttrValue.medium, "single");
					border.DashLength = 16.0;
					break;
				case (int)AttrValue.mediumDashed:
					border.Type = new BorderStyleAttribute((int)AttrValue.medium, "single");
					border.DashLength = 8.0;
					break;
				case (int)AttrValue.slantDashDot:
					border.Type = new BorderStyleAttribute((int)AttrValue.medium, "single");
					border.DashLength = 24.0;
					break;
			}
		}

		#endregion


		#region basis

		/// <summary>
		/// Resolves a color element from its attributes in a fixed order, rgb, indexed, theme,
		/// auto, each overwriting the last, so the last one present wins; for example, an element
		/// with both rgb and theme takes the theme color. A null node, or one with none of these
		/// attributes, leaves color null. The tint attribute, 0 when absent, is then passed with
		/// the color to ApplyTint.
		/// </summary>
		private ColorValue ReadColor(SpreadsheetElement node)
		{
			ColorValue color = null;
			double tint = 0;
			if(node != null && node.Attributes[(int)XmlToken.rgb] != null)
			{
				long argb = (long)((NumberAttribute)node.Attributes[(int)XmlToken.rgb]).Number;
				color = ColorFromArgb(argb);
			}
			if(node != null && node.Attributes[(int)XmlToken.indexed] != null)
			{
				int colorIndex = (int)((NumberAttribute)node.Attributes[(int)XmlToken.indexed]).Number;
				color = ReadIndexedColor(colorIndex);
			}
			if (node != null && node.Attributes[(int)XmlToken.theme] != null)
			{
				int themeIndex = (int)((NumberAttribute)node.Attributes[(int)XmlToken.theme]).Number;
				// Theme colors come from the styleSheet field, which ReadStyles sets to the target
				// sheet.
				color = styleSheet.Theme.GetColor(themeIndex);
			}
			if(node != null && node.Attributes[(int)XmlToken.auto] != null)
			{
				var autoType = node.Attributes[(int)XmlToken.auto].Type;
				// An auto attribute overrides earlier sources even when GetAutomaticColor returns
				// null for its type.
				color = GetAutomaticColor(autoType);
			}

			if (node != null && node.Attributes[(int)XmlToken.tint] != null)
			{
				tint = ((NumberAttribute)node.Attributes[(int)XmlToken.tint]).Number;
			}
			color = ApplyTint(color, tint);

			return color;
		}

		/// <summary>
		/// AutomaticColor
		/// </summary>
		private ColorValue GetAutomaticColor(int value)
		{
			// Only type value 1 yields a color, built with three zero channels; any other value
			// yields null.
			if (value == 1)
			{
				return new ColorValue(ColorPalette.Instance, new double[3]);
			}
			return null;
		}

		/// <summary>
		/// Splits the value into four bytes and scales each to 0.0–1.0 by dividing by 255; for
		/// example, 0x80FF0000 gives alpha 128/255 ≈ 0.502, red 1.0, green 0.0 and blue 0.0. The
		/// masks ignore any bits above the low 32.
		/// </summary>
		private ColorValue ColorFromArgb(long value)
		{
			double alpha = (value & 0xFF000000) >> 24;
			double red = (value & 0xFF0000) >> 16;
			double green = (value & 0xFF00) >> 8;
			double blue = (value & 0xFF);
			alpha /= 0xFF;
			red /= 0xFF;
			green /= 0xFF;
			blue /= 0xFF;
			var result = new ColorValue(alpha, ColorPalette.Instance,
				 new[]{red, green, blue});
			return result;
		}

		/// <summary>
		/// An absent val attribute counts as true, so a bare element such as b turns its flag on; a
		/// present val is true only when its type is b1.
		/// </summary>
		private bool ReadBool(SpreadsheetElement node)
		{
			return node.Attributes[(int)XmlToken.val] == null ||
				node.Attributes[(int)XmlToken.val].Type == (int)AttrValue.b1;
		}

		#endregion


		#region protection

		/// <summary>
		/// Builds a CellFormat from the element's attributes. It switches on each attribute's local
		/// name but reads the value by the full key id. An alignment child, if present, supplies
		/// Alignment, and the format is stored at the record's position.
		/// </summary>
		private void ReadCellFormat(SpreadsheetElement element, int index, Dictionary<int, object> formats)
		{
			var format = new CellFormat();
			foreach(var at in element.Attributes)
			{
				switch(at.Key.LocalName.Id)
				{
					case (int)XmlToken.hidden:
						format.Hidden = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.locked:
						format.Locked = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.quotePrefix:
						format.QuotePrefix = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.pivotButton:
						format.PivotButton = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.xfId:
						format.XfId = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.numFmtId:
						format.NumberFormatId =
							(int)ReadNumber(element, at.Key.Id);
						break;
					case (int)XmlToken.borderId:
						format.BorderId =
							(int)ReadNumber(element, at.Key.Id);
						break;
					case (int)XmlToken.fontId:
						format.FontId =
							(int)ReadNumber(element, at.Key.Id);
						break;
					case (int)XmlToken.pivotLineups:
						format.StyleIndex =
							(int)ReadNumber(element, at.Key.Id);
						break;
					case (int)XmlToken.applyProtection:
						format.ApplyProtection = ReadFlag(element, at.Key.Id);
						break;
					case (int)XmlToken.fillId:
						format.FillId =
							(int)ReadNumber(element, at.Key.Id);
						break;
				}
			}

			// Alignment children are matched by Name.Code; when more than one appears, the last
			// one wins.
			foreach(SpreadsheetElement at in element.Children)
			{
				if(at.Name.Code == (int)ElementToken.alignment)
				{
					format.Alignment = ReadAlignment(at);
				}
			}

			formats.Add(index, format);
		}

		/// <summary>
		/// Reads alignment attributes one by one. Horizontal and vertical pass the attribute
		/// value's type through the mapping helpers, numbers are cast to int, and flags go through
		/// ReadFlag.
		/// </summary>
		private Alignment ReadAlignment(SpreadsheetElement element)
		{
			var alignment = new Alignment();
			foreach(var attribute in element.Attributes)
			{
				switch(attribute.Key.LocalName.Id)
				{
					case (int)XmlToken.horizontal:
						alignment.Horizontal =
							ToTextAlignment(attribute.Value.Type);
						break;

					case (int)XmlToken.indent:
						alignment.Indent =
							(int)ReadNumber(element, attribute.Key.Id);
						break;
					case (int)XmlToken.wrapText:
						alignment.WrapText = ReadFlag(element, attribute.Key.Id);
						break;
					case (int)XmlToken.textRotation:
						alignment.TextRotation =
							(int)ReadNumber(element, attribute.Key.Id);
						break;
					case (int)XmlToken.relativeIndent:
						alignment.RelativeIndent = (int)ReadNumber(element, attribute.Key.Id);
						break;
					case (int)XmlToken.justifyLastLine:
						alignment.JustifyLastLine = ReadFlag(element, attribute.Key.Id);
						break;
					case (int)XmlToken.readingOrder:
						alignment.ReadingOrder = (int)ReadNumber(element, attribute.Key.Id);
						break;
					case (int)XmlToken.vertical:
						alignment.Vertical = ToVerticalAlignment(attribute.Value.Type);
						break;
					case (int)XmlToken.shrinkToFit:
						alignment.ShrinkToFit = ReadFlag(element, attribute.Key.Id);
						break;
				}
			}
			return alignment;
		}

		/// <summary>
		/// Both distributed and justify map to Justify; any type not listed returns -1, which the
		/// caller stores as it is.
		/// </summary>
		private VerticalAlignment ToVerticalAlignment(int value)
		{
			switch (value)
			{
				case (int)AttrValue.bottom:
					return VerticalAlignment.Bottom;
				case (int)AttrValue.Top:
					return VerticalAlignment.Top;
				case (int)AttrValue.center:
					return VerticalAlignment.Center;
				case (int)AttrValue.distributed:
					return VerticalAlignment.Justify;
				case (int)AttrValue.justify:
					return VerticalAlignment.Justify;
			}
			return (VerticalAlignment)(-1);
		}

		/// <summary>
		/// center and centerContinuous both give Center, distributed and justify give Justify, and
		/// fill, general and left all give Left.
		/// </summary>
		private TextAlignment ToTextAlignment(int value)
		{
			switch (value)
			{
				case (int)AttrValue.center:
				case (int)AttrValue.centerContinuous:
					return TextAlignment.Center;
				case (int)AttrValue.distributed:
					return TextAlignment.Justify;
				case (int)AttrValue.justify:
					return TextAlignment.Justify;
				case (int)AttrValue.fill:
				case (int)AttrValue.general:
				case (int)AttrValue.left:
					return TextAlignment.Left;
				case (int)AttrValue.right:
					return TextAlignment.Right;
			}
			// Values not listed return -1, which is not a named member of
			// TextAlignment.
			return (TextAlignment)(-1);
		}

		#endregion


		private void ReadTableStyle(SpreadsheetElement element, int index, Dictionary<int, object> tableStyles)
		{
		}

		private void ReadExtension(SpreadsheetElement element, int index, Dictionary<int, object> extensions)
		{
		}

		private void ReadColorList(SpreadsheetElement element, int index, Dictionary<int, object> colors)
		{
		}

		#region colors dictionary

		private ColorValue ReadGradientFillColor(SpreadsheetElement node)
		{
			return null;
		}

		/// <summary>
		/// Reads the background and foreground children, but only the foreground color can be
		/// returned. That happens only when the patternType attribute is present and equals solid;
		/// every other case returns null.
		/// </summary>
		private ColorValue ReadPatternFillColor(SpreadsheetElement node)
		{
			ReadColor(node.SelectSingleNode(new int[] { (int)ElementToken.background }));
			var foreground = ReadColor(node.SelectSingleNode(new int[] { (int)ElementToken.foreground }));
			if(node.Attributes[(int)XmlToken.patternType] != null)
			{
				var patternType = node.Attributes[(int)XmlToken.patternType].Type;
				if(patternType == (int)PatternTypes.solid)
				{
					return foreground;
				}
			}
			return null;
		}

		#endregion


		/// <summary>
		/// Sets the target before InitHandlers, because the targets table captures the sheet's
		/// dictionaries at registration time. InitHandlers adds with Dictionary.Add, so calling
		/// ReadStyles a second time on the same reader throws ArgumentException.
		/// </summary>
		public void ReadStyles(SpreadsheetElement root, StyleSheet target)
		{
			styleSheet = target;
			InitHandlers();
			foreach(SpreadsheetElement collection in root.Children)
			{
				ReadCollection(collection);
			}
		}

		#region tables

		/// <summary>
		/// Registers each collection token id with its reader and its destination. The ids 642, 643
		/// and 646 all use ReadCellFormat but fill CellFormats, CellStyleFormats and
		/// DifferentialFormats respectively.
		/// </summary>
		private void InitHandlers()
		{
			handlers.Add(513, ReadBorder);
			handlers.Add(642, ReadCellFormat);
			handlers.Add(643, ReadCellFormat);
			handlers.Add(646, ReadCellFormat);
			handlers.Add(806, ReadColorList);
			handlers.Add(1379, ReadTableStyle);
			handlers.Add(1603, ReadFill);
			handlers.Add(1719, ReadFontRecord);
			handlers.Add(2868, ReadNamedStyle);
			handlers.Add(4239, ReadExtension);

			targets.Add(513, styleSheet.Borders);
			targets.Add(642, styleSheet.CellFormats);
			targets.Add(643, styleSheet.CellStyleFormats);
			targets.Add(646, styleSheet.DifferentialFormats);
			targets.Add(806, styleSheet.Colors);
			targets.Add(1379, styleSheet.TableStyles);
			targets.Add(1603, styleSheet.Fills);
			targets.Add(1719, styleSheet.Fonts);
			targets.Add(2868, styleSheet.NamedStyles);
			targets.Add(4239, styleSheet.Extensions);
		}

		#endregion

	}
}
