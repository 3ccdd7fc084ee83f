/*
 * Holds a CSS border width that is either the keyword thin, medium or thick, or a length handled
 * by the LengthAttribute base class. Parse records a matching keyword in one of three flags and
 * hands anything else to the base parser. The Is properties and ToString read those flags.
 */
using System;

/* BorderWidth2 - thin, medium, thick */
namespace Dalronia.HtmlToFo
{
    /// <summary>
    /// Atrybut reprezentujacy atrybut CSS1
    /// </summary>
    internal class BorderWidth2: Dalronia.Xml.LengthAttribute
    {
        #region Fields
        /// <summary>
        /// When all three flags are false, the value is treated as a length and ToString uses the
        /// base text.
        /// </summary>
        protected bool ThinStyle;
        protected bool MediumStyle;
        protected bool ThickStyle;
        #endregion Fields
        #region Constructors

        #region BorderWidth2(XmlLoader loader)

        public BorderWidth2(Dalronia.Xml.XmlLoader loader) : base(loader)
        {
        }

        #endregion BorderWidth2(XmlLoader loader)

        #region BorderWidth2(XmlLoader loader, string value)

        public BorderWidth2(Dalronia.Xml.XmlLoader loader, string value) : base(loader, value)
        {
        }

        #endregion BorderWidth2(XmlLoader loader, string value)

        #region BorderWidth2(XmlLoader loader, string value, bool inherited)

        public BorderWidth2(Dalronia.Xml.XmlLoader loader, string value, bool inherited) : base(loader, value, inherited)
        {
        }

        #endregion BorderWidth2(XmlLoader loader, string value, bool inherited)

        #endregion Constructors

        #region Methods

        #region Parse(string value)

        protected override void Parse(string value)
        {
            // Matching is exact and case-sensitive, so "Thin" or " thin" goes to base.Parse. Each
            // test returns on its match, so a keyword never reaches base.Parse.
            MediumStyle = value.Equals("medium");
            if(MediumStyle) return;
            ThinStyle = value.Equals("thin");
            if(ThinStyle) return;
            ThickStyle = value.Equals("thick");
            if(ThickStyle) return;
            base.Parse(value);
        }

        #endregion Parse(string value)

        #region IsThin

        public bool IsThin
        {
            get{ return ThinStyle; }
        }

        #endregion IsThin

        #region IsMedium

        public bool IsMedium
        {
            get{ return MediumStyle; }
        }

        #endregion IsMedium

        #region IsThick

        public bool IsThick
        {
            get{ return ThickStyle; }
        }

        #endregion IsThick
        
        #region ToString

        public override string ToString()
        {
            // Flags are checked in the order thin, medium, thick, so if more than one is true the
            // first one wins.
            if(IsThin)
                return "thin";
            if(IsMedium)
                return "medium";
            if(IsThick)
                return "thick";
            return base.ToString();
        }

        #endregion ToString

        #region ApplyDefault

        protected override void InitDefaults()
        {
            // With no value given, the width counts as medium, and ToString yields "medium".
            MediumStyle = true; ThinStyle = false; ThickStyle = false;
        }

        #endregion ApplyDefault

        #endregion Methods
    }
}
