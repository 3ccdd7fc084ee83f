using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml;
using Dalronia.MathML;


namespace Dalronia.MathML
{
    /// <summary>
    /// Reads an menclose element. After a non-empty read, Contents always holds exactly one
    /// InferredRow, so callers can lay out a single row whatever the source held.
    /// </summary>
    internal class Menclose : MathElement
    {
        //
        //  MENCLOSE
        //

        // private data members
        protected NotationValue notation;                                  // notation
        protected System.Collections.ArrayList children;              // contents

        // constructors
        public Menclose(MathMlParser parser) : base(parser)
        {
        }
        public Menclose(MathMlParser parser, MathEntityReader reader):base(parser,reader)
        {
        }

        // private functions
        protected override void ReadSuffix(MathEntityReader reader)
        {   // parse element contents; unless they are a single row, wrap them in one
            // An empty element returns before the wrapping step below, so its Contents stays an
            // empty list rather than one empty row.
            if (reader.IsEmptyElement)
            {
                return;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("menclose")) break;
                if (reader.NodeType != XmlNodeType.Whitespace)
                {
                    MathElement element = MathElement.CreateElement(reader, context);
                    // Children for which CreateElement returns null are dropped and do not count
                    // toward the single-row test.
                    if (element != null) children.Add(element);
                }
            }
            // The children are kept as they are only when there is exactly one child and it is
            // already an InferredRow; Fenced derives from InferredRow, so a lone mfenced also
            // counts. Anything else is wrapped: three children become one row of three, and no
            // children become one empty row.
            if (children.Count != 1 || (!(children[0] is InferredRow)))
            {
                InferredRow child = new InferredRow(Context);
                // The new row takes over the existing list object, so a fresh list is made for
                // this element instead of clearing the old one.
                child.Contents = children;
                children = new System.Collections.ArrayList();
                children.Add(child);
            }
        }   // Parse

        protected override void ReadPrefix(MathEntityReader reader)
        {   // for each attribute, allocate an object of correct type, to hold data extracted from attribute value string; these objects derive from the Attribute class
            // Without attributes, base.ReadPrefix is not called either.
            if (!reader.HasAttributes)
            {
                return;
            }
            base.ReadPrefix( reader);

            // Move to the element (in case we're not already there...)
            reader.MoveToElement();

            // Read each attribute in turn. For each known attribute, generate an attribute object deriving from the Attribute class.
            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name) {
                    case "notation":
                        notation = new NotationValue(context,reader.Value);
                        break;
                }
            }

        }   // ParseAttribute

        //
        // public accessors for atties

        public NotationValue Notation
        {
            get
            {
                // The value found is stored in the field, so a later change to the style does not
                // affect this element.
                if (notation == null)
                {
                    notation = context.Style.Notation;
                }
                if (notation == null)
                {
                    notation = new NotationValue(context);
                }
                return notation;
            }

            set
            {
                notation = value;
            }
        }   //notation

        public System.Collections.ArrayList Contents
        {
            get
            {
                return children;
            }
        }   //contents

        //
        // private functions
        //
        /// <summary>
        /// Initializes this instance.									     
        /// </summary>
        protected override void BindFields()
        {   // default values
            base.BindFields();
            elementType = 26;
            children = new System.Collections.ArrayList();
        }

    }   // class Menclose
}	// namespace Dalronia.MathML
