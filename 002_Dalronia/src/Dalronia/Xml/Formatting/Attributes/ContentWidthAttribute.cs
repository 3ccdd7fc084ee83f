/*
 * Defines an inherited length attribute whose default is a scaled zero. Parse accepts inherit or a
 * length, then sets bit 8 in the state's Flags. GetEffectiveValue turns any value whose Type is 0
 * into null and passes all others through.
 */
using System;
using System.Xml;
using Dalronia.Text;
using System.Xml.Schema;
using Dalronia.Xml.Attributes;
using System.Drawing.Design;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ContentWidthAttribute : AttributeBase
	{
		public ContentWidthAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = new NumberAttribute(0.0, AttributeKind.Scale);
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadInherit(context, state) && !TryReadLength(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}

			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			// The OR keeps bits set by other attributes, such as 4 from LetterSpacingAttribute.
			state.Flags |= 8;
		}

		public override PropertyValue GetEffectiveValue(FormatState state, PropertyValue value)
		{
			// A value of Type 0 yields null, so callers receive no value instead of that entry.
			if (value.Type == 0)
				return null;

			return value;
		}
	}
}
