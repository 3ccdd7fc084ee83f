/*
 * Converts a vertical-alignment attribute into one of five integer constants through valueMap and
 * the base Parse, and reports any unmatched text as invalid.
 */
using System;
using Dalronia.Xml;
using System.Xml;

using Dalronia.Publisher;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using MappedAttribute = Dalronia.Xml.IAttribute;
	public class VerticalAlignment : EnumAttributeBase
	{
		public const Int32 Auto     = 0;
		public const Int32 Bottom   = 1;
		public const Int32 Baseline = 2;
		public const Int32 Center   = 3;
		public const Int32 Top      = 4;

        /// <summary>
        /// "b" gives Bottom 1, "base" gives Baseline 2 and "ctr" gives Center 3; these numbers
        /// belong to this class only and differ from the same-named constants in LabelPosition.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
			Auto     , "auto"   ,
		    Bottom   , "b"      ,
		    Baseline , "base"   ,
		    Center   , "ctr"    ,
		    Top      , "t"      
		);


		internal VerticalAlignment(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}
