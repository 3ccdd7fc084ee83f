/*
 * Three CSS attribute parsers each try two readers on a value in a fixed order and report the
 * value as invalid through the error callback when neither reader succeeds. They differ in what
 * they accept besides the inherit reader, and only the first overrides the default value and
 * Inherited.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
	internal class InheritableDefaultAttribute : CssAttributeParser
	{
		public InheritableDefaultAttribute(Tag propertyTag, Tag shorthandTag) : base(propertyTag, shorthandTag)
		{
		}

		protected override AttributeValue DefaultValue
		{
			// Each read of this property builds a new NumberAttribute holding 1.
			get { return new NumberAttribute(1d); }
		}

		public override bool Inherited
		{
			get
			{
				return true;
			}
		}
		public override void Parse(ValueReader reader, StyleNode node, IXmlLineInfo lineInfo,
		                           ErrorCallback errorCallback)
		{
			// The number reader runs first, and because && short-circuits, the inherit reader runs
			// only when the number reader fails.
			if (!TryReadNumber(reader, node) && !TryReadInherit(reader, node))
				ReportInvalidValue(reader, node, lineInfo, errorCallback);
		}
	}


	internal class ExclusiveAttribute : CssAttributeParser
	{
		public ExclusiveAttribute(Tag propertyTag, Tag shorthandTag) : base(propertyTag, shorthandTag)
		{
		}
		public override void Parse(ValueReader reader, StyleNode node, IXmlLineInfo lineInfo,
		                           ErrorCallback errorCallback)
		{
			// Unlike the class above, this tries inherit first and then a length.
			if (!TryReadInherit(reader, node) && !TryReadLength(reader, node))
				ReportInvalidValue(reader, node, lineInfo, errorCallback);
		}
	}

	internal class GuardedAttribute : CssAttributeParser
	{
		internal GuardedAttribute(Tag propertyTag, Tag shorthandTag) : base(propertyTag, shorthandTag)
		{
		}
		public override void Parse(ValueReader reader, StyleNode node, IXmlLineInfo lineInfo,
		                           ErrorCallback errorCallback)
		{
			// Inherit is tried first, then an integer.
			if (!TryReadInherit(reader, node) && !TryReadInteger(reader, node))
				ReportInvalidValue(reader, node, lineInfo, errorCallback);
		}
	}
}
