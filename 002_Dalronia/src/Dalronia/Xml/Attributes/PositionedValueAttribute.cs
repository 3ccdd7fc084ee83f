using System;


namespace Dalronia.Xml.Attributes
{
    /// <summary>
    /// An attribute value that remembers where it was read (line and column). Identity depends on
    /// the text alone.
    /// </summary>
    internal class PositionedValueAttribute : IAttribute, IEquatable<IAttribute>, IEquatable<PositionedValueAttribute>
    { // class PositionedValueAttribute
        private readonly string value;
        private readonly int lineNumber;
        private readonly int linePosition;

        /// <summary>
        /// value is not checked here. Equals and GetHashCode dereference it, so a null value makes
        /// them throw NullReferenceException.
        /// </summary>
        public PositionedValueAttribute(string value, int lineNumber, int linePosition)
        { // PositionedValueAttribute
            this.value = value;
            this.lineNumber = lineNumber;
            this.linePosition = linePosition;
        } // PositionedValueAttribute

        public String Value
        { // Value
            get
            { // get
                return value;
            } // get
        } // Value

        public int LineNumber
        { // LineNumber
            get
            { // get
                return lineNumber;
            } // get
        } // LineNumber

        public int LinePosition
        { // LinePosition
            get
            { // get
                return linePosition;
            } // get
        } // LinePosition

        public int Type
        { // Type
            get
            { // get
                return 1;
            } // get
        } // Type


        /// <summary>
        /// Appends the raw text only; the position is not written.
        /// </summary>
        public void ToString(TextBuilder value)
        { // ToString
            value.Append(this.value); 
        } // ToString


        /// <summary>
        /// Other IAttribute kinds fail the cast and compare unequal.
        /// </summary>
        public bool Equals(IAttribute other)
        {
            return this.Equals(other as PositionedValueAttribute);
        }

        public bool Equals(PositionedValueAttribute other)
        { // Equals
            if (Object.ReferenceEquals(other, null))
                return false;
            // lineNumber and linePosition are ignored, so the same text read at two places is
            // equal and hashes alike.
            return value.Equals(other.value);
        } // Equals

        public override bool Equals(Object obj)
        { // Equals
            return this.Equals(obj as PositionedValueAttribute);
        } // Equals

        public override int GetHashCode()
        { // GetHashCode
            return value.GetHashCode();
        } // GetHashCode

        public override string ToString()
        { // ToString
            return value;
        } // ToString
    } // class 
} // namespace Dalronia.Xml.Attributes
