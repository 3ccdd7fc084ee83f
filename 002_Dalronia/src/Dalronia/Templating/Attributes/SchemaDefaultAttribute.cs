/*
 * Strips one leading "#" from the attribute's text and passes the rest, rewrapped as a new
 * template, to the inner parser when one is set.
 */
using System;

using Dalronia.Components;
using Dalronia.Xml;
using Dalronia.Xml.Value;

namespace Dalronia.Templating.Attributes
{
	public class SchemaDefaultAttribute : Element2
	{
		public SchemaDefaultAttribute(Tag tag, Tag ownerTag, AttributeFactory innerParser)
			: base(tag, ownerTag, innerParser)
		{
		}

		public override void Parse(FormatTemplate value, IXmlNode node,
		                                System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			string as_ = value.ToString(0, value.Length).ToString();
			// Only one "#" is removed, so "##x" becomes "#x".
			if (as_.StartsWith("#"))
			{
				as_ = as_.Substring(1);
			}

			if (InnerParser != null)
			{
				InnerParser.Parse(FormatTemplate.Create(as_), node, lineInfo, tree);
			}
		}
	}
}
