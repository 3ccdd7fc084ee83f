using System;

namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Spot colour record: a name, its colour components and an alias string, reported as the
    /// Named type.
    /// </summary>
    internal class ColorDefinition : ColorSpace
    {
        #region constructors
        public ColorDefinition()
            : base(new double[0])
        {}
        #endregion

        #region properties
        public override NamedColor Type
        {
            get
            {
                return NamedColor.Named;
            }
        }

        /// <summary>
        /// A colour in this space carries the RGB fallback of the spot colour (CssAttributeParser
        /// builds rgb-icc colours so), hence three additive components.
        /// </summary>
        public override int ComponentCount
        {
            get { return 3; }
        }

        public override bool IsAdditive
        {
            get { return true; }
        }

        private string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private double[] m_color;
        public double[] Components
        {
            get { return m_color; }
            set { m_color = value; }
        }

        private string m_func;
        public string Alias
        {
            get { return m_func; }
            set { m_func = value; }
        }
        #endregion

        #region Equals&GetHashCode
        public override bool Equals(ColorSpace obj)
        {
            ColorDefinition other = obj as ColorDefinition;
            // Name, Components and Alias must all be set, or Equals throws on the first null. The
            // arrays are compared by reference, not by content.
            return other != null &&
                m_name.Equals(other.m_name) &&
                m_color.Equals(other.m_color) &&
                m_func.Equals(other.m_func);
        }
        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, so equal objects give equal hashes; any
            // null field throws here.
            return m_name.GetHashCode() + m_color.GetHashCode() + m_func.GetHashCode();
        }
        #endregion
    }
}
