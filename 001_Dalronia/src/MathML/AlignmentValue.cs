/*
 * Parses MathML attribute text into typed values. AlignmentValue matches the trimmed text "left",
 * "center" or "right" to enum values 0, 1 and 2; empty or unknown text falls back to center and
 * sets an invalid flag, and unknown text also adds a warning to the context's log. Length2
 * recognizes "infinity" and seven named math spaces, copying each space's number and unit from the
 * parser's Style. It hands any other text to the base length parser.
 */
namespace Dalronia.MathML {
    using System.Xml.Serialization;
    
    
    internal class AlignmentValue : Dalronia.Xml.XmlEnumAttribute {

        // Constants
        public const int RightAlign = 2;

        public const int LeftAlign = 0;

        public const int CenterAlign = 1;

        /// <summary>
        /// Set on each parse and read through IsInvalid; true after null, empty or unrecognized
        /// text.
        /// </summary>
        internal bool invalidValue;

        public AlignmentValue(MathMlParser parser) : 
                base(parser) {
        }
        
        public AlignmentValue(MathMlParser parser, string value) : 
                base(parser, value) {
        }
        
        public AlignmentValue(MathMlParser parser, string value, string name) : 
                base(parser, value, name) {
        }
        
        /// <summary>
        /// Matching is case-sensitive after trimming, so " right " gives 2 but "Right" is treated
        /// as unknown.
        /// </summary>
        protected override void Parse(string value) {
            if (((value == null) 
                        || (value.Length == 0))) {
                // Null or empty input goes through InitDefaults, so it ends as invalid center with
                // no warning logged.
                this.InitDefaults();
                return;
            }
            value = value.Trim();
            // Cleared before matching so that a valid value resets a flag left by an earlier
            // parse.
            this.invalidValue = false;
            string alignText;
            if ((alignText = value) != null) {
                if ((alignText == "left")) {
                    this.enumValue = 0;
                    return;
                }
                if ((alignText == "center")) {
                    this.enumValue = 1;
                    return;
                }
                if ((alignText == "right")) {
                    this.enumValue = 2;
                    return;
                }
            }
            
            // Unknown text still yields a usable value, center, but stays flagged and is reported
            // with the trimmed text as location.
            this.invalidValue = true;
            
            this.enumValue = 1;
            
            this.context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown align value", "Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(this.context, value)));
        }
        
        public bool IsInvalid {
            get {
                return this.invalidValue;
            }
        }
        
        protected override void InitDefaults() {
            this.invalidValue = true;
            this.enumValue = 1;
        }
    }
    
    internal class Length2 : Dalronia.Xml.LengthAttribute {

        private bool isInfinity;
        
        public Length2(MathMlParser parser) : 
                base(parser) {
        }
        
        public Length2(MathMlParser parser, string value) : 
                base(parser, value) {
        }
        
        protected override void Parse(string value) {
            MathMlParser parser = (this.context as MathMlParser);
            // Exact, case-sensitive match, checked before the context test; infinity leaves
            // NumericValue and Unit unchanged, so callers must check IsInfinity.
            this.isInfinity = value.Equals("infinity");
            if (this.isInfinity) {
                return;
            }
            // Without a MathMlParser context nothing further is parsed, not even base.Parse, so
            // the value keeps whatever it held before.
            if ((parser == null)) {
                return;
            }
            // Named spaces take their value and unit from the parser's Style as it stands at parse
            // time.
            string spaceName = value;
            if ((spaceName == "veryverythinmathspace")) {
                this.NumericValue = parser.Style.VeryVeryThinMathSpace.Value;
                this.Unit = parser.Style.VeryVeryThinMathSpace.UnitType;
                return;
            }
            if ((spaceName == "verythinmathspace")) {
                this.NumericValue = parser.Style.VeryThinMathSpace.Value;
                this.Unit = parser.Style.VeryThinMathSpace.UnitType;
                return;
            }
            if ((spaceName == "thinmathspace")) {
                this.NumericValue = parser.Style.ThinMathSpace.Value;
                this.Unit = parser.Style.ThinMathSpace.UnitType;
                return;
            }
            if ((spaceName == "mediummathspace")) {
                this.NumericValue = parser.Style.MediumMathSpace.Value;
                this.Unit = parser.Style.MediumMathSpace.UnitType;
                return;
            }
            if ((spaceName == "thickmathspace")) {
                this.NumericValue = parser.Style.ThickMathSpace.Value;
                this.Unit = parser.Style.ThickMathSpace.UnitType;
                return;
            }
            if ((spaceName == "verythickmathspace")) {
                this.NumericValue = parser.Style.VeryThickMathSpace.Value;
                this.Unit = parser.Style.VeryThickMathSpace.UnitType;
                return;
            }
            if ((spaceName == "veryverythickmathspace")) {
                this.NumericValue = parser.Style.VeryVeryThickMathSpace.Value;
                this.Unit = parser.Style.VeryVeryThickMathSpace.UnitType;
                return;
            }
            // Any other text, such as "2em", is parsed by LengthAttribute.
            base.Parse(value);
        }
        
        public bool IsInfinity {
            get {
                return this.isInfinity;
            }
        }
    }
}
