namespace Dalronia.SVG {
    using System.Xml.XPath;
    using System.Collections;

    /// <summary>
    /// Provides color transition definitions in the manner of gradients
    /// </summary> 
    internal class StopElement : SvgElementBase, IComparer, System.IComparable {
        #region private properties
        /// <summary> object contains interfaces: external, animation, and conditional</summary>
        private CoreAttributes coreAttributes;

        /// <summary> object contains interfaces: StyleProperty Presentation</summary>
        private ValuePair styleProperty;

        /// <summary> object contains Fill Fill-rule of stroke Stroke presentation attribues</summary>
        private StyleContainer style;

        /// <summary> object contains interface Xlink, Xform, The Transform Attrs presentation attribute</summary>
        private FillAndStrokeStyle presentation;

        /// <summary> Nested elements - animate</summary>
        private System.Collections.ArrayList animates;

        /// <summary> Nested elements - set</summary>
        private System.Collections.ArrayList sets;

        /// <summary> Nested elements - animateColor</summary>
        private System.Collections.ArrayList animateColors;

        /// <summary> Element transition offset attribute</summary>
        private Dalronia.Xml.LengthAttribute offsetAttribute;

        /// <summary> Attribute transition offset as Real</summary>
        private double offset;
        #endregion
        #region initialitation
        public StopElement(SvgElement document) : base(document) {
        }

        public StopElement(SvgElement document, System.Xml.XmlReader reader) : base(document, reader) {
        }
        #endregion
        #region metodsAbstrakt
        /// <summary>
        /// Reads a gradient "stop": the offset is required and is clamped to 0..1; nested animate,
        /// set and animateColor children are collected in document order.
        /// </summary>
        protected override void ReadAttributes(System.Xml.XmlReader reader) {
            //temporary variables
            string attribute, value;
            bool hasOffset = false;

            if (!reader.LocalName.Equals("stop")) {
                //the svg:Stop element is called incorrectly
                Document.AddError("svg:stop is called incorrectly");
            }

            // the reading of attributes and their decoding are fulfilled
            if (reader.HasAttributes) {
                //appropriate initialisation of the object - characteristics (properties)
                Document.renderer.LoadStyleOverrides(style);
                // The renderer fills the style, core, stop-colour and fill/stroke holders before
                // the attributes are scanned.
                Document.renderer.ReadCoreAttributes(coreAttributes);
                Document.renderer.ReadStopAttributes(styleProperty);
                Document.renderer.ReadPaintAttributes(presentation);
                value = "";

                while (reader.MoveToNextAttribute()) {
                    attribute = reader.Name;
                    value = reader.Value;

                    switch (attribute) {
                        //reaction to the attribute from the .Offset property 
                        case "offset": {
                                // Both plain numbers and percentages are accepted; a percentage is
                                // scaled to a fraction.
                                offsetAttribute = new Dalronia.Xml.LengthAttribute(Document, value);
                                offset = offsetAttribute.Value;
                                if (offsetAttribute.HasPercent) {
                                    // Example: offset="50%" gives 50 / 100 = 0.5, while
                                    // offset="0.5" stays 0.5.
                                    offset /= 100.0;
                                }
                                // Values outside the range are clamped, so "150%" becomes 1.0 and
                                // "-0.2" becomes 0.0.
                                if (offset > 1.0) {
                                    offset = 1.0;
                                }
                                else if (offset < 0.0) {
                                    offset = 0.0;
                                }
                                hasOffset = true;
                                break;
                            }
                    }//end switch
                }//end attributes reading

                // The missing offset check runs only when the element has attributes; a stop with
                // no attributes at all keeps the default offset of 0.0 and does not throw.
                if (!hasOffset) {
                    throw new Dalronia.Xml.SvgException("There is no offset attribute in the svg:stop element");
                }

                //return reading of attributes to the initial position
                reader.MoveToElement();
            }//end hasAttribitus

            //processing of nested elements

            if (!reader.IsEmptyElement) {
                //reading of the following nodes in the element
                while (reader.Read() && ((reader.NodeType != System.Xml.XmlNodeType.EndElement) || (!reader.LocalName.Equals("stop")))) {
                    //reaction to the forward turn
                    switch (reader.LocalName) {
                        //reaction to the forward turn svg:Animate
                        case "animate": {
                                animates.Add(new SvgAnimateElement(Document, reader));
                                break;
                            }//end case

                        //reaction to the forward turn svg:Set
                        case "set": {
                                sets.Add(new SetElement(Document, reader));
                                break;
                            }//end case

                        //reaction to the forward turn svg:AnimateColor
                        case "animateColor": {
                                animateColors.Add(new AnimateColorElement(Document, reader));
                                break;
                            }//end case
                    }// end switch
                }//end while
            }//end has nested elements
        }

        /// <summary>
        /// animate element read? forward turn element (may be arranged in the sequence with set and animateColor elements)
        /// </summary> 
        public bool HasAnimates() {
            // The null test guards the count call, so a stop with no children reports false.
            return (animates != null) && (0 != AnimateCount());
        }

        /// <summary>
        /// serial search element animate in the set
        /// </summary> 
        public IEnumerator GetAnimateEnumerator() {
            return animates.GetEnumerator();
        }

        /// <summary>
        /// determination of number element animate in the set
        /// </summary> 
        public int AnimateCount() {
            return animates.Count;
        }

