/*
 * Defines keyword-based parsers for layout attributes. Each class pairs integer constants with a
 * keyword table built by AttributeFactory.CreateAttributeMap and, where it has one, takes its
 * default from that table. In Parse, each class tries the accepted forms in a fixed order and
 * reports the value as invalid when none match. ColumnWidths also marks each successfully parsed
 * node with bit 32 of Depth, and its static UpdateColumnMetrics uses that mark to decide whether
 * the node's column values are folded into a LengthConstraint.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Layout.Attributes;
namespace Dalronia.Xml.Layout.Attributes {
	using PropertyValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// The public constants repeat the codes in the keyword table, so a new or changed keyword
	/// needs both kept in step.
	/// </summary>
	public class OverflowHandling : AttributeBase {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Suppress = 2;
		public const int Retain = 3;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto",
			2, "suppress",
			3, "retain"
		);
		/// <summary>
		/// The default is found by its keyword string, so that string must stay a key of the table.
		/// </summary>
		internal OverflowHandling(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { defaultValue = keywords["auto"]; }
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class ExtentBasis : AttributeBase {
		public const int Inherit = 0;
		public const int Width = 1;
		public const int Height = 2;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "width",
			2, "height"
		);
		internal ExtentBasis(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { defaultValue = keywords["width"]; }
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class BorderStyle3 : AttributeBase {
		public const int Inherit = 0;
		public const int None = 1;
		public const int Dotted = 2;
		public const int Dashed = 3;
		public const int Solid = 4;
		public const int Double = 5;
		public const int Groove = 6;
		public const int Ridge = 7;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "none",
			2, "dotted",
			3, "dashed",
			4, "solid",
			5, "double",
			6, "groove",
			7, "ridge"
		);
		internal BorderStyle3(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {
			defaultValue = keywords["solid"];
			// Like BreakPosition and Side, this class sets InheritByDefault, which
			// OverflowHandling and ExtentBasis do not.
			InheritByDefault = true;
		}
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class IndefiniteLength : AttributeBase {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Indefinite = 2;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto",
			2, "indefinite"
		);
		internal IndefiniteLength(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { defaultValue = keywords["auto"]; }
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// A number is tried before the keywords.
			if(!TryReadNumber(context, node) && !TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class CountLimit : AttributeBase {
		public const int Inherit = 0;
		public const int NoLimit = 1;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "no-limit"
		);
		internal CountLimit(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { defaultValue = keywords["no-limit"]; }
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// Keywords come first here and TryReadNumberOnly second, the reverse of
			// IndefiniteLength's order.
			if(!TryReadKeyword(context, node, keywords) && !TryReadNumberOnly(context, node)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class ColumnWidths : AttributeBase {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Always = 2;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto",
			2, "always"
		);
		/// <summary>
		/// Unlike the other classes here, this one sets no default value.
		/// </summary>
		public ColumnWidths(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {}
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadNumber(context, node) && !TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			} else {
				// Only a successfully parsed value marks the node. An invalid one leaves bit 32
				// clear, so UpdateColumnMetrics skips that node.
				ApplyFlags(node);
			}
		}
		/// <summary>
		/// Sets bit 32 with OR, so the other bits of Depth are kept.
		/// </summary>
		public override void ApplyFlags(IXmlNode node) { node.Depth |= 32; }
		/// <summary>
		/// Turns an effective value into a width for Math.Max: code 1 gives negative infinity, code
		/// 2 positive infinity, and code -1 the attribute's length. A null value or any other code
		/// also gives negative infinity, which never raises a maximum.
		/// </summary>
		private static float Value(IXmlNode node, AttributeFactory attribute) {
			PropertyValue value = attribute.GetEffectiveValue(node);
			if(value != null) {
				switch(value.Type) {
					case 1: return float.NegativeInfinity;
					case 2: return float.PositiveInfinity;
					case -1: return (float)((Dalronia.Xml.Attributes.LengthAttribute)value).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null);
				}
			}
			return float.NegativeInfinity;
		}
		/// <summary>
		/// RawPrimary, Column and RawTertiary each only grow: each becomes the largest of its
		/// current value, the minimum and its own attribute. For example, RawPrimary 10 with
		/// minimum 12 and a primary of code 1 gives max(10, max(12, -inf)) = 12.
		/// </summary>
		public static void UpdateColumnMetrics(IXmlNode node, AttributeFactory kind, AttributeFactory minimum, AttributeFactory primary, AttributeFactory tertiary, AttributeFactory column, ref Dalronia.Formatting.LengthConstraint constraint) {
			if((node.Depth & 32) != 0) {
				float min = Value(node, minimum);
				constraint.RawPrimary = Math.Max(constraint.RawPrimary, Math.Max(min, Value(node, primary)));
				constraint.Column = Math.Max(constraint.Column, Math.Max(min, Value(node, column)));
				constraint.RawTertiary = Math.Max(constraint.RawTertiary, Math.Max(min, Value(node, tertiary)));
				// The kind flags are only ever set, never cleared, so they build up over several
				// nodes; codes other than 2 to 5 change nothing.
				if(kind != null) {
					PropertyValue kindValue = kind.GetEffectiveValue(node);
					switch(kindValue.Type) {
						case 2: constraint.IsStretch = true; break;
						case 3: constraint.IsProportional = true; break;
						case 4: constraint.IsTrailing = true; break;
						case 5:
							constraint.IsLeading = true;
						break;
					}
				}
			}
		}
	}
	public class BreakPosition : AttributeBase {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Before = 2;
		public const int Center = 3;
		public const int After = 4;
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto",
			2, "before",
			3, "center",
			4, "after"
		);
		internal BreakPosition(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {
			defaultValue = keywords["auto"];
			InheritByDefault = true;
		}
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
	public class Side : AttributeBase {
		public const int Start = 1;
		public const int End = 2;
		public const int Left = 3;
		public const int Right = 4;
		public const int Inside = 5;
		public const int Outside = 6;
		public const int Alternate = 7;
		/// <summary>
		/// The table starts at code 1 and has no "inherit" entry.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = AttributeFactory.CreateAttributeMap(
			1, "start",
			2, "end",
			3, "left",
			4, "right",
			5, "inside",
			6, "outside",
			7, "alternate"
		);
		internal Side(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {
			defaultValue = keywords["start"];
			InheritByDefault = true;
		}
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, keywords)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
