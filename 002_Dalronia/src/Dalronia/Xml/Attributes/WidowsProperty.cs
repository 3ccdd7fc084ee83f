using System.Xml;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Attributes
{
	using ReadSettings = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class WidowsProperty : AttributeDefinition
	{
		/// <summary>
		///	Конструктор.
		/// </summary>
		/// <param name="hostTag">
		///	Тэг, которому принадлежит атрибут.
		/// </param>
		/// <param name="parentTag">
		///	Родительский тэг обрабатываемого тэга.
		/// </param>
		internal WidowsProperty(Tag hostTag, Tag parentTag) : base(hostTag, parentTag)
		{
		}

		public override void Parse(ParseContext convertParams, ReadSettings attribute, System.Xml.IXmlLineInfo info, XmlTree attributes)
		{
			// Inherit is tried before keyword, and each later step runs only when the earlier ones
			// return false, so standard parsing sees only leftover values.
			if (TryReadInherit(convertParams, attribute) == false && TryReadInteger(convertParams, attribute) == false)
				ParseValue(convertParams, attribute, info, attributes);
		}
	}
}
