/*
 * Reads the children of an maction element and keeps only the first one that CreateElement returns
 * as non-null. BindFields sets the element type and creates the ContentList that ReadSuffix fills
 * and Contents exposes.
 */
using System;
using System.Collections;
using System.Xml;

using Dalronia.Xml;

namespace Dalronia.MathML
{
    internal class ActionBox: MathElement
    {
        protected ArrayList ContentList;

        public ActionBox(MathMlParser parser) : base(parser)
        {}

        public ActionBox(MathMlParser parser, MathEntityReader reader) : base(parser, reader)
        {}

        protected override void ReadSuffix(MathEntityReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // The loop ends at the closing maction tag or when Read returns false. Later
                // children are still passed to CreateElement but are not stored.
                while (reader.Read() && 
                    !(reader.NodeType == XmlNodeType.EndElement && 
                    reader.LocalName.Equals("maction")))
                {
                    if (reader.NodeType != XmlNodeType.Whitespace)
                    {
                        MathElement child = CreateElement(reader, context);

                        if (child != null && ContentList.Count == 0)
                        {
                            ContentList.Add(child);
                        }
                    }
                }
            }
        }

        public ArrayList Contents { get { return ContentList; } }

        protected override void BindFields()
        {
            base.BindFields();

            // ReadSuffix relies on this list already existing.
            elementType = 27;
            ContentList = new ArrayList();
        }
    }
}
