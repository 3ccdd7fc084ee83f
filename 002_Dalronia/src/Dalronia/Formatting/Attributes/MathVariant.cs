/*
 * Maps a math-variant attribute's text, such as "double-struck" or "sans-serif", to one of six
 * integer constants. The base Parse does the lookup in valueMap, and a false result makes Parse
 * report the attribute as invalid.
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
	public class MathVariant : EnumAttributeBase
	{
		public const Int32 DoubleStruck     = 0;
		public const Int32 Fraktur          = 1;
		public const Int32 Monospace        = 2;
		public const Int32 Roman            = 3;
		public const Int32 SansSerif        = 4;
		public const Int32 Script           = 5;
        
        /// <summary>
        /// Each pair lists the constant first and then its token; the field initializer runs for
        /// every instance, so each parser holds its own map.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    DoubleStruck     , "double-struck"   ,
		    Fraktur          , "fraktur"      ,
		    Monospace        , "monospace"   ,
		    Roman            , "roman"    ,
		    SansSerif        , "sans-serif"     ,
		    Script           , "script"      
		);


		internal MathVariant(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}
