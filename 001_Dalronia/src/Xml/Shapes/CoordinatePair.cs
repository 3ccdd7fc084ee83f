/*
 * Holds a two-component coordinate and supplies attribute handlers that parse one pair, a pair of
 * guide operands, or a list of pairs. Each handler parses from the start of the raw attribute
 * value and adds the result under the current attribute tag. On failure it adds nothing and calls
 * ElementInfo.ValidateAttribute instead.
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
internal class CoordinatePair : IXmlValue {
		public readonly ILengthValue X;
		public readonly ILengthValue Y;

		public CoordinatePair(ILengthValue x, ILengthValue y)
		 {
			X = x;
			Y = y;
		}
		/// <summary>
		/// Both getters resolve their component with unit None and a null context.
		/// </summary>
		public double GetXLength()
		 {
			return X.GetLength(LengthUnit.None, null);
		}
		public double GetYLength()
		 {
			return Y.GetLength(LengthUnit.None, null);
		}
		public Dalronia.Core.Point2D ToSize()
		 {
			return new Dalronia.Core.Point2D(GetXLength(), GetYLength());
		}

		/// <summary>
		/// The comma between components is optional. If either component fails, position is
		/// restored to where the call began, so a failed attempt consumes nothing. For 10,20 the
		/// call reads 10, skips the comma, reads 20 and returns the pair.
		/// </summary>
		public static CoordinatePair TryParsePair(TextSlice text, ref int position)
		 {
			int index = position;
			UnitLength x = CssValueParser.ParseUnitValue(text, ref position);
			if (x == null) {
				position = index;
				return null;
			}
			text.SkipOptionalChar(',', ref position);

			UnitLength y = CssValueParser.ParseUnitValue(text, ref position);
			if (y == null) {
				position = index;
				return null;
			}
			return new CoordinatePair(x, y);
		}

		private static void ReadPair(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			int position = 0;
			CoordinatePair pair = TryParsePair(source.AttributeValue, ref position);
			if (pair == null) {
				ElementInfo.ValidateAttribute(source, element, node);
				return;
			}
			node.Attributes.Add(source.CurrentAttributeTag, pair);
		}
		public static readonly XmlTreeParser.AttributeParseHandler PairReader = new XmlTreeParser.AttributeParseHandler(ReadPair);

		/// <summary>
		/// Unlike ReadPair, both components are read with GuideReference.ParseGuideOperand rather
		/// than as unit values.
		/// </summary>
		private static void ReadLengthPair(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			FormulaShape.FindShapeAncestor(node);
			int position = 0;
			ILengthValue x = GuideReference.ParseGuideOperand(source.AttributeValue, ref position);
			if (x == null) {
				ElementInfo.ValidateAttribute(source, element, node);
				return ;
			}
			source.AttributeValue.SkipOptionalChar(',', ref position);

			ILengthValue y = GuideReference.ParseGuideOperand(source.AttributeValue, ref position);
			if (y == null) {
				ElementInfo.ValidateAttribute(source, element, node);
				return ;
			}
			node.Attributes.Add(source.CurrentAttributeTag, new CoordinatePair(x, y));
		}
		public static readonly XmlTreeParser.AttributeParseHandler LengthPairReader = new XmlTreeParser.AttributeParseHandler(ReadLengthPair);

		/// <summary>
		/// Reads pairs until one fails, skipping an optional comma after each, so 0,0,10,20 gives
		/// two pairs. Returns null rather than an empty list when nothing parses, and leaves
		/// position after the last good pair.
		/// </summary>
		public static ValueList ParsePairList(TextSlice text, ref int position)
		 {
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for (CoordinatePair pair = TryParsePair(text, ref position) ; pair != null ; pair = TryParsePair(text, ref position)) {
				list.Add(pair);
				text.SkipOptionalChar(',', ref position);
			}
			if (list.Count == 0) {
				return null;
			}
			return new ValueList(list);
		}

		private static void ReadPairList(XmlReaderBase source, ElementInfo element, IXmlNode node)
		 {
			int position = 0;
			ValueList coordinats = ParsePairList(source.AttributeValue, ref position);
			if (coordinats == null) {
				ElementInfo.ValidateAttribute(source, element, node);
				return;
			}
			node.Attributes.Add(source.CurrentAttributeTag, coordinats);
		}
		public override string ToString()
		 {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(X.ToString());
			sb.Append(',');
			sb.Append(Y.ToString());
			return sb.ToString();
		}
		public int Type {
			get {
				return -7;
			}
		}
		public static readonly XmlTreeParser.AttributeParseHandler PairListReader = new XmlTreeParser.AttributeParseHandler(ReadPairList);
}
}
