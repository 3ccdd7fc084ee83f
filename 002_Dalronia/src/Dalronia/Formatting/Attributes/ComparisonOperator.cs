/*
 * Parses a comparison-operator attribute by handing valueMap, which pairs eight tokens with
 * integer constants, to the base Parse. When that call returns false, the value is reported as
 * invalid through ReportInvalidValue, using the same context, node, line info and tree.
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
	public class ComparisonOperator : EnumAttributeBase
	{
		/// <summary>
		/// Values run from 0 to 7 with no gaps, and each appears once in valueMap, so the two lists
		/// must change together.
		/// </summary>
		public const Int32 Between            = 0;
		public const Int32 Equal              = 1;
		public const Int32 GreaterThan        = 2;
		public const Int32 GreaterThanOrEqual = 3;
		public const Int32 LessThan           = 4;
		public const Int32 LessThanOrEqual    = 5;
		public const Int32 NotBetween         = 6;
		public const Int32 NotEqual           = 7;
        
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Between            , "between"   ,
		    Equal              , "equal"      ,
		    GreaterThan        , "greaterThan"   ,
		    GreaterThanOrEqual , "greaterThanOrEqual"    ,
		    LessThan           , "lessThan"   ,
		    LessThanOrEqual    , "lessThanOrEqual"      ,
		    NotBetween         , "notBetween"    ,
		    NotEqual           , "notEqual"      
		);


		internal ComparisonOperator(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		/// <summary>
		/// All lookup work happens in the base Parse; this override only adds the error report when
		/// that lookup fails.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}
