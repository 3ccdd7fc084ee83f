/*
 * Reads and evaluates the shape value tokens in chart geometry strings: plain numbers, '#n' adjust
 * references, '@n' references and named keywords such as width or topleft. ParseValue,
 * ParseSimpleValue and ParsePointPair walk a CompositeFormat from a shared ref index and return a
 * NumberAttribute, a ShapeValueAttribute or a PointAttribute, or null. A parsed
 * ShapeValueAttribute holds a kind constant and an index. GetLength later hands it to the
 * ChartElement of a ShapeRenderer evaluator to get its value.
 */
namespace Dalronia.Charting.Attributes {
	using System.CodeDom.Compiler;
	using  System;
	using  Dalronia.Drawing.Graphics;
	using  Dalronia.Drawing;
	using  Dalronia.Xml;
	using  Dalronia.Xml.Attributes;
	using  Dalronia.Charting2;
	using  System.Text;
	
	internal class ShapeValueAttribute : Dalronia.Xml.Attributes.LengthAttribute {
		/// <summary>
		/// Kind codes stored in kind; ToString maps each back to its token text, and the static
		/// tables map keyword text to these values.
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
		public const int TopLeft = 18;
		public const int Center = 19;
		public const int BottomRight = 20;
		/// <summary>
		/// Keyword text to kind for single values; "linedrawn" is an alias of "hasstroke", so it
		/// prints back as "hasstroke".
		/// </summary>
		private static readonly Dalronia.Collections.TagTable keywords;
		/// <summary>
		/// Keyword text to kind for point values only; ParseValue never consults it, so "center" is
		/// recognised only inside ParsePointPair.
		/// </summary>
		private static readonly Dalronia.Collections.TagTable pointKeywords;
		/// <summary>
		/// For Adjust and Reference, the number written after '#' or '@'; for keywords, 0 or 1 when
		/// parsed as the first or second coordinate of a point, otherwise 0.
		/// </summary>
		internal readonly int index;
		internal readonly int kind;

		public ShapeValueAttribute() {
		}

		static ShapeValueAttribute() {
			keywords = new Dalronia.Collections.TagTable(Center, false);
			keywords.n3378("width", Width);
			keywords.n3378("height", Height);
			keywords.n3378("xcenter", XCenter);
			keywords.n3378("ycenter", YCenter);
			keywords.n3378("xlimo", XLimo);
			keywords.n3378("ylimo", YLimo);
            keywords.n3378("hasstroke", 8);
            keywords.n3378("linedrawn", 8);
            keywords.n3378("hasfill", 7);
            keywords.n3378("pixellinewidth", PixelLineWidth);
            keywords.n3378("pixelwidth", PixelWidth);
            keywords.n3378("pixelheight", PixelHeight);
            keywords.n3378("emuwidth", 4);
            keywords.n3378("emuheight", 2);
            keywords.n3378("emuwidth2", 5);
            keywords.n3378("emuheight2", 3);
			pointKeywords = new Dalronia.Collections.TagTable(3, false);
            pointKeywords.n3378("topleft", TopLeft);
            pointKeywords.n3378("center", Center);
            pointKeywords.n3378("bottomright", BottomRight);
		}

		private ShapeValueAttribute(int kind, int index) {
			this.kind = kind;
			this.index = index;
		}

		public override double GetLength(Dalronia.Xml.Attributes.AttributeKind unit, Dalronia.Xml.Attributes.IAttributeEvaluator evaluator, object context) {
			// Requires the evaluator to be a ShapeRenderer whose Element is set; a null Element
			// throws InvalidOperationException.
			ChartElement element = (evaluator as ShapeRenderer).Element;
			if (element == null) {
				throw new System.InvalidOperationException();
			}

			// The element yields a unitless number, which is multiplied by the evaluator's factor
			// from None to the requested unit; an element value of 5 and a factor of 2 give 10.
			double x = element.Evaluate(this, Dalronia.Xml.Attributes.AttributeKind.None, evaluator, context) * evaluator.GetScaledValue(Dalronia.Xml.Attributes.AttributeKind.None, unit, context);
			return x;
		}

		public override double GetLengthWithUnit(out Dalronia.Xml.Attributes.AttributeKind unit, Dalronia.Xml.Attributes.IAttributeEvaluator evaluator, object context) {
			// Always reports None, so the scaling inside GetLength is from None to None.
			unit = Dalronia.Xml.Attributes.AttributeKind.None;
			return this.GetLength(unit, evaluator, context);
		}

		public override void ToString(TextBuilder builder) {
			// Adjust and Reference print their sign plus the stored index, so kind 6 with index 3
			// prints "@3"; keyword kinds print only the keyword, without the point position held
			// in index.
			switch (this.kind) {
				case 1:
					builder.Append("#");
					builder.Append(this.index);
					break;
				case 6:
					builder.Append("@");
					builder.Append(this.index);
					break;
				case Width:
					builder.Append("width");
					break;
				case Height:
					builder.Append("height");
					break;
				case 14:
					builder.Append("xcenter");
					break;
				case 16:
					builder.Append("ycenter");
					break;
				case 15:
					builder.Append("xlimo");
					break;
				case 17:
					builder.Append("ylimo");
					break;
				case 8:
					builder.Append("hasstroke");
					break;
				case 7:
					builder.Append("hasfill");
					break;
				case 11:
					builder.Append("pixellinewidth");
					break;
				case 12:
					builder.Append("pixelwidth");
					break;
				case 10:
					builder.Append("pixelheight");
					break;
				case 4:
					builder.Append("emuwidth");
					break;
				case 2:
					builder.Append("emuheight");
					break;
				case 5:
					builder.Append("emuwidth2");
					break;
				case 3:
					builder.Append("emuheight2");
					break;
				case 18:
					builder.Append("topleft");
					break;
				case 20:
					builder.Append("bottomright");
					break;
				case 19:
					builder.Append("center");
					break;
				default:
					throw new global::System.NotSupportedException();
			}
		}

