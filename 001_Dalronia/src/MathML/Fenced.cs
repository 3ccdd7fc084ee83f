/*
 * Parses an mfenced element into a flat row: ReadPrefix stores the open, close and separators
 * attributes, and ReadSuffix reads the child elements up to the closing mfenced tag. ReadSuffix
 * then inserts separator operators between the children and wraps the row in an open fence
 * operator at the front and a close fence operator at the end. Each operator gets its text first
 * and then a dictionary lookup. When the lookup leaves an operator unresolved, it gets a form
 * chosen by position and is looked up again. The Open, Close and Separators getters resolve
 * missing values from the context style, then from the fixed defaults "(", ")" and ",".
 */
using System;
using System.Xml;
using Dalronia.Xml;
using Dalronia.MathML;


namespace Dalronia.MathML
{
    //
    //  MFENCED
    //

    // fenced contents: children separated by separators and enclosed by open and close fences
    internal class Fenced : InferredRow
    {
        // private data members
        protected StringAttribute openAttribute;                       // open
        protected StringAttribute closeAttribute;                      // close
        protected StringAttribute separatorsAttribute;                  // separators

        // constructors
        public Fenced(MathMlParser parser) : base(parser)
        {
        }
        public Fenced(MathMlParser parser, MathEntityReader reader):base(parser,reader)
        {
        }

        // private functions
        /// <summary>
        /// Parses the element and its attributes			     
        /// </summary>
        /// <param name="reader">The reader positioned on the element.</param>
        protected override void ReadPrefix(MathEntityReader reader)
        {   // for each attribute, allocate an object of correct type, to hold data extracted from attribute value string; these objects derive from the Attribute class
            // With no attributes the method returns before base.ReadPrefix runs, so the base class
            // only sees elements that carry at least one attribute.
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
                // Each value has its entities expanded and its whitespace normalized before being
                // wrapped; attribute names not listed here are ignored by this switch.
                switch (reader.Name)
                {
                    case "open":
                        openAttribute = new StringAttribute(context,AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()));
                        break;
                    case "close":
                        closeAttribute = new StringAttribute(context,AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()));
                        break;
                    case "separators":
                        // Spaces are stripped so that each remaining character counts as one
                        // separator; for example ", ;" becomes ",;".
                        separatorsAttribute = new StringAttribute(context,AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()).Replace(" ",""));
                        break;
                }
            }

        }   // ParseAttributes

        /// <summary>
        /// Parses the contents of the element
        /// </summary>
        /// <param name="reader">The reader positioned on the element.</param>
        protected override void ReadSuffix(MathEntityReader reader)
        {   // parse element contents and put parsed contents into appropriate place in element object
            MathElement element;
            // An empty mfenced element skips this whole block, so it gets neither separators nor
            // open and close fence operators.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    // Reading stops at the closing mfenced tag; whitespace nodes are skipped, and
                    // children for which CreateElement returns null are dropped.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("mfenced")) break;
                    if (reader.NodeType != XmlNodeType.Whitespace)
                    {
                        element = MathElement.CreateElement(reader, context);
                        if (element != null) children.Add(element);
                    }
                }
                OperatorElement op;
                // An explicitly empty separators value inserts nothing, leaving only the two
                // fences around the children.
                if (Separators.Value.Length > 0)
                {
                    // Each insertion grows the list by one, so stepping j by two lands on the next
                    // original child: with children a, b, c it inserts at 1 and 3, giving a s b s
                    // c, and stops when j reaches 4 and Count - 1 is also 4.
                    for (int j = 0; j < children.Count - 1; j += 2)
                    {
                        op = new OperatorElement(context);
                        // Separator number j/2 is taken from the string; once the string runs out
                        // its last character is reused, so ",;" over four children yields ",",
                        // ";", ";".
                        if (j / 2 < Separators.Value.Length)
                        {
                            op.Text = Separators.Value[j / 2].ToString();
                            op.ApplyDictionaryDefaults();
                        }
                        else
                        {
                            op.Text = Separators.Value[Separators.Value.Length - 1].ToString();
                            op.ApplyDictionaryDefaults();
                        }
                        op.Separator = new Dalronia.Xml.BooleanAttribute(context, "true");
                        // The position form is only set when the first lookup left the operator
                        // unresolved. The first separator is prefix, even when it is also the
                        // last. A later separator with no child after its successor gets postfix,
                        // and the others get infix.
                        if (!op.IsResolved)
                        {
                            if (j == 0)
                            {
                                op.Form = new FormAttribute(context, "prefix");
                            }
                            else if (j + 2 > children.Count - 1)
                            {
                                op.Form = new FormAttribute(context, "postfix");
                            }
                            else
                            {
                                op.Form = new FormAttribute(context, "infix");
                            }
                            op.ApplyDictionaryDefaults();
                        }
                        children.Insert(j + 1, op);
                    }
                }
                // The fences are added after the separators, so inserting the open fence at index
                // 0 cannot shift the positions the separator loop used; an unresolved open fence
                // falls back to prefix form and the close fence to postfix.
                op = new OperatorElement(context);
                op.Text = Open.Value;
                op.Fence = new Dalronia.Xml.BooleanAttribute(context, "true");
                op.ApplyDictionaryDefaults();
                if (!op.IsResolved)
                {
                    op.Form = new FormAttribute(context, "prefix");
                    op.ApplyDictionaryDefaults();
                }
                children.Insert(0, op);
                op = new OperatorElement(context);
                op.Text = Close.Value;
                op.Fence = new Dalronia.Xml.BooleanAttribute(context, "true");
                op.ApplyDictionaryDefaults();
                if (!op.IsResolved)
                {
                    op.Form = new FormAttribute(context, "postfix");
                    op.ApplyDictionaryDefaults();
                }
                children.Add(op);
            }
        }   // Parse

        //
        // public accessors for atties
        //
        public StringAttribute Open
        {
            // The fallback result is stored in the field, so once the getter has run, later
            // changes to the style no longer reach this element.
            get
            {
                if (openAttribute == null)
                {
                    openAttribute = context.Style.Open;
                }
                if (openAttribute == null)
                {
                    openAttribute = new StringAttribute(context,"(");
                }
                return openAttribute;
            }

            set
            {
                openAttribute = value;
            }
        }   // open

        public StringAttribute Close
        {
            get
            {
                if (closeAttribute == null)
                {
                    closeAttribute = context.Style.Close;
                }
                if (closeAttribute == null)
                {
                    closeAttribute = new StringAttribute(context,")");
                }
                return closeAttribute;
            }

            set
            {
                closeAttribute = value;
            }
        }     // close

        /// <summary>
        /// Same fallback order as Open, with "," as the last resort; a separators attribute given
        /// as empty is not null and so stays empty.
        /// </summary>
        public StringAttribute Separators
        {
            get
            {
                if (separatorsAttribute == null)
                {
                    separatorsAttribute = context.Style.Separators;
                }
                if (separatorsAttribute == null)
                {
                    separatorsAttribute = new StringAttribute(context,",");
                }
                return separatorsAttribute;
            }

            set
            {
                separatorsAttribute = value;
            }
        }

        /// <summary>
        /// Initializes this instance.									     
        /// </summary>
        protected override void BindFields()
        {   // default values
            base.BindFields();
            // Seeding the fields from the style means the getters' fixed defaults only apply when
            // the style value itself is null.
            elementType = 11;
            openAttribute = context.Style.Open;
            closeAttribute = context.Style.Close;
            separatorsAttribute = context.Style.Separators;
        }

    }   // class Fenced

}
