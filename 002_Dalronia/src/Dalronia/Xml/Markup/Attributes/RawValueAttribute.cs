using System;
using System.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Xml.Markup.Attributes
{
	/// <summary>
	/// Attribute that keeps its value as plain text
	/// </summary>
	public class RawValueAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		#region ctors

		public RawValueAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Parses
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The stored text is the context's string form, not read from the node, and goes in
			// unparsed, keyed by this attribute instance.
			node.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(context.ToString());
		}

		#endregion
	}
}
