/*
 * Parses VML path strings into a flat list of segments and writes them back as text. Each one- or
 * two-letter command becomes a segment carrying its first operand. Further operands follow as
 * segments with command None, while flag commands take no operand and store null. An empty operand
 * slot between commas becomes zero. Any malformed command makes Parse return null and restore the
 * position, so ReadPath falls back to attribute validation.
 */
using System;
using System.Collections;
using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.XML;
using Dalronia.Core;
using Dalronia.XML.Shapes;
using Dalronia.XML.Vml.Drawing;

namespace Dalronia.XML.Shapes {
internal class PathData2 : IXmlValue {
		/// <summary>
		/// Indexes count operands, not commands: a command's first operand carries the command,
		/// each later operand is its own None segment, and flag commands hold a null value.
		/// </summary>
		internal System.Collections.ArrayList segments;

		public PathData2(System.Collections.ICollection path)
		 {
			segments = new System.Collections.ArrayList(path);
		}

		public int Type {
			get {
				return -7;
			}
		}

		/// <summary>
		/// For m10,20, index 0 resolves to 10 and index 1 to 20. Flag segments have no value and
		/// give NaN; values resolve with unit None and the caller's context.
		/// </summary>
		public double GetValue(int index, ILengthContext context)
		 {
			if (segments[index] == null || ((PathSegment2)(segments[index])).Value == null) {
				return double.NaN;
			}
			return ((PathSegment2)(segments[index])).Value.GetLength(LengthUnit.None, context);
		}

		/// <summary>
		/// Operand segments after a command's first report None, so the start of a command is found
		/// by scanning for non-None entries.
		/// </summary>
		public PathCommand GetCommand(int index)
		 {
			if (segments[index] == null) {
				return PathCommand.None;
			}
			return ((PathSegment2)(segments[index])).Command;
		}

		private static void ReadPath(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			int position = 0;

			PathData2 path = Parse(source.AttributeValue, node, ref position);
			if (path != null) {
				node.Attributes.Add(source.CurrentAttributeTag, path);
				return;
			}

			ElementInfo.ValidateAttribute(source, element, node);
		}

		/// <summary>
		/// Walks the text command by command. The first malformed command resets position to its
		/// starting value and returns null, so no partial path is kept.
		/// </summary>
		private static PathData2 Parse(TextSlice text, IXmlNode node, ref int position)
		 {
			bool failed = false;
			bool bIgnoreComma = false;
			int start = position;
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			text.SkipWhitespace(ref position);

			while (position < text.Length) {
				ILengthValue value;
				// Only letters start commands. A number or comma where a command is expected
				// yields None and fails in the default case, so m0,0 10,10 is rejected because
				// moveto takes exactly one pair.
				PathCommand command = ParseValueType(text, ref position);

				text.SkipWhitespace ( ref position );

				switch (command) {
				// Moveto takes exactly two operands. An empty first slot before a comma becomes 0,
				// and an empty second slot becomes 0 when a comma or letter follows. So m,5 reads
				// as 0,5 and m5x as 5,0 followed by a close.
				case PathCommand.MoveTo:
					if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
						list.Add(new PathSegment2(value, command));
					} else if (text[position] == ',') {
						list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), command));
					} else {
						failed = true;
						break;
					}
					text.SkipOptionalChar(',', ref position);

