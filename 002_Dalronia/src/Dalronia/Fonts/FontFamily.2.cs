using System;

namespace Dalronia.Fonts
{
    /// <summary>
    /// Represents font family. Either font by name or generic family.
    /// </summary>
    public class FontFamily : IEquatable<FontFamily>
    {
        /// <summary>
        /// A family is either named or generic. The named constructor leaves the generic value at
        /// None, and the generic one leaves the name null.
        /// </summary>
        private bool m_IsGeneric = false;
        private FontCharset m_GenericFamily = FontCharset.None;
        private string fontFaceName = null;

        /// <summary>
        /// Constructor by name.
        /// </summary>
        public FontFamily(string fontFaceName)
        {
            this.fontFaceName = fontFaceName;
            m_IsGeneric = false;
            m_GenericFamily = FontCharset.None;
        }

        /// <summary>
        /// Constructor by generic family.
        /// </summary>
        public FontFamily(FontCharset family)
        {
            this.fontFaceName = null;
            m_IsGeneric = true;
            m_GenericFamily = family;
        }

        /// <summary>
        /// Gets value indicating whether this font family represents generic family.
        /// </summary>
        public virtual bool IsGeneric
        {
            get { return m_IsGeneric; }
        }

        /// <summary>
        /// Gets name of font face family (only valid when IsGeneric is false).
        /// </summary>
        public virtual string FamilyName
        {
            get { return fontFaceName; }
        }

        /// <summary>
        /// Gets generic font family (when IsGeneric is true).
        /// </summary>
        public virtual FontCharset Generic
        {
            get { return m_GenericFamily; }
        }

        /// <summary>
        /// Detects if the font data of the family is provided by the application rather than by the system.
        /// </summary>
        public virtual bool IsProvided
        {
            // Families whose data the application supplies override this to true.
            get { return false; }
        }

        /// <summary>
        /// Detects if the font data of the family comes from a URI (UriFontFamily) rather than from the system.
        /// </summary>
        public virtual bool IsUriBased
        {
            get { return false; }
        }

        /// <summary>
        /// Test equality.
        /// </summary>
        public bool Equals(FontFamily other)
        {
            // A generic and a named family are never equal.
            if (m_IsGeneric)
            {
                if (!other.IsGeneric)
                    return false;

                return m_GenericFamily == other.Generic;
            }
            else
            {
                if (other.IsGeneric)
                    return false;

                // String equality here is ordinal and case-sensitive, so "Arial" and "arial"
                // differ.
                return fontFaceName == other.FamilyName;
            }
        }

        /// <summary>
        /// Follows Equals: generic families hash by their enum value, named ones by the name.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_IsGeneric)
                return (int)m_GenericFamily;
            else
                return FamilyName.GetHashCode();
        }
    }
}
