/*
 * A font family that resolves its font from a URI supplied by a subclass and reports itself as
 * URI-based.
 */
using Dalronia.Fonts;

namespace Dalronia.Fonts
{
    internal abstract class UriFontFamily : Dalronia.Fonts.FontFamily
    {
        private Dalronia.Fonts.Font font;

        public abstract Dalronia.IO.URI GetUri();

        public UriFontFamily(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Loads the font on the first read from the source for GetUri() and returns the cached
        /// object after that. A null result is tried again on the next read.
        /// </summary>
        public Dalronia.Fonts.Font Font
        {
            get
            {
                if (font == null)
                {
                    font = Dalronia.Fonts.Font.Create(Dalronia.Fonts.Cache.FontFace.GetSource(GetUri()));
                }
                return font;
            }
        }

        public override bool IsUriBased
        {
            get
            {
                return true;
            }
        }
    }
}