        /// <summary>
        /// exemplar of svg:Animate element
        /// </summary> 
        public SvgAnimateElement GetAnimate(int position) {
            return (SvgAnimateElement)(animates[position]);
        }

        /// <summary>
        /// set element read? forward turn element (may be arranged in the sequence with animate and animateColor elements)
        /// </summary> 
        public bool HasSets() {
            return (sets != null) && (0 != SetCount());
        }

        /// <summary>
        /// serial search element set in the animate
        /// </summary> 
        public IEnumerator GetSetEnumerator() {
            return sets.GetEnumerator();
        }

        /// <summary>
        /// determination of number element  set in the animate
        /// </summary> 
        public int SetCount() {
            return sets.Count;
        }

        /// <summary>
        /// exemplar of svg:Set element
        /// </summary> 
        public SetElement GetSet(int position) {
            return (SetElement)(sets[position]);
        }

        /// <summary>
        /// animateColor element read? forward turn element (may be arranged in the sequence with animate and set elements)
        /// </summary> 
        public bool HasAnimateColors() {
            return (animateColors != null) && (0 != AnimateColorCount());
        }

        /// <summary>
        /// serial search element animateColor in the set
        /// </summary> 
        public IEnumerator GetAnimateColorEnumerator() {
            return animateColors.GetEnumerator();
        }

        /// <summary>
        /// determination of number element  animateColor in the set
        /// </summary> 
        public int AnimateColorCount() {
            return animateColors.Count;
        }

        /// <summary>
        /// exemplar of svg:AnimateColor element
        /// </summary> 
        public AnimateColorElement GetAnimateColor(int position) {
            return (AnimateColorElement)(animateColors[position]);
        }

        /// <summary>
        /// exemplar of Attribute stop color
        /// </summary> 
        public Dalronia.Xml.XmlColorAttribute GetStopColor() {
            // The stop colour is taken from the first value of the style-property pair the
            // renderer filled.
            return styleProperty.First;
        }

        /// <summary>
        /// exemplar of Offset attribute
        /// </summary> 
        public Dalronia.Xml.LengthAttribute GetOffsetAttribute() {
            return offsetAttribute;
        }

        /// <summary>
        /// exemplar of Offset attribute as Real
        /// </summary> 
        public double Offset {
            get {
                return offset;
            }
        }

        /// <summary>
        /// Initialization of the element - container beginning attributes value
        /// </summary>
        protected override void Initialize() {
            //identification number svg:Stop element
            ElementTypeCode = 16;

            //initialisation object containing interfaces: external, animation, and conditional
            coreAttributes = new CoreAttributes();

            //initialisation object containing interfaces: StyleProperty Presentation
            styleProperty = new ValuePair();

            //initialisation object Fill Fill-rule of stroke Stroke presentation containing atribues
            style = new StyleContainer();

            //initialisation object containing interface Xlink, Xform, The Transform Attrs presentation atribute
            presentation = new FillAndStrokeStyle();

            //animation subelement
            animates = new System.Collections.ArrayList();

            //set-subelement
            sets = new System.Collections.ArrayList();

            //animateColor-subelement
            animateColors = new System.Collections.ArrayList();

            //Element transition offset attribute
            offsetAttribute = new Dalronia.Xml.LengthAttribute(Document);

            //Attribute transition offset as Real
            offset = 0.0;
        }

        /// <summary>
        /// output of contents of the element
        /// </summary>
        public override string ToString() {
            string result = "";

            //output of title elements svg:Stop
            int i = 0;
            result += "\n";
            for (; i < 40; i++) {
                result += "-";
            }

            result += "\n";
            result += "\nObj: svg:stop.\nNest:";

            if (HasAnimates()) {
                result += "\n animate(" + AnimateCount() + ")";
            }
            if (HasSets()) {
                result += "\n set(" + SetCount() + ")";
            }
            if (HasAnimateColors()) {
                result += "\n AnimateColor(" + AnimateColorCount() + ")";
            }

            // The offset is printed from the parsed attribute, not from the clamped value.
            result += "\n     offset: " + offsetAttribute.ToString();

            //output of nested elements
            for (i = 0; i < AnimateCount(); i++) {
                result += GetAnimate(i).ToString();
            }
            for (i = 0; i < SetCount(); i++) {
                result += GetSet(i).ToString();
            }
            for (i = 0; i < AnimateColorCount(); i++) {
                result += GetAnimateColor(i).ToString();
            }
            return result;
        }

        /// <summary>
        /// Orders stops by their clamped offset, so sorting a list of stops puts them in gradient
        /// order. Stops with equal offsets compare as 0, and ArrayList.Sort does not keep their
        /// input order.
        /// </summary>
        public int Compare(object obj1, object obj2) {
            StopElement param1 = obj1 as StopElement;
            StopElement param2 = obj2 as StopElement;
            // Both arguments must be StopElement instances; any other type makes the "as" cast
            // give null and the property access then fails.
            double p_1 = param1.Offset;
            double p_2 = param2.Offset;
            if (p_1 > p_2) {
                return 1;
            }
            if (p_1 < p_2) {
                return -1;
            }
            return 0;
        }//Compare -end

        /// <summary>
        /// Delegates to Compare so that IComparable and IComparer give the same order.
        /// </summary>
        public int CompareTo(object param1) {
            return Compare(this, param1);
        }//CompareTo -end
        #endregion
    }
}
