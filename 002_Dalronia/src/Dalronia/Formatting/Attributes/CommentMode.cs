/*
 * Turns the text of one attribute into one of three integer constants by looking it up in
 * valueMap; when the base Parse finds no matching token, the attribute goes to ReportInvalidValue
 * instead.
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
	public class CommentMode : EnumAttributeBase
	{
		public const Int32 CommIndAndComment = 0;
		public const Int32 CommIndicator     = 1;
		public const Int32 CommNone          = 2;
        
        /// <summary>
        /// Built for each instance from alternating constant and token pairs, so a new value needs
        /// both a constant and a pair here.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    CommIndAndComment , "commIndAndComment"   ,
		    CommIndicator     , "commIndicator"      ,
		    CommNone          , "commNone"      
		);


		internal CommentMode(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}
