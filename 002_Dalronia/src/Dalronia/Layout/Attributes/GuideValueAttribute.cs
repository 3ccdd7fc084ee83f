/*
 * Parses and prints operands of guide formulas: plain numbers, "#n" adjust indexes, "@n"
 * references, named quantities such as width or emuheight, and the anchor words used in coordinate
 * pairs. ParseOperand, ParseOperandNoName and ParsePair share small per-form parsers. Each parser
 * either consumes input and returns a value, or leaves the position where it found it and returns
 * null, so the next form can be tried. Parsed guides are evaluated later, when the SvgRenderer's
 * current element resolves them through GetLength.
 */
using System;
using System.Text;
using Tag = Dalronia.Tag;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using FormatTemplate = Dalronia.Xml.ParseContext;
	public class GuideValueAttribute : NumericAttribute
	{
		/// <summary>
		/// These codes are stored in Kind. The tag ids registered in the tables below reuse them,
		/// so ParseName can use a looked-up tag's Id directly as the Kind.
		/// </summary>
		public const int Adjust = 1;
		public const int EmuHeight = 2;
		public const int EmuHeight2 = 3;
		public const int EmuWidth = 4;
		public const int EmuWidth2 = 5;
		public const int Reference = 6;
		public const int HasFill = 7;
		public const int HasStroke = 8;
		public const int Height = 9;
		public const int PixelHeight = 10;
		public const int PixelLineWidth = 11;
		public const int PixelWidth = 12;
		public const int Width = 13;
		public const int XCenter = 14;
		public const int XLimo = 15;
		public const int YCenter = 16;
		public const int YLimo = 17;
		public const int TopCenter = 18;
		public const int Center = 19;
		public const int BottomRight = 20;
		
		/// <summary>
		/// namedValues serves single operands. anchorNames serves only coordinate pairs, through
		/// ParseCoordinate.
		/// </summary>
		private static readonly TagTable namedValues;
		private static readonly TagTable anchorNames;
		
		internal readonly int Value;
		internal readonly int Kind;
		
		static GuideValueAttribute()
		{
			namedValues = new TagTable(Center, false);
			namedValues.Register("width", Width);
			namedValues.Register("height", Height);
			namedValues.Register("xcenter", XCenter);
			namedValues.Register("ycenter", YCenter);
			namedValues.Register("xlimo", XLimo);
			namedValues.Register("ylimo", YLimo);
			namedValues.Register("hasstroke", HasStroke);
			// "linedrawn" is an alias, so it parses to HasStroke and ToString writes it back as
			// "hasstroke".
			namedValues.Register("linedrawn", HasStroke);
			namedValues.Register("hasfill", HasFill);
			namedValues.Register("pixellinewidth", PixelLineWidth);
			namedValues.Register("pixelwidth", PixelWidth);
			namedValues.Register("pixelheight", PixelHeight);
			namedValues.Register("emuwidth", EmuWidth);
			namedValues.Register("emuheight", EmuHeight);
			namedValues.Register("emuwidth2", EmuWidth2);
			namedValues.Register("emuheight2", EmuHeight2);
			anchorNames = new TagTable(3, false);
			// "topleft" is stored as TopCenter, and ToString maps TopCenter back to "topleft", so
			// the text round-trips.
			anchorNames.Register("topleft", TopCenter);
			anchorNames.Register("center", Center);
			anchorNames.Register("bottomright", BottomRight);
		}
		
		private GuideValueAttribute(int kind, int value)
		{
			this.Kind = kind;
			this.Value = value;
		}

		public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object data)
		{
			// The guide cannot be computed alone: the element being rendered resolves it. Without
			// a current element there is nothing to resolve against, so the call throws.
			var element = (evaluator as SvgRenderer).CurrentElement;
			if (element == null)
			throw new System.InvalidOperationException();

			return element.EvaluateGuide(this, kind, evaluator, data);
		}

		public override double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, object data)
		{
			// Guide values carry no unit of their own, so the reported kind is always None.
			kind = AttributeKind.None;
			return GetLength(kind, evaluator, data);
		}
		
		public override void ToString(TextBuilder builder)
		{
			// Writes the same syntax the parsers read; for example, Kind Adjust with Value 3 gives
			// "#3". Every code from 1 to 20 has a case, so only other Kind values reach the throw.
			switch (Kind)
			{
				case Adjust: builder.Append("#"); builder.Append(Value); break;
				case Reference: builder.Append("@"); builder.Append(Value); break;
				case Width: builder.Append("width"); break;
				case Height: builder.Append("height"); break;
				case XCenter: builder.Append("xcenter"); break;
				case YCenter: builder.Append("ycenter"); break;
				case XLimo: builder.Append("xlimo"); break;
				case YLimo: builder.Append("ylimo"); break;
				case HasStroke: builder.Append("hasstroke"); break;
				case HasFill: builder.Append("hasfill"); break;
				case PixelLineWidth: builder.Append("pixellinewidth"); break;
				case PixelWidth: builder.Append("pixelwidth"); break;
				case PixelHeight: builder.Append("pixelheight"); break;
				case EmuWidth: builder.Append("emuwidth"); break;
				case EmuHeight: builder.Append("emuheight"); break;
				case EmuWidth2: builder.Append("emuwidth2"); break;
				case EmuHeight2: builder.Append("emuheight2"); break;
				case TopCenter: builder.Append("topleft"); break;
				case BottomRight: builder.Append("bottomright"); break;
				case Center: builder.Append("center"); break;
				default: throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Two guide values are equal when they name the same quantity with the same index.
		/// </summary>
		public override bool Equals(NumericAttribute other)
		{
			var guide = other as GuideValueAttribute;
			return guide != null && guide.Kind == Kind && guide.Value == Value;
		}
		
		private static NumericAttribute ParseAdjust(FormatTemplate text, ref int position)
		{
			// After '#', an integer must follow. If none does, the decrement undoes the step past
			// '#', so the caller sees the original position and null.
			if (text[position] == '#')
			{
				++position;
				int value;
				if (text.TryReadInteger(ref position, out value))
				return new GuideValueAttribute(Adjust, value);
				--position;
			}
			return null;
		}
		
		private static NumericAttribute ParseReference(FormatTemplate text, ref int position)
		{
			if (text[position] == '@')
			{
				++position;
				int value;
				if (text.TryReadInteger(ref position, out value))
				return new GuideValueAttribute(Reference, value);
				--position;
			}
			return null;
		}
		
		private static NumericAttribute ParseName(FormatTemplate text, ref int position, TagTable table, int value)
		{
			int length;
			var name = new StringBuilder(text.ToString(position, length = text.GetIdentifierLength(position)));
			if (name != null)
			{
				position += length;
				// The looked-up tag's Id becomes the Kind, and the passed value becomes Value.
				var tag = table.Intern(name, 0, name.Length);
				if (tag != null)
				return new GuideValueAttribute(tag.Id, value);
			}
			return null;
		}
		
		internal static NumericAttribute ParseOperand(FormatTemplate text, ref int position)
		{
			text.SkipWhitespace(ref position);
			double number;
			if (text.TryReadDouble(ref position, out number))
			return new Dalronia.Xml.Attributes.NumberAttribute(number);
			NumericAttribute result;
			if ((result = ParseAdjust(text, ref position)) != null)
			return result;
			if ((result = ParseReference(text, ref position)) != null)
			return result;
			if ((result = ParseName(text, ref position, namedValues, 0)) != null)
			return result;
			return null;
		}
		
		internal static NumericAttribute ParseOperandNoName(FormatTemplate text, ref int position)
		{
			text.SkipWhitespace(ref position);
			double number;
			if (text.TryReadDouble(ref position, out number))
			return new Dalronia.Xml.Attributes.NumberAttribute(number);
			NumericAttribute result;
			if ((result = ParseReference(text, ref position)) != null)
			return result;
			return null;
		}
		
		/// <summary>
		/// Works like ParseOperand, but names are looked up in anchorNames and tagged with value,
		/// which marks the coordinate's place in the pair.
		/// </summary>
		private static NumericAttribute ParseCoordinate(FormatTemplate text, ref int position, int value)
		{
			text.SkipWhitespace(ref position);
			double number;
			if (text.TryReadDouble(ref position, out number))
			return new Dalronia.Xml.Attributes.NumberAttribute(number);
			NumericAttribute result;
			if ((result = ParseAdjust(text, ref position)) != null)
			return result;
			if ((result = ParseReference(text, ref position)) != null)
			return result;
			if ((result = ParseName(text, ref position, anchorNames, value)) != null)
			return result;
			return null;
		}
		
		internal static LengthPair ParsePair(FormatTemplate text, ref int position)
		{
			// The start is saved so that a failed pair leaves the position untouched.
			int start = position;
			NumericAttribute first;
			NumericAttribute second = null;
			first = ParseCoordinate(text, ref position, 0);
			if (first != null)
			{
				// The second coordinate is optional; it is read only after a comma.
				if (text.SkipOptionalSeparator(',', ref position))
				second = ParseCoordinate(text, ref position, 1);
				// A lone guide coordinate supplies its own second half with the same Kind and
				// Value 1. "center" gives (center 0, center 1), and "#3" gives ("#3", "#1"). A
				// lone plain number has no such fallback, so the pair fails.
				if (second == null)
				{
					var guide = first as GuideValueAttribute;
					if (guide != null)
					second = new GuideValueAttribute(guide.Kind, 1);
				}
				if (second != null)
				return new LengthPair(first, second);
			}
			position = start;
			return null;
		}
	} 
}
