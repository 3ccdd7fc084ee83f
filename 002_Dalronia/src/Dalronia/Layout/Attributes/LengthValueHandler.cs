/*
 * Parses a length attribute value into a LengthValue and stores it on the node, or reports the
 * value as unknown when unparsed text remains after it.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes
{
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class LengthValueHandler :
      NamedAttributeParser
    {
        internal LengthValueHandler(Tag primaryTag, Tag secondaryTag)
          : base(primaryTag, secondaryTag)
        {
        }

        #region Methods

        public override void Parse(FormatTemplate value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
          double number;
          int position = 0;
          LengthValue result = null;
          if (value.ReadNumber(ref position, out number))
          {
            // A trailing 'f' divides by 65536, so 131072f gives 2; '%' divides by 100, so 50%
            // gives 0.5; otherwise the number is used as read.
            if (value[position] == 'f')
            {
              position += 1;
              result = new LengthValue(number / 65536);
            }
            else if (value[position] == '%')
            {
              position += 1;
              result = new LengthValue(number / 100);
            }
            else
            {
              result = new LengthValue(number);
            }
          }

          // When no number was read, result is still null; it is stored as null if nothing trails,
          // otherwise the value is reported.
          if ((!value.HasTrailingContent(ref position)))
          {
            node.Attributes[this] = result;
            return;
          }
          
          ReportUnknownValue(value, node, lineInfo, tree);
        }

        #endregion
    }
}
