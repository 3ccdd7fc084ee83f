/*
 * Rewrites a hyphenated tag name into camel case and passes it, with the other arguments
 * unchanged, to the wrapped parser tag.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.Xml.Naming
{
	using ParseOptions = Dalronia.Xml.XmlTree;
	using ParseState = Dalronia.Xml.IXmlNode;
	using TextSegment = Dalronia.Xml.ParseContext;
	internal class CamelCaseFilter : TagHandlerBase
	{
		public CamelCaseFilter()
		{
		}

		public CamelCaseFilter(
			Tag parentTag,
			Tag parserTag,
			ParserContext context)
			: base(parentTag, parserTag, context)
		{
		}

		protected string ToCamelCase(string s)
		{
			// Empty input returns early because the builder reads s[0].
			if (s == "")
				return s;

			// A hyphen sets this flag, and the next character is uppercased and clears it:
			// "font-size" becomes "fontSize", "a--b" becomes "aB".
			int bUpper = 0;

			// Only the first character is lowercased; others keep their case unless a hyphen
			// precedes them.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s[0].ToString().ToLower());
			for (int i = 1; i < s.Length; i++)
			{
				if (s[i] == '-')
				{
					bUpper = 1;
				}
				else if (bUpper == 1)
				{
					sb.Append(char.ToUpper(s[i]));
					bUpper = 0;
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}

		public override void Parse(
			TextSegment tag,
			ParseState tokenType,
			System.Xml.IXmlLineInfo lineInfo,
			ParseOptions parserOutputMethod)
		{
			// If _parserTag is null, the converted name is never used.
			string sTagName = tag.ToString(0, tag.Length);
			// transform to camel case:
			if (_parserTag != null)
				_parserTag.Parse((TextSegment)ToCamelCase(sTagName), tokenType, lineInfo, parserOutputMethod);
		}
	}
}
