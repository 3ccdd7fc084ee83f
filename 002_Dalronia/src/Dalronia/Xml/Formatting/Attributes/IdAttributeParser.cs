/*
 * Registers an element id. The trimmed value is stored on the node as a string attribute, and the
 * tree's Ids table maps that text to the node, so ids stay unique across one tree.
 */
using System;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    class IdAttributeParser : AttributeBase 
    {
        internal IdAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }
        public override void Parse(ParseContext value, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {

            value = value.Trim();
            // A value that is empty after trimming is ignored, with no attribute stored and no
            // warning logged.
            if (value.Length > 0)
            {
                string text = value.ToString();

                // On a duplicate, the node registered first keeps the id, and this node gets no id
                // attribute. The only effect is a warning.
                if (callback.Ids.ContainsKey(text))
                {
                    callback.Log.Warning(state.EventKind, "Element with given id already exists.", state, lineInfo, value, this);
                    return;
                }

                state.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(text);
                callback.Ids.Add(text, state);                
            }
        }
    }
}