		private static Dalronia.Xml.Attributes.LengthAttribute ParseAdjustReference(CompositeFormat value, ref int index) {
			// Accepts '#' followed by a number read by n345D and returns kind Adjust with that
			// number; if no number follows, index steps back onto the '#' so the next parser sees
			// it.
			if (value[index] == '#') {
				index++;
				int number;
				if (value.n345D(ref index, out number)) {
					return new ShapeValueAttribute(1, number);
				}

				index--;
			}

			return null;
		}

		private static Dalronia.Xml.Attributes.LengthAttribute ParseReference(CompositeFormat value, ref int index) {
			if (value[index] == '@') {
				index++;
				int IndexNumber;
				if (value.n345D(ref index, out IndexNumber)) {
					return new ShapeValueAttribute(6, IndexNumber);
				}

				index--;
			}

			return null;
		}

		private static Dalronia.Xml.Attributes.LengthAttribute ParseKeyword(CompositeFormat value, ref int index, Dalronia.Collections.TagTable table, int position) {
			int length;
			// Takes the run whose length n3449 reports at index and looks it up in the given
			// table; index moves past the run even when the lookup fails.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.ToString(index, length = value.n3449(index)));
			if (sb != null) {
				index = index + length;
				Tag tag = table.n3384(sb, 0, sb.Length);
				if (tag != null) {
					// The found tag's n342A becomes the kind, and position becomes the stored
					// index.
					return new ShapeValueAttribute(tag.n342A, position);
				}
			}

			return null;
		}

		internal static Dalronia.Xml.Attributes.LengthAttribute ParseValue(CompositeFormat value, ref int index) {
			// Tries, in order, a number, a '#' adjust reference, an '@' reference and a keyword;
			// the first match wins.
			value.n3448(ref index);
			double angle;
			if (value.n3447(ref index, out angle)) {
				return new Dalronia.Xml.Attributes.NumberAttribute(angle);
			}

			Dalronia.Xml.Attributes.LengthAttribute s9;
			if ((s9 = ParseAdjustReference(value, ref index)) != null) {
				return s9;
			}

			if ((s9 = ParseReference(value, ref index)) != null) {
				return s9;
			}

			if ((s9 = ParseKeyword(value, ref index, ShapeValueAttribute.keywords, 0)) != null) {
				return s9;
			}

			return null;
		}

		internal static Dalronia.Xml.Attributes.LengthAttribute ParseSimpleValue(CompositeFormat value, ref int index) {
			// Accepts only a number or an '@' reference, the argument form that VML path commands
			// read.
			value.n3448(ref index);
			double angle;
			if (value.n3447(ref index, out angle)) {
				return new Dalronia.Xml.Attributes.NumberAttribute(angle);
			}

			Dalronia.Xml.Attributes.LengthAttribute s9;
			if ((s9 = ParseReference(value, ref index)) != null) {
				return s9;
			}

			return null;
		}

		private static Dalronia.Xml.Attributes.LengthAttribute ParsePointValue(CompositeFormat value, ref int index, int position) {
			// Like ParseValue, but keywords come from pointKeywords and position records the
			// coordinate slot.
			value.n3448(ref index);
			double angle;
			if (value.n3447(ref index, out angle)) {
				return new Dalronia.Xml.Attributes.NumberAttribute(angle);
			}

			Dalronia.Xml.Attributes.LengthAttribute s9;
			if ((s9 = ParseAdjustReference(value, ref index)) != null) {
				return s9;
			}

			if ((s9 = ParseReference(value, ref index)) != null) {
				return s9;
			}

			if ((s9 = ParseKeyword(value, ref index, ShapeValueAttribute.pointKeywords, position)) != null) {
				return s9;
			}

			return null;
		}

		internal static PointAttribute ParsePointPair(CompositeFormat value, ref int index) {
			int startIndex = index;
			Dalronia.Xml.Attributes.LengthAttribute s9;
			s9 = ParsePointValue(value, ref index, 0);
			if (s9 != null) {
				Dalronia.Xml.Attributes.LengthAttribute s9Copy = null;
				// The second coordinate is read only when n3C5D reports a comma, and it is parsed
				// with position 1.
				if (value.n3C5D(',', ref index)) {
					s9Copy = ParsePointValue(value, ref index, 1);
				}

				// A lone keyword stands for both coordinates, so "center" yields (center, 0) and
				// (center, 1); a lone number gets no copy, so the pair fails and index is
				// restored.
				if (s9Copy == null) {
					ShapeValueAttribute shapeValue = s9 as ShapeValueAttribute;
					if (shapeValue != null) {
						s9Copy = new ShapeValueAttribute(shapeValue.kind, 1);
					}
				}

				if (s9Copy != null) {
					return new PointAttribute(s9, s9Copy);
				}
			}

			index = startIndex;
			return null;
		}
	}
}
