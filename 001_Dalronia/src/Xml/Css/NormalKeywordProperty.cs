/*
 * Parses properties whose value is the keyword normal, the keyword inherit or an expression,
 * passing the keyword table and attribute to TryApplyKeywordOrExpression and validating the
 * attribute when that fails.
 */
namespace Dalronia.XML.Css
{
	using System.Collections;

	using Dalronia.Core;

	internal class NormalKeywordProperty
	{
		public const int Inherit          =   1;
		public const int Normal         =   2;

		private static readonly Hashtable			Keywords        =   new Hashtable (2);

		public static readonly XmlTreeParser.AttributeParseHandler			Parser        =   new XmlTreeParser.AttributeParseHandler( Parse );

		static NormalKeywordProperty()
		{
			// Token codes repeat the Normal and Inherit constants.
			Keywords[(TextSlice) "normal"]						=	new Token( 2, "normal" );
			Keywords[(TextSlice) "inherit"]					=	new Token( 1, "inherit" );
		}

		private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			if( !Dalronia.XML.CssValueParser.TryApplyKeywordOrExpression( Keywords, source, context, node ) ){
				ElementInfo.ValidateAttribute( source, context, node );
			}
		}
	}
}
