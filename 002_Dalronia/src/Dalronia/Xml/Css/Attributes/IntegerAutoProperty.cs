/*
 * Parses a value that is inherit, auto or an integer, trying the keywords first and reporting
 * anything else as invalid. Read serves the CompoundReader interface for values embedded in a
 * larger text. It returns the keyword entry, a new IntegerAttribute, or null when neither can be
 * read, moving startIndex past whatever it consumed.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class IntegerAutoProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        private readonly StringKeyDictionary<IAttribute> autoAttributes =
            AttributeFactory.CreateAttributeMap(Inherit, "inherit", Auto, "auto");

        internal IntegerAutoProperty(Tag setTag, Tag unsetTag)
            : base(setTag, unsetTag)
        { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadKeyword(l, theState, autoAttributes) && !TryReadInteger(l, theState))
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }

        public IAttribute Read(ParseContext l, ref int startIndex, ref int length, ElementNode theState)
        {
            IAttribute keyword = ReadKeyedValue(l, ref startIndex, ref length, theState, autoAttributes);
            if (keyword != null)
                return keyword;

            // On the integer path only startIndex advances; this method leaves length as
            // ReadKeyedValue left it.
            int number;
            if (l.TryReadInteger(ref startIndex, out number))
                return new IntegerValue(number);
            return null;
        }
    }
}
