/*
 * Parses a keep attribute and applies keep and break properties to a LengthSpec. Parse accepts a
 * number or one of three keywords and, on success, sets bit 32 in the state's Flags.
 * ApplyKeepRules acts only on a non-null state with that bit set. It turns each keep property into
 * a float through Value and raises the line, column and page limits to those floats. It then sets
 * LengthSpec fields from the break-before and break-after codes.
 */
using Dalronia.Formatting;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;
using System;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using LengthValueAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class KeepTogetherAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Always = 2;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				Always, "always"
			)
		;

		public KeepTogetherAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadNumber(context, state) && !TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}

			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			state.Flags |= 32;
		}

		/// <summary>
		/// Maps a keep property to a float. A null property, a null value, auto or any unlisted
		/// Type give negative infinity; always gives positive infinity; Type -1 is cast to a length
		/// and read with GetLength. Negative infinity never wins in Math.Max, so it leaves limits
		/// unchanged.
		/// </summary>
		private static float Value(FormatState state, PropertyDefinition property)
		{
			if (property == null) 
				return float.NegativeInfinity;

			var attr = property.GetEffectiveValue(state);
			if (attr != null)
			{
				switch (attr.Type)
				{
					case Auto: return float.NegativeInfinity;
					case Always: return float.PositiveInfinity;
					case -1: return (float)((LengthValueAttribute)attr).GetLength(AttributeKind.None, null, null);
				}
			}

            return float.NegativeInfinity;
		}

        public static void ApplyKeepRules(FormatState state, PropertyDefinition breakBeforeProperty, PropertyDefinition breakAfterProperty, PropertyDefinition keepWithinLine, PropertyDefinition keepWithinColumn, PropertyDefinition keepWithinPage, PropertyDefinition keep,  ref LengthSpec limits)
		{
			if (state != null && (state.Flags & 32) != 0)
			{
			    // The general keep value is combined with each specific one. For example, keep
			    // always makes v positive infinity, so Length, Column and Page all become positive
			    // infinity. With keep auto and keepWithinPage a length of 12, only Page rises, to
			    // at least 12.
			    var v = Value(state, keep);
			    limits.Length = Math.Max(limits.Length, Math.Max(v, Value(state, keepWithinLine)));
			    limits.Column = Math.Max(limits.Column, Math.Max(v, Value(state, keepWithinColumn)));
			    limits.Page = Math.Max(limits.Page, Math.Max(v, Value(state, keepWithinPage)));

				PropertyValue breakBefore;
				if (breakBeforeProperty != null)
				{
					breakBefore = breakBeforeProperty.GetEffectiveValue(state);
					switch (breakBefore.Type)
					{
						case 2:
							limits.IsRatio = true;
							break;
						case 3:
							limits.IsRelative = true;
							break;
                        case 4:
                            limits.IsOuter = true;
							break;
                        case 5:
                            limits.IsInner = true;
							break;
					}
				}

				if (breakAfterProperty != null)
				{
					var breakAfter = breakAfterProperty.GetEffectiveValue(state);
					switch (breakAfter.Type)
					{
						// Break-after maps 2 and 3 differently from break-before: 2 sets
						// IsRelative, and 3 sets ComputedPage to positive infinity. Codes 4 and 5
						// match break-before.
						case 2:
							limits.IsRelative = true;
							break;
						case 3:
							limits.ComputedPage = float.PositiveInfinity;
							break;
						case 4:
							limits.IsOuter = true;
							break;
                        case 5:
                            limits.IsInner = true;
							break;
					}
				}
			}
		}
	}
}
