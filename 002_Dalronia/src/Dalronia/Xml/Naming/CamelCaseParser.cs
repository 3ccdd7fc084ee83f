/*
 * Converts hyphen-separated text to camel case and hands the result to the next parser in the
 * chain, along with the unchanged node, line info and tree.
 */
using Dalronia.Xml;
using System;
using System.Text;
using Dalronia.Xml.Naming;

namespace Dalronia.Xml.Naming
{
	using CompositeFormat = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    internal class CamelCaseParser : TransformParser
    {
        public CamelCaseParser()
        {
        }

        public CamelCaseParser(Tag startTag, Tag endTag, AttributeName attributeName)
            : base(startTag, endTag, attributeName)
        {
        }

        /// <summary>
        /// Lowercases only the first character, drops every hyphen and uppercases the character
        /// after it; e.g. "Max-width" gives "maxWidth", "a--b" gives "aB", and a trailing hyphen is
        /// simply dropped.
        /// </summary>
        protected string ToCamelCase(string value)
        {
            if (value == "") return value;

            // Set to 1 by a hyphen and cleared once the following character is appended.
            int capitalizeNext = 0;
            StringBuilder result = new StringBuilder(value[0].ToString().ToLower());
            for (int i = 1; i < value.Length; i++)
            {
                if (value[i] == '-')
                {
                    capitalizeNext = 1;
                }
                else if (capitalizeNext == 1)
                {
                    result.Append(char.ToUpper(value[i]));
                    capitalizeNext = 0;
                }
                else
                {
                    result.Append(value[i]);
                }
            }

            return result.ToString();
        }

        public override void Parse(CompositeFormat format, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Takes the whole content, from offset 0 through its full length.
            string text = format.ToString(0, format.Length);
            // With no next parser the converted text is discarded.
            if (nextParser != null)
                nextParser.Parse(ToCamelCase(text), node, lineInfo, tree);
        }
    }
}
