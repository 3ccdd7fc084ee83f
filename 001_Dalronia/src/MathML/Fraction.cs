/*
 * Parses an mfrac element into a numerator and a denominator. ReadPrefix stores the linethickness,
 * numalign, denomalign and bevelled attributes. ReadSuffix changes the shared context style while
 * the children are parsed. If background is on, it turns background off; otherwise it raises the
 * style color by one. ReadSuffix restores both saved values afterwards. The first two kept
 * children become the numerator and the denominator. Extra or missing children only log warnings.
 * The attribute getters fall back to the context style and then to fixed defaults.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using Dalronia.Xml;
using Dalronia.MathML;


namespace Dalronia.MathML
{
    internal class Fraction : MathElement
    {
        //
        //  MFRAC
        //

        // private data members
        protected LineThicknessValue lineThickness;              // linethickness
        protected AlignmentValue numAlign;                   // numalign
        protected AlignmentValue denomAlign;                 // denomalign
        protected Dalronia.Xml.BooleanAttribute bevelled;                   // bevelled
        /// <summary>
        /// Holds the first child ReadSuffix keeps, and stays null when the element has none.
        /// </summary>
        protected MathElement numerator;                            // numerator
        /// <summary>
        /// Holds the second kept child, and stays null when fewer than two children were kept.
        /// </summary>
        protected MathElement denominator;                          // denominator

        // constructors
        public Fraction(MathMlParser parser) : base(parser)
        {
        }
        public Fraction(MathMlParser parser, MathEntityReader reader):base(parser,reader)
        {
        }

        // private functions
        /// <summary>
        /// Parses the element and its attributes			     
        /// </summary>
        /// <param name="reader">The reader positioned on the element.</param>
        protected override void ReadPrefix(MathEntityReader reader)
        {   // for each attribute, allocate an object of correct type, to hold data extracted from attribute value string; these objects derive from the Attribute class
            // With no attributes the method returns before base.ReadPrefix runs.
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
                // Values are wrapped exactly as reader.Value gives them, with no entity expansion
                // or whitespace normalization.
                switch (reader.Name)
                {
                    case "linethickness":
                        lineThickness = new LineThicknessValue(context,reader.Value);
                        break;
                    case "numalign":
                        numAlign = new AlignmentValue(context,reader.Value);
                        break;
                    case "denomalign":
                        denomAlign = new AlignmentValue(context,reader.Value);
                        break;
                    case "bevelled":
                        bevelled = new Dalronia.Xml.BooleanAttribute(context,reader.Value);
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
            // Both values are read through the getters before the style is changed, so the restore
            // below puts back what was in effect for this element.
            Dalronia.Xml.IntegerAttribute savedColor = Color;
            Dalronia.Xml.BooleanAttribute savedBackground = Background;
            // With background on, the children are parsed with background off; otherwise the color
            // goes up by one, so a fraction at color 2 parses its children at color 3.
            if (Background.Value)
            {
                context.Style.Background = new Dalronia.Xml.BooleanAttribute(context, "false");
            }
            else
            {
                context.Style.Color = new Dalronia.Xml.IntegerAttribute(context, (Color.Value + 1).ToString());
            }
            // An empty mfrac still passes through the style change and the restore, and the child
            // check below then logs a warning.
            if (!reader.IsEmptyElement)
            {
                int j = 0;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("mfrac")) break;
                    if (reader.NodeType != XmlNodeType.Whitespace)
                    {
                        // j counts kept children, so once both slots are filled every further
                        // non-whitespace node logs a warning; it is still handed to CreateElement,
                        // and whatever that returns is dropped.
                        if (j > 1)
                        {
                            Context.Log.Warnings.Add(new Core.Warning("Too many kids in mfrac: unnecessary ignored", "Dalronia.MathML", XmlErrorLocation.Create(Context)));
                            MathElement.CreateElement(reader, context);
                        }
                        else
                        {
                            MathElement element = MathElement.CreateElement(reader, context);
                            // Only non-null results take a slot, so a node for which CreateElement
                            // returns null does not become the numerator or the denominator.
                            if(element!=null){
                                if (j == 0) { numerator = element; }
                                else { denominator = element; }
                                j++;
                            }
                        }
                    }
                }
            }
            // A missing child only logs a warning, so Numerator or Denominator can return null
            // after parsing.
            if (numerator == null || denominator == null)
            {
                Context.Log.Warnings.Add(new Core.Warning("Not enough kids in mfrac", "Dalronia.MathML", MathElement.CreateSource(this)));
            }
            // Restoring here, after all children are read, limits the changed background or color
            // to this fraction's children.
            context.Style.Background = savedBackground;
            context.Style.Color = savedColor;
        }   // Parse

        //
        // public accessors for atties
        //
        public LineThicknessValue LineThickness
        {
            get
            {
                // Falls back to the style's line thickness, then to "1", and keeps the result in
                // the field.
                if (lineThickness == null)
                {
                    lineThickness = context.Style.LineThickness;
                }
                if (lineThickness == null)
                {
                    lineThickness = new LineThicknessValue(context,"1");
                }
                return lineThickness;
            }

            set
            {
                lineThickness = value;
            }
        }   //linethickness

        public AlignmentValue NumAlign
        {
            get
            {
                // The last fallback is an AlignmentValue built with no value string, so its
                // default comes from that constructor.
                if (numAlign == null)
                {
                    numAlign = context.Style.NumAlign;
                }
                if (numAlign == null)
                {
                    numAlign = new AlignmentValue(context);
                }
                return numAlign;
            }

            set
            {
                numAlign = value;
            }
        }    //numalign

        public AlignmentValue DenomAlign
        {
            get
            {
                if (denomAlign == null)
                {
                    denomAlign = context.Style.DenomAlign;
                }
                if (denomAlign == null)
                {
                    denomAlign = new AlignmentValue(context);
                }
                return denomAlign;
            }

            set
            {
                denomAlign = value;
            }
        }  //denomalign

        public Dalronia.Xml.BooleanAttribute Bevelled
        {
            get
            {
                // Falls back to the style, then to false.
                if (bevelled == null)
                {
                    bevelled = context.Style.Bevelled;
                }
                if (bevelled == null)
                {
                    bevelled = new Dalronia.Xml.BooleanAttribute(context,"false");
                }
                return bevelled;
            }

            set
            {
                bevelled = value;
            }
        }    //bevelled

        public MathElement Numerator
        {
            get
            {
                return numerator;
            }
        }   //numerator

        public MathElement Denominator
        {
            get
            {
                return denominator;
            }
        }    //denominator

        /// <summary>
        /// Initializes this instance.									     
        /// </summary>
        protected override void BindFields()
        {   // default values
            base.BindFields();
            // The fields are seeded from the style, so the getters' fixed defaults only apply when
            // the style value itself is null.
            elementType = 4;
            lineThickness = context.Style.LineThickness;
            numAlign = context.Style.NumAlign;
            denomAlign = context.Style.DenomAlign;
            bevelled = context.Style.Bevelled;
        }

    }   // class Fraction

}
