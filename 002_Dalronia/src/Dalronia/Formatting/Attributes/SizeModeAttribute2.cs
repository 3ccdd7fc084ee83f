/*
 * Parses a size-mode attribute into default (0), fixed (1) or variable (2), reporting any value
 * outside those three keywords as invalid.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class SizeModeAttribute2: EnumAttributeBase
	{
		public const int Default = 0,
						 Fixed = 1,
						 Variable = 2;

		/// <summary>
		/// Each boxed code precedes its keyword and equals the constant of the same name, so keep
		/// both lists in step when adding a mode.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[] {(object)0, "default", (object)1, "fixed", (object)2, "variable"});

		internal SizeModeAttribute2(Tag ownerTag, Tag attributeTag) : base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if(!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
