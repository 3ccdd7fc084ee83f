/*
 * Turns alignment-related attribute text into property values. Fixed keywords become XmlEnum codes
 * that match the byte constants declared in each class, and other text is either parsed as a
 * general value or rejected with a warning through the factory. The three alignment parsers accept
 * different keyword sets. ToVerticalAlignment maps a parsed value's Type to a font metric key. The
 * shorthand parser writes its results into the attribute collection rather than returning them,
 * and ListAttributeParser replaces the name any in a parsed list with its own code.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using IPropertyValue = Dalronia.Xml.FO.IAttributeValue;
namespace Dalronia.Xml.FO.Attributes
{
	using Dalronia.Xml;
	using ErrorLocation = Dalronia.Xml.FO.ErrorLocation;
	using Dalronia.Xml.ElementTree;
	using Dalronia.Xml.FO.Formatting;

	/// <summary>
	/// In every parse method of this class, name and element serve only to build the warning
	/// location, and attributes is read or written only by ParseBaselineShorthand.
	/// </summary>
	internal class AlignmentParser
	{
		/// <summary>
		/// Codes 1 to 16 come from the two plain alignment parsers; 17 to 19 appear only in
		/// ParseAlignmentWithScript, which also accepts a subset of 1 to 16.
		/// </summary>
		public const byte AutoValue = 1;
		public const byte BaselineValue = 2;
		public const byte BeforeEdgeValue = 3;
		public const byte TextBeforeEdgeValue = 4;
		public const byte CentralValue = 5;
		public const byte MiddleValue = 6;
		public const byte AfterEdgeValue = 7;
		public const byte TextAfterEdgeValue = 8;
		public const byte IdeographicValue = 9;
		public const byte AlphabeticValue = 10;
		public const byte HangingValue = 11;
		public const byte MathematicalValue = 12;
		public const byte TopValue = 13;
		public const byte BottomValue = 14;
		public const byte TextTopValue = 15;
		public const byte TextBottomValue = 16;
		public const byte UseScriptValue = 17;
		public const byte NoChangeValue = 18;
		public const byte ResetSizeValue = 19;

		public static readonly IPropertyValue InheritValue = Values.Inherit;

		#region public static IPropertyValue ParseAlignmentOrLookup (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseAlignmentOrLookup(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			IPropertyValue result;
			#region Parse
			// Keywords are matched exactly and case-sensitively; for example before-edge yields
			// XmlEnum(3), the BeforeEdgeValue code.
			switch (value)
			{
				case "inherit":
					return Values.Inherit;

				case "auto":
					return new XmlEnum(1);

				case "baseline":
					return new XmlEnum(2);

				case "before-edge":
					return new XmlEnum(3);

				case "text-before-edge":
					return new XmlEnum(4);

				case "central":
					return new XmlEnum(5);

				case "middle":
					return new XmlEnum(6);

				case "after-edge":
					return new XmlEnum(7);

				case "text-after-edge":
					return new XmlEnum(8);

				case "ideographic":
					return new XmlEnum(9);

				case "alphabetic":
					return new XmlEnum(10);

				case "hanging":
					return new XmlEnum(11);

				case "mathematical":
					return new XmlEnum(12);

				case "top":
					return new XmlEnum(13);

				case "bottom":
					return new XmlEnum(14);

				case "text-top":
					return new XmlEnum(15);

				case "text-bottom":
					return new XmlEnum(16);
			}

			// Text that is not a keyword falls back to the general value parser; if that also
			// fails, a warning is raised and null is returned.
			result = AttributeParser.ParseValue(factory, value);
			if (result == null)
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return result;
			#endregion
		}
		#endregion
		#region public static IPropertyValue ParseAlignmentStrict (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseAlignmentStrict(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			#region Parse
			// Same sixteen keywords plus inherit as ParseAlignmentOrLookup, but with no
			// general-value fallback: anything else warns and yields null.
			switch (value)
			{
				case "inherit":
					return Values.Inherit;

				case "auto":
					return new XmlEnum(1);

				case "baseline":
					return new XmlEnum(2);

				case "before-edge":
					return new XmlEnum(3);

				case "text-before-edge":
					return new XmlEnum(4);

				case "central":
					return new XmlEnum(5);

				case "middle":
					return new XmlEnum(6);

				case "after-edge":
					return new XmlEnum(7);

				case "text-after-edge":
					return new XmlEnum(8);

				case "ideographic":
					return new XmlEnum(9);

				case "alphabetic":
					return new XmlEnum(10);

				case "hanging":
					return new XmlEnum(11);

				case "mathematical":
					return new XmlEnum(12);

				case "top":
					return new XmlEnum(13);

				case "bottom":
					return new XmlEnum(14);

				case "text-top":
					return new XmlEnum(15);

				case "text-bottom":
					return new XmlEnum(16);
			}
			factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
			#endregion
		}
		#endregion
		#region public static IPropertyValue ParseAlignmentWithScript (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseAlignmentWithScript(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			#region Parse
			// Besides inherit, auto and the three script keywords, only central, middle,
			// ideographic, alphabetic, hanging, mathematical and the two text-edge keywords are
			// accepted; baseline, top, bottom and the other edge keywords warn and yield null
			// here.
			switch (value)
			{
				case "inherit":
					return Values.Inherit;

				case "auto":
					return new XmlEnum(1);

				case "use-script":
					return new XmlEnum(17);

				case "no-change":
					return new XmlEnum(18);

				case "reset-size":
					return new XmlEnum(19);

				case "central":
					return new XmlEnum(5);

				case "middle":
					return new XmlEnum(6);

				case "text-after-edge":
					return new XmlEnum(8);

				case "ideographic":
					return new XmlEnum(9);

				case "alphabetic":
					return new XmlEnum(10);

				case "hanging":
					return new XmlEnum(11);

				case "mathematical":
					return new XmlEnum(12);

				case "text-before-edge":
					return new XmlEnum(4);
			}
			factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
			#endregion
		}
		#endregion
		#region public static MetricKey ToVerticalAlignment (IPropertyValue value)
		/// <summary>
		/// Chooses the key from the value's Type property, not from an XmlEnum code; null or any
		/// Type outside 3 through 12 returns MetricKey cast from -1, which none of these cases
		/// produce.
		/// </summary>
		public static Dalronia.Drawing.Fonts.MetricKey ToVerticalAlignment(IPropertyValue value)
		{
			if (value != null)
			{
				switch (value.Type)
				{
					case 3:
						return Dalronia.Drawing.Fonts.MetricKey.ItalicAngle;
						
					case 4:
						return Dalronia.Drawing.Fonts.MetricKey.StemV;
						
					case 6:
						return Dalronia.Drawing.Fonts.MetricKey.XHeight;
						
					case 5:
						return Dalronia.Drawing.Fonts.MetricKey.CapHeight;
						
					case 7:
						return Dalronia.Drawing.Fonts.MetricKey.Underline;
						
					case 8:
						return Dalronia.Drawing.Fonts.MetricKey.StemH;
						
					case 9:
						return Dalronia.Drawing.Fonts.MetricKey.Ascender;

					case 10:
						return Dalronia.Drawing.Fonts.MetricKey.None;

					case 11:
						return Dalronia.Drawing.Fonts.MetricKey.Descender;

					case 12:
						return Dalronia.Drawing.Fonts.MetricKey.LineGap;
				}
			}
			return (Dalronia.Drawing.Fonts.MetricKey)(-1);
		}
		#endregion
		#region public static IPropertyValue ParseBaselineShorthand (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		/// <summary>
		/// Expands a shorthand into the alignment-baseline, alignment-adjust, baseline-shift and
		/// dominant-baseline entries of the collection and always returns null, so its result lives
		/// only in those entries.
		/// </summary>
		public static IPropertyValue ParseBaselineShorthand(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			IPropertyValue alignmentBaseline;
			// alignment-adjust and baseline-shift start as code 1 and change only for sub, super
			// or the default branch.
			IPropertyValue alignmentAdjust = new XmlEnum(1);
			IPropertyValue baselineShift = new XmlEnum(1);
			switch (value)
			{
				// inherit returns before any entry is written, leaving all four entries as they
				// were.
				case "inherit":
					return null;

				case "baseline":
					alignmentBaseline = new XmlEnum(2);
					break;

				// Shorthand keywords map onto alignment-baseline codes: top to 3, text-top to 4,
				// middle to 6, bottom to 7, text-bottom to 8.
				case "top":
					alignmentBaseline = new XmlEnum(3);
					break;

				case "text-top":
					alignmentBaseline = new XmlEnum(4);
					break;

				case "middle":
					alignmentBaseline = new XmlEnum(6);
					break;

				case "bottom":
					alignmentBaseline = new XmlEnum(7);
					break;

				case "text-bottom":
					alignmentBaseline = new XmlEnum(8);
					break;

				// sub and super keep the baseline alignment and carry the shift instead, as codes
				// 2 and 3, the values BaselineShiftParser gives sub and super.
				case "sub":
					alignmentBaseline = new XmlEnum(2);
					baselineShift = new XmlEnum(2);
					break;

				case "super":
					alignmentBaseline = new XmlEnum(2);
					baselineShift = new XmlEnum(3);
					break;

				// Any other text is read as an alignment-adjust value; if it fails to parse,
				// alignmentAdjust is null after the warning, so that entry receives nothing useful
				// below.
				default:
					alignmentBaseline = new XmlEnum(2);
					alignmentAdjust = AttributeParser.ParseValue(factory, value);
					if (alignmentAdjust == null)
					{
						factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
					}
					break;
			}

			// Each entry is written only while still empty, so a value already in the collection
			// wins over the shorthand. Example: super with no prior entries gives
			// alignment-baseline 2, alignment-adjust 1, baseline-shift 3 and dominant-baseline 1.
			if (attributes[XslFoSchema.AlignmentBaselineAttribute] == null)
			{
				attributes[XslFoSchema.AlignmentBaselineAttribute] = alignmentBaseline;
			}
			if (attributes[XslFoSchema.AlignmentAdjustAttribute] == null)
			{
				attributes[XslFoSchema.AlignmentAdjustAttribute] = alignmentAdjust;
			}
			if (attributes[XslFoSchema.BaselineShiftAttribute] == null)
			{
				attributes[XslFoSchema.BaselineShiftAttribute] = baselineShift;
			}
			if (attributes[XslFoSchema.DominantBaselineAttribute] == null)
			{
				attributes[XslFoSchema.DominantBaselineAttribute] = new XmlEnum(1);
			}
			return null;
		}
		#endregion
	}



	internal class ListAttributeParser
	{
		public const byte AnyValue = 1;

		#region public static IPropertyValue Parse (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue Parse(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			if (value == "inherit")
			{
				return Values.Inherit;
			}
			else
			{
				IPropertyValue[] values = AttributeParser.ParseList(factory, value);
				if (values == null)
				{
					factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				}
				else
				{
					// Each item that is a named value with text any is replaced in the same array
					// by code 1 (AnyValue); other items pass into the composite unchanged.
					for (int i = 0; i < values.Length; i++)
					{
						ImageMarker marker = values[i] as ImageMarker;
						if (marker != null && marker.ToString() == "any")
						{
							values[i] = new XmlEnum(1);
						}
					}
				}
				return new CompositeExpression(values);
			}
		}
		#endregion
	}

}
