/*
 * Defines an inherited attribute that defaults to the keyword any. Its value is either inherit or
 * a run of items, each a percentage or the keyword any. Parse collects those items into a
 * ListAttribute and stores it on the state only when the items cover the whole value; otherwise it
 * reports the value as invalid.
 */
using System.Xml;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using Collections = Dalronia.Collections;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class AllowedScaleAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Any = 1;

        /// <summary>
        /// Holds only any, numbered 1 to match the Any constant. There is no inherit entry because
        /// TryReadInherit handles inherit before the list loop starts.
        /// </summary>
        private readonly Collections.StringKeyDictionary<ValueAttribute> Keywords =
            PropertyDefinition.CreateKeywords(
                1, "any"
                );

        internal AllowedScaleAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag) 
        {
            DefaultValue = Keywords["any"];
            IsInherited = true;
        }

        public override void Parse(ParseContext value, FormatState state, System.Xml.IXmlLineInfo lineInfo, ParseCallback callback)
        {
            if (!TryReadInherit(value, state))
            {
                Dalronia.Xml.Attributes.ListAttribute attr = new Dalronia.Xml.Attributes.ListAttribute();

                int index = 0;

                // Each pass tries a percentage first, then a keyword from the table, and both
                // readers move index past what they read. A part that matches neither ends the
                // loop early, with index still short of the end.
                while (index < value.Length)
                {
                    ValueAttribute item = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadPercentage(value, ref index, state);
                    if (item == null)
                    {
                        item = Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadKeyedValue(value, ref index, state, Keywords);
                    }

                    if (item == null)
                    {
                        break;
                    }

                    attr.Items.Add(item);
                }

                // Both checks are needed. An empty value never enters the loop and leaves zero
                // items, and trailing unreadable text leaves index below Length; either case is
                // reported instead of stored.
                if (index == value.Length && attr.Items.Count > 0)
                {
                    // The finished list is stored with this attribute instance as its key.
                    state.Attributes[this] = attr;
                }
                else
                {
                    ReportInvalidValue(value, state, lineInfo, callback);
                }
            }
        }
    }
}
