using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Charting.Attributes
{
	/// <summary>Parses a multiplicity keyword: atLeast, atMost or ignore.</summary>
	internal class MultiplicityAttribute : ParsedAttribute
	{
		/// <summary>
		/// Values start at 0 because the map is indexed, so each keyword's position matches its
		/// value.
		/// </summary>
		internal const int AtLeast = 0;
		internal const int AtMost = AtLeast + 1;
		internal const int Ignore = AtMost + 1;

		readonly Dalronia.Collections.KeywordMap<Dalronia.Xml.ValueAttribute> keywords = Dalronia.Xml.AttributeName.CreateIndexedKeywordMap(new object[]{
			AtLeast, "atLeast", 
			AtMost, "atMost", 
			Ignore, "ignore", 
    		});

		public MultiplicityAttribute() { }
		internal MultiplicityAttribute(Tag tag, Tag parentTag) : base(tag, parentTag) { }
        /// <summary>Parses one of the multiplicity keywords.</summary>
        /// <remarks>Input that is not a known keyword is reported.</remarks>
		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// On failure no value is stored and the error is reported instead.
			if (!TryReadKeyword(context, node, keywords))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
