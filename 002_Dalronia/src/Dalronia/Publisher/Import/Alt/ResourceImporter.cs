/*
 * Rebuilds publisher graphics from an XML description. LoadResources turns resource elements into
 * fonts, bitmaps, forms and color spaces, stored in id-keyed dictionaries. LoadPages then reads
 * page layers into a GraphicsContext. Both paths go through ReadLayer and ReadGroup, which recurse
 * over child elements and hand each one to ReadPath, ReadText, ReadBitmap or ReadForm; these parse
 * compact attribute strings (path commands, run-length text attributes, color expressions) and
 * look up earlier resources by id. The currentForm field is shared state that ReadLayer always
 * writes into, so the form branch of LoadResources swaps it temporarily and LoadPages sets it for
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Xml;
using System.IO;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Graphics;
using Dalronia.Publisher.Layout;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.Fonts;
using Dalronia.IO;

namespace Dalronia.Publisher.Import.Alt
{
	using IDrawingSurface = Dalronia.Drawing.IImageResource;
	/// <summary>
	/// Keeps the schema that names every attribute it reads, plus lookup tables that LoadResources
	/// fills and the readers consult while forms and pages are parsed.
	/// </summary>
	class ResourceImporter
	{
		/// <summary>
		/// Supplies the attribute keys (Stroke, Fill, BBox and so on) used in every attribute
		/// lookup; set once by the constructor.
		/// </summary>
		SchemaDefinition schema;

		public ResourceImporter(SchemaDefinition args)
		{
			schema = args;
		}

		/// <summary>
		/// Returns the attribute's text, or null when the element lacks it; callers treat null as
		/// the signal to keep their default.
		/// </summary>
		string GetAttribute(Dalronia.Xml.ElementNode element, Dalronia.Xml.AttributeFactory attributeName)
		{
			Dalronia.Xml.IAttribute attribute = element.Attributes[attributeName];
			if (attribute == null)
			{
                return null;
			}
			return attribute.ToString();
		}
		
		/// <summary>
		/// These tables are keyed by each resource's id attribute. The readers index them with ids
		/// taken from links, font runs and color expressions, and a missing id makes the Dictionary
		/// indexer throw KeyNotFoundException; ReadBitmap is the one reader that checks first.
		/// </summary>
		Dictionary<string, IDrawingSurface> bitmaps = new Dictionary<string, IDrawingSurface>();
		Dictionary<string, Dalronia.Fonts.Font> fonts = new Dictionary<string, Dalronia.Fonts.Font>();
		Dictionary<string, Dalronia.Publisher.Rendering.GraphicsContext> forms = new Dictionary<string, Dalronia.Publisher.Rendering.GraphicsContext>();
		Dictionary<string, Dalronia.Drawing.Colors.ColorSpace> colors = new Dictionary<string, Dalronia.Drawing.Colors.ColorSpace>();
		
		/// <summary>
		/// Should be set to root group of current form.
		/// </summary>
		Dalronia.Publisher.Rendering.GraphicsContext currentForm;

		/// <summary>
		/// Strips the first and last character of the list, splits the rest on ';' and copies each
		/// named form's Current.n22C7 and Bounds into target. Each pass overwrites the previous
		/// one, so with a list such as "[a;b]" target ends with the content and bounds of b. Every
		/// id must name a form already loaded.
		/// </summary>
		void AggregateForms(FormatTemplate formList, Dalronia.Publisher.Rendering.GraphicsContext target)
		{
			string[] aggregationList = formList.Substring(1, formList.Length - 2).ToString().Split(new char[] { ';' });
			// cont stays null only if the loop never runs, which cannot happen because Split
			// always returns at least one item.
			Box cont = null;
			foreach (string formID in aggregationList)
			{
				target.Current.n22C7 = forms[formID].Current.n22C7;
				cont = forms[formID].Bounds;
			}
			target.Bounds = cont;
		}

		/// <summary>
		/// Set by LoadResources. ReadGroup uses it to add mask forms, so a group with a mask can
		/// only be read after LoadResources has run.
		/// </summary>
		private PublishingContext context;

		/// <summary>
		/// Reads x and then y from the same moving position. It then calls n22CB on pos and takes
		/// the next n22CC(pos) characters as a token for Utils.ParseBool. A true token means a
		/// third number follows, which becomes the radius; otherwise a point with only x and y is
		/// returned.
		/// </summary>
		Dalronia.Drawing.Colors.GradientPoint ParseGradientPoint(FormatTemplate attribute)
		{
			int pos = 0;
			double x;
			attribute.n22CA(ref pos, out x);
			
			Double y;
			attribute.n22CA(ref pos, out y);

			attribute.n22CB(ref pos);
			int typeLen = attribute.n22CC(pos);
			string type = attribute.Substring(pos, typeLen).ToString();
			// pos is moved past the token only when a radius still has to be read; in the other
			// branch the position is not used again.
			if (Utils.ParseBool(type))
			{
				pos += typeLen;
				double radius;
				attribute.n22CA(ref pos, out radius);
				return new Dalronia.Drawing.Colors.GradientPoint(x, y, radius);
			}
			else
			{
				return new Dalronia.Drawing.Colors.GradientPoint(x, y);
			}
		}

		/// <summary>
		/// Parses a color written as a space name, optionally followed by numbers in parentheses.
		/// The text before the first '(' selects the color space, and the comma-separated numbers
		/// inside become the components. With "{cs1}(0.2,0.4)" the space is colors["cs1"] and the
		/// components are [0.2, 0.4]; a bare name with no '(' gives a ColorValue with null
		/// components.
		/// </summary>
		Dalronia.Drawing.Colors.ColorValue ParseColor(FormatTemplate value, Double opacity)
		{
			int bound = value.IndexOf('(', 0);
			// Without '(' the bound is the full length, so the whole text is the name and the
			// bound == value.Length test below returns early.
			if (bound == -1) bound = value.Length;
			Dalronia.Drawing.Colors.ColorSpace cs = null;
			// A leading '{' refers to a color space resource loaded earlier; the name is taken
			// from between the braces, which assumes '}' sits just before '(' or at the end.
			if (value[0] == '{')
			{
				cs = colors[value.ToString(1, bound - 2)];
			}
			else
			{
				Dalronia.Drawing.Colors.NamedColor result;
				if (!Utils.TryGetColorSpace(value.ToString(0,bound), out result))
				{
					throw new ArgumentException("Unknown Color Space");
				}
				// Only n2006 yields a space here. The three listed values throw
				// NotSupportedException, and any other value leaves cs null, which the check below
				// turns into ArgumentException.
				switch (result)
				{
					case Dalronia.Drawing.Colors.NamedColor.n22D2:
						throw new NotSupportedException();
					case Dalronia.Drawing.Colors.NamedColor.n22D3:
						throw new NotSupportedException();
					case Dalronia.Drawing.Colors.NamedColor.n22D4:
						throw new NotSupportedException();
					case Dalronia.Drawing.Colors.NamedColor.n2006:
						cs = Dalronia.Drawing.Colors.SRgbColorSpace.Instance;
						break;
				}
			}
			if (cs == null)
			{
				throw new ArgumentException("Unknown Color Space");
			}
			List<double> components = new List<double>();
			if (bound == value.Length)
			{
				return new Dalronia.Drawing.Colors.ColorValue(opacity, cs, null);
			}
			// Components start just after '(' and are read for as long as n22D6 finds a ',' at
			// pos; a component that n22CA cannot read throws.
			int pos = bound + 1;
			do
			{
				double component;
				if (!value.n22CA(ref pos, out component))
				{
					throw new ArgumentException("Incorrect color component");
				}
				components.Add(component);
			}
			while (value.n22D6(',', ref pos));
			return new Dalronia.Drawing.Colors.ColorValue(opacity, cs, components.ToArray());
		}

		/// <summary>
		/// Builds stroke options from the stroke attributes. It returns null when the element has
		/// no stroke color, even if width, dash or other stroke attributes are present. Opacity is
		/// read first because ParseColor needs it, and it defaults to 1; any other attribute that
		/// is absent keeps what the StrokeOptions constructor gave it.
		/// </summary>
		Dalronia.Publisher.Graphics.StrokeOptions ParseStroke(Dalronia.Xml.ElementNode element)
		{
			Dalronia.Publisher.Graphics.StrokeOptions stroke = new Dalronia.Publisher.Graphics.StrokeOptions();
			double opacity = 1;
			string value = GetAttribute(element, schema.StrokeOpacity);
			if (value != null)
			{
				opacity = Utils.ReadDouble(value);
			}
			value = GetAttribute(element, schema.Stroke);
			if (value != null)
			{
				stroke.color = ParseColor((FormatTemplate)value, opacity);
			}
			else
			{
				return null;
			}
			value = GetAttribute(element, schema.StrokeCapStyle);
			if (value != null)
			{
				// The cap style is stored as an integer and cast straight to LineCap2; a
				// non-numeric value makes Int32.Parse throw FormatException.
				stroke.Cap = (Dalronia.Drawing.LineCap2)Int32.Parse(value);
			}
			value = GetAttribute(element, schema.StrokeLineJoin);
			if (value != null)
			{
				stroke.Join = Utils.ParseLineJoin(value);
			}
			value = GetAttribute(element, schema.StrokeMiterLimit);
			if (value != null)
			{
				stroke.miterLimit = Utils.ReadDouble(value);
			}
			value = GetAttribute(element, schema.StrokeLineWidth);
			if (value != null)
			{
				stroke.width = Utils.ReadDouble(value);
			}
			// The dash offset takes effect only together with a dash array; on its own it changes
			// nothing.
			Double dashOffset = 0;
			value = GetAttribute(element, schema.StrokeDashOffset);
			if (value != null)
			{
				dashOffset = Utils.ReadDouble(value);
			}
			value = GetAttribute(element, schema.StrokeDashArray);
			if (value != null)
			{
				stroke.dashStyle = new Dalronia.Drawing.DashPattern(Utils.ParseDoubleArray(value), dashOffset);
			}
			return stroke;
		}

		/// <summary>
		/// Reads one run from a run-length list of the form value[:count];value[:count]... and
		/// moves position past it. A missing count means 1. A final value with nothing after it
		/// gets Int32.MaxValue, so it covers every remaining character. For "7:3;9" the first call
		/// returns 7 with runLength 3, and the second returns 9 with runLength Int32.MaxValue.
		/// </summary>
		int ReadIntRun(FormatTemplate value, ref int position, out int runLength)
		{
			int result;
			value.n22E2(ref position, out result);
			if (position == value.Length)
			{
				runLength = Int32.MaxValue;
				return result;
			}
			if (value[position] == ':')
			{
				position++;
				value.n22E2(ref position, out runLength);
			}
			else
			{
				runLength = 1;
			}
			// After the value and optional count only a ';' is accepted; anything else throws.
			if (value.n22D6(';', ref position))
			{
				return result;
			}
			else
			{
				throw new Exception("Incorrect data format");
			}
		}

		/// <summary>
		/// Uses the same run format and end-of-string rule as ReadIntRun, but n22CA reads the value
		/// as a double; the count is still an integer.
		/// </summary>
		Double ReadDoubleRun(FormatTemplate value, ref int position, out int runLength)
		{
			Double result;
			value.n22CA(ref position, out result);
			if (position == value.Length)
			{
				runLength = Int32.MaxValue;
				return result;
			}
			if (value[position] == ':')
			{
				position++;
				value.n22E2(ref position, out runLength);
			}
			else
			{
				runLength = 1;
			}
			if (value.n22D6(';', ref position))
			{
				return result;
			}
			else
			{
				throw new Exception("Incorrect data format");
			}
		}

		/// <summary>
		/// Uses the same run format, but the value is a font id in braces. "{f1}:5;" returns
		/// fonts["f1"] with runLength 5. The id runs from the first '{' at or after position to the
		/// next '}', so any text before the brace is skipped, and the font must already be
		/// registered.
		/// </summary>
		Dalronia.Fonts.Font ReadFontRun(FormatTemplate value, ref int position, out int runLength)
		{
			int start = value.IndexOf('{', position) + 1;
			int end = value.IndexOf('}', start);
			int length = end - start;
			FormatTemplate name = value.Substring(start, length);
			Dalronia.Fonts.Font fontDef = fonts[name.ToString()];
			position = end + 1;
			if (position == value.Length)
			{
				runLength = Int32.MaxValue;
				return fontDef;
			}
			if (value[position] == ':')
			{
				position++;
				value.n22E2(ref position, out runLength);
			}
			else
			{
				runLength = 1;
			}
			if (value.n22D6(';', ref position))
			{
				return fontDef;
			}
			else
			{
				throw new Exception("Incorrect data format");
			}
		}

		/// <summary>
		/// Uses the same run format with a value written as {charCode,mode}; "{65,1}" gives
		/// SideNames.Create(65, (PathCommandKind)1). Both numbers must parse as int or the method
		/// throws, and the comma is searched for from the opening brace.
		/// </summary>
		SideNames ReadGlyphModeRun(FormatTemplate value, ref int position, out int runLength)
		{
			SideNames result;
			int a = value.IndexOf('{', position) + 1;
			int b = value.IndexOf('}', a);
			int charCode, writingMode;
			int c = value.IndexOf(',', a);
			if (int.TryParse(value.Substring(a, c - a).ToString(), out charCode) &&
				int.TryParse(value.Substring(c + 1, b - c - 1).ToString(), out writingMode))
			{
				result = SideNames.Create(charCode, (PathCommandKind)writingMode);
			}
			else
			{
				throw new Exception("Incorrect data format");
			}
			position = b + 1;
			if (position == value.Length)
			{
				runLength = Int32.MaxValue;
				return result;
			}
			if (value[position] == ':')
			{
				position++;
				value.n22E2(ref position, out runLength);
			}
			else
			{
				runLength = 1;
			}
			if (value.n22D6(';', ref position))
			{
				return result;
			}
			else
			{
				throw new Exception("Incorrect data format");
			}
		}

		/// <summary>
		/// Any nonzero number counts as true, so path flags are normally written as 0 or 1.
		/// </summary>
		bool ReadBool(FormatTemplate value, ref int position)
		{
			return (ReadDouble(value, ref position) != 0);
		}

		/// <summary>
		/// Skips spaces and commas before the number, so path numbers may be separated by either.
		/// Throws "Incorrect path data" when n22CA cannot read a number at the resulting position.
		/// </summary>
		Double ReadDouble(FormatTemplate value, ref int position)
		{
			while (value[position] == ' ' || value[position] == ',') { position++; }
			Double result;
			if (!value.n22CA(ref position, out result))
			{
				throw new Exception("Incorrect path data");
			}
			return result;
		}

        /// <summary>
        /// Turns a compact path string of one-letter commands, each followed by its numbers, into a
        /// ClipPath. point tracks the current point so that H, V and A can reuse the coordinate
        /// they leave unchanged or start from; Z resets both the path and point to a new PointD.
        /// Characters that match no case are consumed and ignored.
        /// </summary>
        ClipPath<Double> ParsePathData(FormatTemplate pathData)
		{
			int size = 0;
			ClipPath<Double> path = new ClipPath<Double>();
			PointD point = new PointD();
			// The loop runs while n22CB returns true for the current position. Each pass consumes
			// the command letter and then exactly the numbers its case reads.
			while (pathData.n22CB(ref size))
			{
				char ch = pathData[size++];
				switch (ch)
				{
					case 'M':
						path.SetOrigin(point.X = ReadDouble(pathData, ref size),
							point.Y = ReadDouble(pathData, ref size));
						break;
					// C# evaluates arguments left to right, so the six numbers are consumed in the
					// order written and the last two become the new current point.
					case 'C':
						path.SetLastPoint(
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size),
							point.X = ReadDouble(pathData, ref size),
							point.Y = ReadDouble(pathData, ref size));
						break;
					case 'Q':
						path.QuadraticCurveTo(
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size),
							point.X = ReadDouble(pathData, ref size),
							point.Y = ReadDouble(pathData, ref size)
							);
						break;
					case 'Z':
						path.ResetToOrigin();
						point = new PointD();
						break;
					// F carries one number, which is read only to move past it before the path is
					// closed.
					case 'F':
						ReadDouble(pathData, ref size);
						path.ClosePath();
						break;
					case 'L':
						path.MoveTo(point.X = ReadDouble(pathData, ref size),
							point.Y = ReadDouble(pathData, ref size));
						break;
					// V changes only Y and H changes only X; the other coordinate comes from
					// point. After "L 10 20", "V 50" passes (10, 50) to MoveTo.
					case 'V':
						path.MoveTo(point.X, point.Y = ReadDouble(pathData, ref size));
						break;
					// The arc starts at the current point and ends at the new one. Because
					// arguments are evaluated left to right, point.X and point.Y are passed as the
					// start before the assignments inside the call replace them.
					case 'A':
						Double xRadius = ReadDouble(pathData, ref size);
						Double yRadius = ReadDouble(pathData, ref size);
						Double rotation = ReadDouble(pathData, ref size);
						bool largeArc = ReadBool(pathData, ref size);
						bool sweep = ReadBool(pathData, ref size);
						Double newX = ReadDouble(pathData, ref size);
						Double newY = ReadDouble(pathData, ref size);
						path.AddSvgArc(point.X, point.Y, point.X = newX, point.Y = newY, xRadius, yRadius, rotation, largeArc, sweep);
						break;
					case 'H':
						path.MoveTo(point.X = ReadDouble(pathData, ref size), point.Y);
						break;
					// R adds a circle from three numbers and leaves point unchanged, as do both
					// rectangle forms below.
					case 'R':
						path.AddCircle(
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size),
							ReadDouble(pathData, ref size)
						);
						break;
					// "EA" reads six numbers and a flag for a rounded rectangle, while E followed
					// by anything else reads four numbers. The character after E is consumed only
					// when it is 'A'.
					case 'E':
						if (pathData[size] == 'A')
						{
							size++;
							path.AddRoundedRectangle(
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadBool(pathData, ref size)
							);
						}
						else
						{
							path.AddRectangle(
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size),
								ReadDouble(pathData, ref size));
						}
						break;
				}
			}
			return path;
		}
		
		/// <summary>
		/// Returns null when the element has no path data, and ReadGroup adds that null to its
		/// items as it is. The local named stroke holds the FillOptions; it stays null when there
		/// is no fill attribute, and fill opacity defaults to 1.
		/// </summary>
		Dalronia.Publisher.Graphics.PathItem ReadPath(Dalronia.Xml.ElementNode pathElement)
		{
			
			Dalronia.Xml.IAttribute data = pathElement.Attributes[schema.PathData];
			if (data == null)
			{
				return null;
			}

			Dalronia.Drawing.Graphics.ClipPath<Double> graphicsPath = ParsePathData((FormatTemplate)data.ToString());
			Dalronia.Publisher.Graphics.StrokeOptions graphicsState = ParseStroke(pathElement);
			Dalronia.Publisher.Graphics.FillOptions stroke = null;
			Dalronia.Xml.IAttribute fillOpacity = pathElement.Attributes[schema.FillOpacity];
			Dalronia.Xml.IAttribute fill = pathElement.Attributes[schema.Fill];
			if (fill != null)
			{
				stroke = new Dalronia.Publisher.Graphics.FillOptions(ParseColor((FormatTemplate)fill.ToString(), fillOpacity == null ? 1 : Utils.ReadDouble(fillOpacity.ToString())));
			}

			return new Dalronia.Publisher.Graphics.PathItem(graphicsPath, stroke, graphicsState);
		}

		/// <summary>
		/// Rebuilds a text run from parallel per-character attributes. unicodes fixes the character
		/// count. Every other attribute is a run-length list (see ReadIntRun) decoded in step with
		/// the characters, and each list gains a value only when a run starts, with the matching
		/// bit set in that element's flags. The result is one TextBuffer over the whole text,
		/// wrapped with fill, stroke, writing mode and transform.
		/// </summary>
		Dalronia.Publisher.Graphics.TextGraphic ReadText(Dalronia.Xml.ElementNode textElement)
		{
			// Without a transform attribute the default Matrix2 is used.
			Dalronia.Drawing.Matrix2 transform = new Dalronia.Drawing.Matrix2();
			string str = GetAttribute(textElement, schema.Transform);
			if (str != null)
			{
				Dalronia.Drawing.Matrix2.TryParse((FormatTemplate)str, out transform);
			}
			PathCommandKind writingMode = PathCommandKind.Horizontal;
			str = GetAttribute(textElement, schema.WritingMode);
			if (str != null)
			{
				writingMode = (PathCommandKind)(Int32.Parse(str));
			}
			// Unlike ReadPath, this always creates a FillOptions; only its FillColor depends on
			// the fill attribute, with opacity defaulting to 1.
			Dalronia.Publisher.Graphics.FillOptions stroke = new Dalronia.Publisher.Graphics.FillOptions();
			Dalronia.Xml.IAttribute fillOpacity = textElement.Attributes[schema.FillOpacity];
			Dalronia.Xml.IAttribute fill = textElement.Attributes[schema.Fill];
			if (fill != null)
			{
				stroke.FillColor = ParseColor((FormatTemplate)fill.ToString(), fillOpacity == null ? 1 : Utils.ReadDouble(fillOpacity.ToString()));
			}

			Dalronia.Publisher.Graphics.StrokeOptions graphicsState = ParseStroke(textElement);
			FormatTemplate unicodes = (FormatTemplate)GetAttribute(textElement, schema.Unicodes);
			FormatTemplate glyphs = (FormatTemplate)GetAttribute(textElement, schema.Glyphs);
			FormatTemplate fontData = (FormatTemplate)GetAttribute(textElement, schema.TextFont);
			FormatTemplate emData = (FormatTemplate)GetAttribute(textElement, schema.Em);
			FormatTemplate riseData = (FormatTemplate)GetAttribute(textElement, schema.Rise);
			FormatTemplate kerningData = (FormatTemplate)GetAttribute(textElement, schema.Kerning);
			FormatTemplate wordSpacingData = (FormatTemplate)GetAttribute(textElement, schema.WordSpacing);
			FormatTemplate charSpacingData = (FormatTemplate)GetAttribute(textElement, schema.CharSpacing);
			FormatTemplate bidiData = (FormatTemplate)GetAttribute(textElement, schema.BidiLevel);
			FormatTemplate scalingData = (FormatTemplate)GetAttribute(textElement, schema.HorizontalScaling);
			FormatTemplate glyphModeData = (FormatTemplate)GetAttribute(textElement, schema.GlyphMode);

			// unicodes must be present, since its length sets how many elements are built.
			int count = unicodes.Length;
			// Each attribute has a position in its string and a count of characters left in its
			// current run. Starting every count at 0 forces a read at the first character.
			int glyphRun = 0, glyphPos = 0;
			int fontRun = 0, fontPos = 0;
			int emRun = 0, emPos = 0;
			int riseRun = 0, risePos = 0;
			int kerningRun = 0, kerningPos = 0;
			int wordRun = 0, wordPos = 0;
			int charRun = 0, charPos = 0;
			int bidiRun = 0, bidiPos = 0;
			int modeRun = 0, modePos = 0;
			int scalingRun = 0, scalingPos = 0;
			
			Dalronia.Collections.GrowableList<double> fontSizes = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<double> kernings = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<double> rises = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<double> charSpacings = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<double> wordSpacings = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<SideNames> glyphModes = new Dalronia.Collections.GrowableList<SideNames>();
			Dalronia.Collections.GrowableList<double> scalings = new Dalronia.Collections.GrowableList<double>();
			Dalronia.Collections.GrowableList<int> bidiLevels = new Dalronia.Collections.GrowableList<int>();

			// An absent attribute gets one default entry and a run of count, so it is never read:
			// before character i its counter is count - i, which stays above 0 until the loop
			// ends. Font and em have no such branch and are always read at the first character.
			if (FormatTemplate.IsNullOrEmpty(glyphs))
			{
				// Without glyphs every glyph comes from the font encoding. No glyph list is needed
				// because glyphs are stored on each element.
				glyphRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(riseData))
			{
				rises.Add(0);
				riseRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(kerningData))
			{
				kernings.Add(0);
				kerningRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(wordSpacingData))
			{
				wordSpacings.Add(0);
				wordRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(charSpacingData))
			{
				charSpacings.Add(0);
				charRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(glyphModeData))
			{
				glyphModes.Add(SideNames.Default);
				modeRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(scalingData))
			{
				scalings.Add(1);
				scalingRun = count;
			}
			if (FormatTemplate.IsNullOrEmpty(bidiData))
			{
				bidiLevels.Add(0);
				bidiRun = count;
			}

			// Bit flags stored on each element, one per attribute list, set when that list gains
			// an entry at this character. The defaults added before the loop set no bit.
			const int FontSizeChanged = 1;
			const int RiseChanged = 2;
			const int KerningChanged = 4;
			const int WordSpacingChanged = 8;
			const int CharSpacingChanged = 16;
			const int BidiLevelChanged = 32;
			const int GlyphModeChanged = 64;
			const int ScalingChanged = 128;
			Dalronia.Collections.GrowableList<Dalronia.Text.TextBuffer.TextElement> elements = new Dalronia.Collections.GrowableList<Dalronia.Text.TextBuffer.TextElement>();
			int glyph = 0;
			Dalronia.Fonts.Font font = null;
			for (int i = 0; i < count; i++)
			{
				int flags = 0;
				int ch = unicodes[i];
				// The font is read before the glyph because the glyph fallback below needs
				// font.Encoding.
				if (fontRun <= 0)
				{
					font = ReadFontRun(fontData, ref fontPos, out fontRun);
				}
				fontRun--;
				// Only the character that starts a glyph run takes the number read from glyphs.
				// The rest of that run, and every character when glyphs is absent, take
				// font.Encoding.n209C(ch). With glyphs starting "12:3;", the first of three
				// characters gets 12 and the next two get n209C results.
				if (glyphRun <= 0)
				{
					glyph = ReadIntRun(glyphs, ref glyphPos, out glyphRun);
				}
				else
				{
					glyph = font.Encoding.n209C(ch);
				}
				glyphRun--;
				if (emRun <= 0)
				{
					flags |= FontSizeChanged;
					fontSizes.Add(ReadDoubleRun(emData, ref emPos, out emRun));
				}
				emRun--;
				if (riseRun <= 0)
				{
					flags |= RiseChanged;
					rises.Add(ReadDoubleRun(riseData, ref risePos, out riseRun));
				}
				riseRun--;
				if (kerningRun <= 0)
				{
					flags |= KerningChanged;
					kernings.Add(ReadDoubleRun(kerningData, ref kerningPos, out kerningRun));
				}
				kerningRun--;
				if (wordRun <= 0)
				{
					flags |= WordSpacingChanged;
					wordSpacings.Add(ReadDoubleRun(wordSpacingData, ref wordPos, out wordRun));
				}
				wordRun--;
				if (charRun <= 0)
				{
					flags |= CharSpacingChanged;
					charSpacings.Add(ReadDoubleRun(charSpacingData, ref charPos, out charRun));
				}
				charRun--;
				if (modeRun <= 0)
				{
					flags |= GlyphModeChanged;
					glyphModes.Add(ReadGlyphModeRun(glyphModeData, ref modePos, out modeRun));
				}
				modeRun--;
				if (scalingRun <= 0)
				{
					flags |= ScalingChanged;
					scalings.Add(ReadDoubleRun(scalingData, ref scalingPos, out scalingRun));
				}
				scalingRun--;
				if (bidiRun <= 0)
				{
					flags |= BidiLevelChanged;
					bidiLevels.Add(ReadIntRun(bidiData, ref bidiPos, out bidiRun));
				}
				bidiRun--;
				
				// Font and glyph go into each element's GlyphLayout; every other attribute sits in
				// the parallel lists handed to TextBuffer.
				elements.Add(new Dalronia.Text.TextBuffer.TextElement(ch, new Dalronia.Fonts.GlyphLayout(font, glyph), Dalronia.Text.TextFlags.None, flags));
			}

			Dalronia.Text.TextBuffer buffer = new Dalronia.Text.TextBuffer(elements, fontSizes, rises, kernings, wordSpacings, charSpacings, bidiLevels, glyphModes, scalings);
			// The range spans the whole buffer, from its start cursor to its end cursor. The text
			// is always drawn with PenStyle.Fill, with the fill and stroke options combined in one
			// GraphicsState.
			Dalronia.Text.TextRange range = new Dalronia.Text.TextRange(buffer.CreateStartCursor(), buffer.CreateEndCursor());
			return new Dalronia.Publisher.Graphics.TextGraphic(
				range,
				Dalronia.Drawing.PenStyle.Fill,
				new Dalronia.Publisher.Graphics.GraphicsState(stroke, graphicsState), writingMode, transform);
		}

		/// <summary>
		/// Needs a bbox that parses and an image link naming a bitmap loaded by LoadResources;
		/// either failure throws before anything is built. Every draw op linking to the same id
		/// gets the same bitmap object.
		/// </summary>
		Dalronia.Publisher.Graphics.BitmapDrawOp ReadBitmap(Dalronia.Xml.ElementNode imageElement)
		{
			Box bbox = null;
			if (!Box.TryParse((FormatTemplate)GetAttribute(imageElement, schema.BBox), out bbox))
			{
				throw new Exception("Incorrect bitmap bbox");
			}

			string id = GetAttribute(imageElement, schema.ImageLink);
			if (id == null || !bitmaps.ContainsKey(id))
			{
				throw new Exception("Incorrect bitmap id");
			}

			return new Dalronia.Publisher.Graphics.BitmapDrawOp(bitmaps[id], bbox);
		}

		/// <summary>
		/// The form link has its first and last characters stripped before the lookup, as in
		/// AggregateForms, so "{f1}" looks up forms["f1"]. The drawn item reuses that form's
		/// Current. A link shorter than two characters makes Substring throw.
		/// </summary>
		Dalronia.Publisher.Graphics.FormGraphic ReadForm(Dalronia.Xml.ElementNode formElement)
		{
			Box bbox = null;
			if (!Box.TryParse((FormatTemplate)GetAttribute(formElement, schema.BBox), out bbox))
			{
				throw new Exception("Incorrect form bbox");
			}

			string id = GetAttribute(formElement, schema.FormLink);
			if (id == null)
			{
				throw new Exception("Incorrect form id");
			}
			id = id.Substring(1, id.Length - 2);

			return new Dalronia.Publisher.Graphics.FormGraphic(forms[id].Current, bbox);
		}

		/// <summary>
		/// Builds a group and recurses into its child elements, choosing a reader by each child's
		/// n22AB code; children with other codes are skipped. Nested groups come back through this
		/// method, so the nesting depth follows the XML.
		/// </summary>
		Dalronia.Publisher.Graphics.GraphicsGroup ReadGroup(Dalronia.Xml.ElementNode groupElement)
		{
			Dalronia.Publisher.Graphics.GraphicsGroup group = new Dalronia.Publisher.Graphics.GraphicsGroup(new Dalronia.Publisher.Graphics.GraphicsState());
			Dalronia.Drawing.Matrix2 transform = new Dalronia.Drawing.Matrix2();
			string value = GetAttribute(groupElement, schema.Transform);
			if (value != null)
			{
				// The TryParse result is not checked; the group always receives a transform, and
				// it is the default Matrix2 when the attribute is absent.
				Dalronia.Drawing.Matrix2.TryParse((FormatTemplate)value, out transform);
			}
			group.Transform = transform;
			// Each ';'-separated part of the clip attribute is parsed as its own path and added to
			// a new ClipRegion.
			value = GetAttribute(groupElement, schema.ClipRegion);
			if (value != null)
			{
				group.Region = new Dalronia.Drawing.Graphics.ClipRegion();
				string[] clipPaths = value.Split(new char[] { ';' });
				foreach (string clipPath in clipPaths)
				{
					group.Region.Items.Add(ParsePathData((FormatTemplate)clipPath));
				}
			}
			// A mask creates a new form in context.Forms with no bbox and fills it from the listed
			// forms.
			value = GetAttribute(groupElement, schema.Mask);
			if (value != null)
			{
				group.Context = context.Forms.Add((Box)null);
				AggregateForms((FormatTemplate)value, group.Context);
			}
			foreach (Dalronia.Xml.ElementNode child in groupElement.Children)
			{
				switch (child.Name.LocalName.n22AB)
				{
					case 0x0256:
						group.Items.Add(ReadPath(child));
						break;
					case 0x0321:
						group.Items.Add(ReadText(child));
						break;
					case 0x1390:
						group.Items.Add(ReadBitmap(child));
						break;
					case 0x136:
						group.Items.Add(ReadForm(child));
						break;
					case 0x80A:
						group.Items.Add(ReadGroup(child));
						break;
				}
			}
			return group;
		}
		
		/// <summary>
		/// Selects the layer named by the z-index attribute in currentForm and sets its root group.
		/// LoadResources passes useExisting true, which takes an entry already in
		/// currentForm.Elements; LoadPages passes false, which calls SwapCurrent(id). The layer
		/// must have exactly one child, and that child is read as the root group.
		/// </summary>
		void ReadLayer(Dalronia.Xml.ElementNode layer, bool useExisting)
		{
			IResourceSet id;
			if (!IResourceSet.TryParse((FormatTemplate)layer.Attributes[schema.ZIndex].ToString(), out id))
			{
				throw new Exception("Incorrect z-index");
			}
			if (useExisting)
			{
				currentForm.Current = currentForm.Elements[id];
			}
			else
			{
				currentForm.SwapCurrent(id);
			}
			if (layer.Children.Count != 1)
			{
				throw new Exception("Incorrect root group");
			}
			currentForm.Current.n22C7 = ReadGroup((Dalronia.Xml.ElementNode)layer.Children[0]);
		}
		
		/// <summary>
		/// Set by LoadResources and used to build the FontFileInfo objects in LoadFont.
		/// </summary>
		Dalronia.IO.FileProvider fileProvider;
		/// <summary>
		/// Maps every font this object has created to the file uri it came from, or to null when it
		/// was built from embedded data. Clear does not empty it, so loaded fonts are reused across
		/// loads.
		/// </summary>
		Dictionary<Dalronia.Fonts.Font, string> fontAbsolutePathsLoaded = new Dictionary<Dalronia.Fonts.Font, string>();

	    /// <summary>
	    /// Number of leading bytes compared when deciding whether new font data matches a font
	    /// already loaded.
	    /// </summary>
	    const int SignatureLength = 1024;
	    
		/// <summary>
		/// Registers fonts[id] for a font given as embedded base64 data or as a uri, reusing a
		/// loaded font when it can. It first matches the uri against known file paths. Next it
		/// compares the byte length and the first SignatureLength bytes with each loaded font's
		/// Source2. Only when both fail does it create a new font, so several ids can map to the
		/// same Font object.
		/// </summary>
		void LoadFont(string fontData, string uri, string id)
		{
            // 1) try to find font by file path
            Dalronia.Fonts.Font font = null;
            FontFileInfo fontFile = null;
            if (uri != null)
            {
                foreach (var item in fontAbsolutePathsLoaded)
                {
                    if (item.Value == uri)
                    {
                        font = item.Key;
                        break;
                    }
                }

                // Built before the early return so that step 2 can read its header and step 3 can
                // create a file font from it.
                fontFile = new FontFileInfo(fileProvider, uri, true, null);
            }
            // 1) If such font is loaded already, just return
            if (font != null)
            {
                fonts[id] = font;
                return;
            }
            {
                {
                    // 2) If no, try to find font by signature and content
                    long size;
                    byte[] buff;
                    // Embedded data is decoded in full and its length is the size. For a file only
                    // the first SignatureLength bytes are read, and the size comes from FileInfo
                    // on uri, so uri is used here as a local file path.
                    if (fontData != null)
                    {
                        buff = Convert.FromBase64String(fontData);
                        size = buff.Length;
                    }
                    else
                    {
                        buff = new byte[SignatureLength];
                        fontFile.OpenRead().Read(buff, 0, SignatureLength);
                        size = (new FileInfo(uri)).Length;
                    }
                    foreach (var loaded in fontAbsolutePathsLoaded.Keys)
                    {
                        // The length check filters candidates cheaply; only fonts of equal size
                        // have their headers read and compared byte by byte, and the first match
                        // wins.
                        if (loaded.Source2.Length == size)
                        {
                            {
                                Stream stream = loaded.Source2.OpenRead();
                                var buff2 = new byte[SignatureLength];
                                stream.Read(buff2, 0, SignatureLength);
                                bool isEqual = true;
                                for (int i = 0; isEqual && i < SignatureLength; i++)
                                {
                                    if (buff[i] != buff2[i])
                                    {
                                        isEqual = false;
                                    }
                                }
                                if (isEqual)
                                {
                                    font = loaded;
                                    break;
                                }
                            }
                        }
                    }

                    if (font != null)
                    {
                        fonts[id] = font;
                        return;
                    }
                    else
                    {
                        // 3) If not, create new one, and register
                        {
                            // A file font is registered with its uri so that step 1 finds it next
                            // time. An embedded font is registered with null, so only the
                            // signature check in step 2 can match it again.
                            if (fontData == null)
                            {
                                font = Dalronia.Fonts.Font.Create(fontFile);
                                fontAbsolutePathsLoaded.Add(font, uri);
                            }
                            else
                            {
                                // The decoded bytes are copied into a memory stream, rewound, and
                                // handed to the FontFileInfo as its source together with the uri,
                                // which may be null.
                                var memoryStream = new System.IO.MemoryStream();
                                memoryStream.Write(buff, 0, buff.Length);
                                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                                font = Dalronia.Fonts.Font.Create(new FontFileInfo(fileProvider, uri, true, memoryStream));
                                fontAbsolutePathsLoaded.Add(font, null);
                            }
                            fonts[id] = font;
                        }
                    }
                }
            }
		}
		
		/// <summary>
		/// Walks the resource list once, in document order. Each element's n22AB code selects
		/// whether it loads a font, form, image or color resource, and the result is stored under
		/// the element's id, replacing any earlier entry with that id. Because references are
		/// resolved by id while each resource is parsed, a resource must come after any font, form
		/// or color it refers to.
		/// </summary>
		public void LoadResources(Dalronia.Xml.ElementNode resources, Dalronia.Publisher.Rendering.PublishingContext context, Dalronia.IO.FileProvider fileProvider)
		{
			this.fileProvider = fileProvider;
			this.context = context;
			foreach (Dalronia.Xml.ElementNode resource in resources.Children)
			{
				// Every resource needs an id attribute.
				Dalronia.Xml.IAttribute idAttribute = resource.Attributes[schema.Id];
				string id = idAttribute.ToString();
				string uri = null;
				string data = null;

				switch (resource.Name.LocalName.n22AB)
				{
					// Font: a uri, embedded data from the first child, or both; at least one is
					// required, and LoadFont decides which to use.
					case 289:
						uri = GetAttribute(resource, schema.Uri);
						GetAttribute(resource, schema.FontName);
						if (resource.Children.Count > 0)
						{
							data = ((Dalronia.Xml.XmlAttribute2)resource.Children[0]).n01A9;
						}
						if (data == null && uri == null)
						{
							throw new Exception("Incorrect font");
						}
						LoadFont(data, uri, id);
						break;
					case 310:
						// Form: currentForm is saved and replaced by a new form so that ReadLayer
						// writes into it. Each child is a layer read with useExisting true, and
						// the previous currentForm is then restored so that a page being read is
						// left untouched.
						Dalronia.Publisher.Rendering.GraphicsContext beforeForm = currentForm;
						Box formBBox;
						Box.TryParse((FormatTemplate)GetAttribute(resource, schema.BBox), out formBBox);
						currentForm = context.Forms.Add(formBBox);
						foreach (Dalronia.Xml.ElementNode layer in resource.Children)
						{
							ReadLayer(layer, true);
						}
						forms[id] = currentForm;
						currentForm = beforeForm;
						break;
					// Image: an ImageSource built from the uri alone, or from the decoded base64
					// data in a rewound memory stream with the uri passed along.
					case 360:
						GetAttribute(resource, schema.ElementType);
						uri = GetAttribute(resource, schema.Uri);
						if (resource.Children.Count > 0)
						{
							data = ((Dalronia.Xml.XmlAttribute2)resource.Children[0]).n01A9;
						}
						if (data == null && uri == null)
						{
							throw new Exception("Incorrect image");
						}
                        Dalronia.Drawing.IDrawingSurface bitmap;

						if (data == null)
						{
							bitmap = new Dalronia.Drawing.Graphics.ImageSource(uri);
						}
						else
						{
							MemoryStream ms = new MemoryStream();
							byte[] buff = Convert.FromBase64String(data);
							ms.Write(buff, 0, buff.Length);
							ms.Seek(0, System.IO.SeekOrigin.Begin);
							bitmap = new Dalronia.Drawing.Graphics.ImageSource(ms, uri);
						}
						bitmaps[id] = bitmap;
						break;
					// The next three cases build color spaces from white point, black point and
					// further numeric attributes, all of which must be present; this first case
					// reads gamma as a single number, the other two as arrays.
					case 5010:
						Dalronia.Drawing.Colors.RgbColor rgb = new Dalronia.Drawing.Colors.RgbColor(
							Utils.ParseDoubleArray(resource.Attributes[schema.WhitePoint].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.BlackPoint].ToString()),
							Utils.ReadDouble(resource.Attributes[schema.Gamma].ToString())
							);
						colors[id] = rgb;
						break;
					case 5011:
						Dalronia.Drawing.Colors.CalRgbColorSpace calRgb = new Dalronia.Drawing.Colors.CalRgbColorSpace(
							Utils.ParseDoubleArray(resource.Attributes[schema.WhitePoint].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.BlackPoint].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.Gamma].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.Matrix].ToString())
							);
						colors[id] = calRgb;
						break;
					case 5014:
						Dalronia.Drawing.Colors.GrayColor gray = new Dalronia.Drawing.Colors.GrayColor(
							Utils.ParseDoubleArray(resource.Attributes[schema.WhitePoint].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.BlackPoint].ToString()),
							Utils.ParseDoubleArray(resource.Attributes[schema.Range].ToString())
							);
						colors[id] = gray;
						break;
					// Tile pattern: the cell is a new GraphicsContext that AggregateForms fills
					// from the forms named in the pattern cell attribute; it is then tiled using
					// the given bbox, mode and matrix.
					case 600:
						Dalronia.Drawing.Matrix2 tileMatrix;
						Dalronia.Drawing.Matrix2.TryParse((FormatTemplate)GetAttribute(resource, schema.Transform), out tileMatrix);
						Dalronia.Drawing.Colors.TileBrushColor.TileMode tileMode = Utils.ParseTileMode(GetAttribute(resource, schema.TileMode));
						Box bbox;
						Box.TryParse((FormatTemplate)GetAttribute(resource, schema.BBox), out bbox);
						Dalronia.Publisher.Rendering.GraphicsContext cell = new Dalronia.Publisher.Rendering.GraphicsContext(context);
						AggregateForms((FormatTemplate)GetAttribute(resource, schema.PatternCell), cell);
						Dalronia.Drawing.Colors.TileBrushColor tileBrush = new Dalronia.Drawing.Colors.TileBrushColor(
							cell,
							bbox,
							tileMode,
							tileMatrix
							);
						colors[id] = tileBrush;
						break;
					// Gradient: the start and end points come from two attributes parsed by
					// ParseGradientPoint, and the stops from a ';'-separated list.
					case 5015:
						Dalronia.Drawing.Matrix2 gradientMatrix;
						Dalronia.Drawing.Matrix2.TryParse((FormatTemplate)GetAttribute(resource, schema.Transform), out gradientMatrix);
						Dalronia.Drawing.Colors.ColorGradient.WrapMode2 spread = Utils.ParseSpreadMethod(GetAttribute(resource, schema.SpreadMode));
						Utils.ParseBool(GetAttribute(resource, schema.IsRadial));
						Dalronia.Drawing.Colors.GradientPoint startPoint = ParseGradientPoint((FormatTemplate)GetAttribute(resource, schema.ComponentA));
						Dalronia.Drawing.Colors.GradientPoint endPoint = ParseGradientPoint((FormatTemplate)GetAttribute(resource, schema.ComponentB));
						// Each stop is an offset followed by two colors separated by single
						// spaces, each parsed with opacity 1. "0.5 {cs1}(1,0,0) {cs1}(0,0,1)"
						// gives offset 0.5 and two colors in colors["cs1"], so a color inside a
						// stop must not contain spaces.
						string[] stopList = (GetAttribute(resource, schema.Stops)).Split(new char[] { ';' });
						List<Dalronia.Drawing.Colors.ColorStop> stops = new List<Dalronia.Drawing.Colors.ColorStop>();
						foreach (string stopText in stopList)
						{
							FormatTemplate stop = (FormatTemplate)stopText;
							int position = 0;
							Double offset;
							stop.n22CA(ref position, out offset);
							stop.n22CB(ref position);
							string[] stopColors = stop.Substring(position, stop.Length - position).ToString().Split(new char[] { ' ' });
							stops.Add(
								new Dalronia.Drawing.Colors.ColorStop(
								offset,
								ParseColor((FormatTemplate)stopColors[0], 1),
								ParseColor((FormatTemplate)stopColors[1], 1)
								)
							);
						}
						Dalronia.Drawing.Colors.GradientBrush gradient = new Dalronia.Drawing.Colors.GradientBrush(
							startPoint,
							endPoint,
							spread,
							stops,
							gradientMatrix);
						colors[id] = gradient;
						break;
				}
			}
		}

		/// <summary>
		/// Reads the page layers into the given context, which becomes currentForm. If several
		/// children carry the page code, the last one is used; if none does, the method returns
		/// having only set currentForm. Each layer is placed with SwapCurrent instead of being
		/// looked up.
		/// </summary>
		public void LoadPages(Dalronia.Xml.ElementNode document, Dalronia.Publisher.Rendering.GraphicsContext currentForm)
		{
			this.currentForm = currentForm;
			Dalronia.Xml.ElementNode pageNode = null;
			foreach (Dalronia.Xml.ElementNode child in document.Children)
			{
				if (child.Name.LocalName.n22AB == 0x138f)
				{
					pageNode = child;
				}
			}
			if (pageNode == null)
			{
				return;
			}
			foreach (Dalronia.Xml.ElementNode layer in pageNode.Children)
			{
				ReadLayer(layer, false);
			}
		}
	
		/// <summary>
		/// Empties the id tables so that ids from one document cannot resolve in the next; the font
		/// path cache and currentForm are left as they are.
		/// </summary>
		public void Clear()
		{
            colors.Clear();
            fonts.Clear();
            forms.Clear();
            bitmaps.Clear();
		}
	}
}