					if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
						list.Add(new PathSegment2(value, PathCommand.None));
					} else if (text[position] == ',' || Char.IsLetter(text[position])) {
						list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
					} else {
						failed = true;
					}
					break;
				case PathCommand.LineTo:
				case PathCommand.Translate:
				case PathCommand.RelativeLineTo:
				case PathCommand.QuadraticX:
				case PathCommand.QuadraticY:
					// These read repeated pairs through ParseGroups, which returns true on
					// malformed text.
					failed = ParseGroups(text, ref position, list, command, 2);
					break;
				// Quadratic Bezier needs one pair, then reads further pairs while operands
				// continue. After the required pair, a letter ends the run only once an extra pair
				// has been read, because bIgnoreComma is still false on the first pass.
				case PathCommand.QuadraticBezier:
					if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
						list.Add(new PathSegment2(value, command));
					} else if (text[position] == ',') {
						list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), command));
					} else {
						failed = true;
						break;
					}
					text.SkipOptionalChar(',', ref position);

					if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
						list.Add(new PathSegment2(value, PathCommand.None));
					} else if (text[position] == ',') {
						list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
					} else {
						failed = true;
						break;
					}

					while (position < text.Length) {
						if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
							list.Add(new PathSegment2(value, PathCommand.None));
						} else if (text[position] == ',') {
							list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
						} else {
							if (!(Char.IsLetter(text[position]) && bIgnoreComma)) {
								failed = true;
							}
							break;
						}
						text.SkipOptionalChar(',', ref position);

						if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
							list.Add(new PathSegment2(value, PathCommand.None));
						} else if (text[position] == ',' || Char.IsLetter(text[position])) {
							list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
						} else {
							failed = true;
						}
						text.SkipOptionalChar(',', ref position);

						bIgnoreComma = true;
					}
					break;
				case PathCommand.Close:
				case PathCommand.End:
				case PathCommand.NoFill:
				case PathCommand.NoStroke:
				case PathCommand.HandleA:
				case PathCommand.HandleB:
				case PathCommand.HandleC:
				case PathCommand.HandleD:
				case PathCommand.HandleE:
				case PathCommand.HandleF:
				case PathCommand.HandleG:
				case PathCommand.HandleH:
				case PathCommand.HandleI:
					// Flag commands take no operands and store a null value, which GetValue
					// reports as NaN.
					list.Add(new PathSegment2(null, command));
					break;
				// Curve and arc commands read groups of six values; the arc-to family below reads
				// groups of eight.
				case PathCommand.CurveControl:
				case PathCommand.RelativeCurveTo:
				case PathCommand.ArcEllipse:
				case PathCommand.Arc:
					failed = ParseGroups(text, ref position, list, command, 6);
					break;
				case PathCommand.ArcTo:
				case PathCommand.ArcRelative:
				case PathCommand.ClockwiseArc:
				case PathCommand.ClockwiseArcRelative:
					failed = ParseGroups(text, ref position, list, command, 8);
					break;
				// Unknown letters fail the parse, and so does None, which also covers a two-letter
				// prefix with a missing or unknown second letter.
				default:
					failed = true;
					break;
				}

				if (failed) {
					position = start;
					return null;
				} else {
					text.SkipWhitespace(ref position);
					// Reset per command so each quadratic Bezier starts with its first-pass rule.
					bIgnoreComma = false;
				}
			}
			// Empty or whitespace-only text yields an empty path, not null.
			return new PathData2(list);
		}

		/// <summary>Reads repeated groups of <paramref name="count"/> values up to the next command; returns true when the text is malformed.</summary>
		private static bool ParseGroups(TextSlice text, ref int position, System.Collections.ArrayList list, PathCommand command, int count)
		 {
			bool failed = false;
			bool bIgnoreComma = false;

			while (position < text.Length) {
				ILengthValue value;
				// Only the first value of the first group carries the command, because command is
				// set to None after each pass. So l1,2,3,4 gives (1, LineTo), (2, None), (3,
				// None), (4, None).
				if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
					list.Add(new PathSegment2(value, command));
				} else if (text[position] == ',') {
					list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), command));
				} else {
					// A letter may end the run only after one full group; straight after the
					// command it is a failure, so l directly followed by another command is
					// rejected.
					if (Char.IsLetter(text[position]) && bIgnoreComma) {
						return failed;
					}
					return true;
				}
				// Reads the middle count-2 values, then the last one below, giving count values
				// per group. A bad middle value is recorded but reading continues to the end of
				// the group.
				for (int i = 2 ; i < count ; i++) {
					text.SkipOptionalChar(',', ref position);
					if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
						list.Add(new PathSegment2(value, PathCommand.None));
					} else if (text[position] == ',') {
						list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
					} else {
						failed = true;
					}
				}
				text.SkipOptionalChar(',', ref position);

				if ((value = GuideReference.ParseGuideOperand(text, ref position)) != null) {
					list.Add(new PathSegment2(value, PathCommand.None));
				} else if (text[position] == ',' || Char.IsLetter(text[position])) {
					list.Add(new PathSegment2(new UnitLength(0.0, LengthUnit.None), PathCommand.None));
				} else {
					failed = true;
				}
				text.SkipOptionalChar(',', ref position);

				bIgnoreComma = true;
				command = PathCommand.None;
			}
			return failed;
		}

		/// <summary>
		/// Consumes one or two characters and maps them to a command. The first character is
		/// consumed even when it is not recognised.
		/// </summary>
		private static PathCommand ParseValueType(TextSlice text, ref int position)
		 {
			if (position >= text.Length) {
				return PathCommand.None;
			}
			switch (text[position++]) {
			case 'm':
				return PathCommand.MoveTo;
			case 'l':
				return PathCommand.LineTo;
			case 'c':
				return PathCommand.CurveControl;
			case 'x':
				return PathCommand.Close;
			case 'e':
				return PathCommand.End;
			case 't':
				return PathCommand.Translate;
			case 'r':
				return PathCommand.RelativeLineTo;
			case 'v':
				return PathCommand.RelativeCurveTo;
			case 'n':
				if (position >= text.Length) {
					return PathCommand.None;
				}
				switch (text[position++]) {
				case 'f':
					return PathCommand.NoFill;
				case 's':
					return PathCommand.NoStroke;
				}
				return PathCommand.None;
			case 'a':
				if (position >= text.Length) {
					return PathCommand.None;
				}
				switch (text[position++]) {
				case 'e':
					return PathCommand.ArcEllipse;
				case 'l':
					return PathCommand.Arc;
				case 'r':
					return PathCommand.ArcRelative;
				case 't':
					return PathCommand.ArcTo;
				}
				return PathCommand.None;
			case 'w':
				if (position >= text.Length) {
					return PathCommand.None;
				}
				switch (text[position++]) {
				case 'a':
					return PathCommand.ClockwiseArc;
				case 'r':
					return PathCommand.ClockwiseArcRelative;
				}
				return PathCommand.None;
			case 'q':
				if (position >= text.Length) {
					return PathCommand.None;
				}
				switch (text[position++]) {
				case 'x':
					return PathCommand.QuadraticX;
				case 'y':
					return PathCommand.QuadraticY;
				case 'b':
					return PathCommand.QuadraticBezier;
				}
				return PathCommand.None;
			case 'h':
				if (position >= text.Length) {
					return PathCommand.None;
				}
				switch (text[position++]) {
				case 'a':
					return PathCommand.HandleA;
				case 'b':
					return PathCommand.HandleB;
				case 'c':
					return PathCommand.HandleC;
				case 'd':
					return PathCommand.HandleD;
				case 'e':
					return PathCommand.HandleE;
				case 'f':
					return PathCommand.HandleF;
				case 'g':
					return PathCommand.HandleG;
				case 'h':
					return PathCommand.HandleH;
				case 'i':
					return PathCommand.HandleI;
				}
				return PathCommand.None;
			}
			return PathCommand.None;
		}
		/// <summary>
		/// Writes each command's letters, or a comma for None segments, followed by the segment
		/// value's text. Defaulted empty slots are written with their zero value instead of being
		/// left empty.
		/// </summary>
		public override string ToString()
		 {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0 ; i < segments.Count ; i++) {
				switch (((PathSegment2)(segments[i])).Command) {
				case PathCommand.MoveTo:
					sb.Append('m');
					break;
				case PathCommand.LineTo:
					sb.Append('l');
					break;
				case PathCommand.CurveControl:
					sb.Append('c');
					break;
				case PathCommand.Close:
					sb.Append('x');
					break;
				case PathCommand.End:
					sb.Append('e');
					break;
				case PathCommand.Translate:
					sb.Append('t');
					break;
				case PathCommand.RelativeLineTo:
					sb.Append('r');
					break;
				case PathCommand.RelativeCurveTo:
					sb.Append('v');
					break;
				case PathCommand.NoFill:
					sb.Append("nf");
					break;
				case PathCommand.NoStroke:
					sb.Append("ns");
					break;
				case PathCommand.ArcEllipse:
					sb.Append("ae");
					break;
				case PathCommand.Arc:
					sb.Append("al");
					break;
				case PathCommand.ArcTo:
					sb.Append("at");
					break;
				case PathCommand.ArcRelative:
					sb.Append("ar");
					break;
				case PathCommand.ClockwiseArc:
					sb.Append("wa");
					break;
				case PathCommand.ClockwiseArcRelative:
					sb.Append("wr");
					break;
				case PathCommand.QuadraticX:
					sb.Append("qx");
					break;
				case PathCommand.QuadraticY:
					sb.Append("qy");
					break;
				case PathCommand.QuadraticBezier:
					sb.Append("qb");
					break;
				case PathCommand.HandleA:
					sb.Append("ha");
					break;
				case PathCommand.HandleB:
					sb.Append("hb");
					break;
				case PathCommand.HandleC:
					sb.Append("hc");
					break;
				case PathCommand.HandleD:
					sb.Append("hd");
					break;
				case PathCommand.HandleE:
					sb.Append("he");
					break;
				case PathCommand.HandleF:
					sb.Append("hf");
					break;
				case PathCommand.HandleG:
					sb.Append("hg");
					break;
				case PathCommand.HandleH:
					sb.Append("hh");
					break;
				case PathCommand.HandleI:
					sb.Append("hi");
					break;
				case PathCommand.None:
					sb.Append(',');
					break;
				}
				if (((PathSegment2)(segments[i])).Value != null) {
					sb.Append(((PathSegment2)(segments[i])).Value.ToString());
				}
			}
			return sb.ToString();
		}

		public static readonly XmlTreeParser.AttributeParseHandler PathParser = new XmlTreeParser.AttributeParseHandler(ReadPath);
}
}
