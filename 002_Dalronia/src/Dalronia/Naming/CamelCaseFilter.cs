/*
 * Converts a hyphenated name to camel case and passes the result on to the next tag in the chain.
 */
using System.Xml; 
using Dalronia.Xml;

namespace Dalronia.Naming
{
	internal class CamelCaseFilter : ParserBase
	{
		public CamelCaseFilter()
		{
		}

		public CamelCaseFilter(Tag prevTag, 
			Tag nextTag,
			AttributeKey stackToUse)
			: base(prevTag, nextTag, stackToUse)
		{
		}

		/// <summary>
		/// Lowercases the first character, drops each hyphen and uppercases the character after it,
		/// so "Foo-bar-baz" becomes "fooBarBaz"; repeated hyphens collapse and a trailing hyphen
		/// vanishes.
		/// </summary>
		protected string ConvertToCamelCase(string name)
		{
			if (name == "")
				return name;

			int state = 0;

			System.Text.StringBuilder str = new System.Text.StringBuilder((name[0]).ToString().ToLower());

			for (int i=1; i < name.Length; i++)
			{

				if (name[i] == '-')
					state = 1;
				else if (state == 1)
				{
					str.Append(char.ToUpper(name[i]));
					state = 0;
				}
				else
				{
					str.Append(name[i]);
				}
			}
			return str.ToString();
		}


		public override void Parse(ParseContext chars, AttributeNode reader, IXmlLineInfo lineInfo, ParseErrorSink locMap)
		{
			string localName = chars.ToString(0, chars.Length);
			
			// Without a next tag the converted name is discarded.
			if (nextTagToUse != null)
				nextTagToUse.Parse(ConvertToCamelCase(localName), reader, lineInfo, locMap);
		}
	}

}
