using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	/// <summary>
	/// The default is the integer 2, and Inherited is set. inherit is checked before an integer, and
	/// n2F0C is reached only when both fail.
	/// </summary>
	public class HyphenationCharacterCountAttribute : AttributeBase
	{
		public HyphenationCharacterCountAttribute(Tag ownerTag, Tag tag) : base(ownerTag, tag)
		{
			InitialValue = new IntegerValue(2);
			Inherited = true;
		}

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadInherit(data, context))
			{
				if (TryReadInteger(data, context))
				{
					return;
				}
				ReportInvalidValue(data, context, line, tree);
			}
		}
	}

	/// <summary>
	/// True/false keyword attribute. Each instance chooses its own default keyword and its Inherited
	/// setting through the constructor.
	/// </summary>
	public class FlagAttribute : AttributeBase
	{
		public const int False = 1;
		public const int True = 2;
		
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(False, "false", True, "true");
		
		internal FlagAttribute(Tag ownerTag, Tag tag, bool useValue, bool exchangeWithParent) : base(ownerTag, tag)
		{
			Inherited = exchangeWithParent;
			// useValue picks the default keyword, either true or false.
			InitialValue = keywords[useValue ? "true" : "false"];
		}

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadKeyword(data, context, keywords))
			{
				ReportInvalidValue(data, context, line, tree);
			}
		}
	}
	
}
