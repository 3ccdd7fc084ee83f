/*
 * Holds a horizontal shift for a line owner together with the style attribute it came from and a
 * direction. The nested builder collects attributes and measured values while a line is laid out,
 * and Create turns part of that state into an immutable-direction ColumnShift. Afterwards only the
 * shift amount changes, through Apply or the Shift setter.
 */
using Dalronia.Xml;
using Dalronia.Fonts;

namespace Dalronia.Formatting {
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using StyleAttribute = Dalronia.Xml.IAttribute;
    // we remembering attributes only, since attribute values depend on current position.
    // we do not want expiring positions
    public class ColumnShift {
        public class ColumnShiftBuilder {
            /// <summary>
            /// Reset clears references and the direction but leaves shiftValue, edgeInfo and offset
            /// untouched, so these carry over from the previous use unless reassigned.
            /// </summary>
            public void Reset() {
                leftAttribute = null;
                directionAttribute = null;
                rightAttribute = null;
                attributeValue = null;
                widthAttribute = null;
                ownerValue = null;
                fontValue = null;
                direction = (FontLocale)(-1);
            }

            /// <summary>
            /// Only direction, shiftValue, ownerValue and attributeValue reach the new object; the
            /// other builder fields are not passed on.
            /// </summary>
            public ColumnShift Create() {
                return new ColumnShift(direction, shiftValue, ownerValue, attributeValue);
            }

            public StyleAttribute leftAttribute;
            public StyleAttribute directionAttribute;
            public StyleAttribute rightAttribute;
            public StyleAttribute attributeValue;
            public StyleAttribute widthAttribute;

            public double shiftValue;

            public GridContext edgeInfo;
            public double offset;

            public LineMetrics ownerValue;
            public Font fontValue;
            public FontLocale direction;
        }

        public ColumnShift(FontLocale direction, double shift, LineMetrics owner, StyleAttribute attribute) {
            this.direction = direction;
            this.shift = shift;
            this.owner = owner;
            this.attribute = attribute;
        }
        /// <summary>
        /// The only mutable field, so one instance can be adjusted repeatedly after creation.
        /// </summary>
        private double shift;
        private readonly LineMetrics owner;
        private readonly FontLocale direction;
        private readonly StyleAttribute attribute;

        /// <summary>
        /// Only Forward and Backward change the shift; any other direction leaves it as is. For
        /// example, with shift 5 and Apply(2, 3), Forward gives 7 and Backward gives 2.
        /// </summary>
        public void Apply(double forwardAmount, double backwardAmount) {
            switch(direction) {
                case FontLocale.Backward: shift -= backwardAmount; break;
                case FontLocale.Forward: shift += forwardAmount; break;
            }
        }

        public LineMetrics Owner {
            get { return owner; }
        }

        public FontLocale Direction {
            get { return direction; }
        }

        public StyleAttribute Attribute {
            get { return attribute; }
        }

        public double Shift {
            get { return shift; }
            set { shift = value; }
        }
    }
}
