/*
 * Reads a storage-mode attribute into one of four integer constants by handing valueMap to the
 * base Parse, and reports the attribute through ReportInvalidValue when no token matches.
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
	public class StorageMode : EnumAttributeBase
	{
		public const Int32 Integrated     = 0;
		/// <summary>
		/// None is an ordinary parsed value, 1, chosen by the token "none"; it is not a marker for
		/// a missing attribute.
		/// </summary>
		public const Int32 None           = 1;
		public const Int32 Prompt         = 2;
		public const Int32 Stored         = 3;
        
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Integrated     , "integrated"   ,
		    None           , "none"      ,
		    Prompt         , "prompt"   ,
		    Stored         , "stored"      
		);


		internal StorageMode(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}
