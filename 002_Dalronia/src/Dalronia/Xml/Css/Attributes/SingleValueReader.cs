namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Reads only a single named keyword. Any list or compound handling in the base class is
    /// skipped.
    /// </summary>
    internal class SingleValueReader : ValueListProperty
    {
        #region Constructors

        public SingleValueReader (Tag ownerTag, Tag attributeTag)
            : base (ownerTag, attributeTag, false, KeywordMode.Delegating)
        {
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Reads the attribute value.
        /// </summary>
        /// <param name="context">Parse context.</param>
        /// <param name="position">Current position.</param>
        /// <param name="end">End position.</param>
        /// <param name="strict">Strict reading.</param>
        /// <param name="node">The node.</param>
        /// <param name="value">Read value.</param>
        /// <returns>True if the value read, or False if can not read.</returns>
        protected internal override bool Read (ParseContext context, ref int position, ref int end,
            bool strict, ElementNode node, out AttributeValue value)
        {
            // Reading is left to the base keyword reader, and the strict flag is passed through
            // unchanged.
            return ReadNamedValue (context, ref position, ref end, strict, out value);
        }

        #endregion
    }
}
