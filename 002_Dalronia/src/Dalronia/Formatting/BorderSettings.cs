/*
 * Holds the top, right and bottom border settings of one box (presence, style, width, colour) and
 * answers two yes/no questions about them.
 */
using System;
using Dalronia.Publisher;
namespace Dalronia.Formatting
{
    internal class BorderSettings
    {
        public Boolean HasTop;
        public Boolean TopFlexible = true;
        public Boolean BottomHidden;
        public Boolean RightFlexible = true;
        public Boolean HasBottom;

        public BorderStyle TopStyle;
        public Double TopWidth;

        public BorderStyle RightStyle;
        public Drawing.Colors.ColorValue TopColor;
        public Boolean HasRight;

        public Double RightWidth;
        public Drawing.Colors.ColorValue RightColor;

        public BorderStyle BottomStyle;
        public Double BottomWidth;
        public Drawing.Colors.ColorValue BottomColor;

        public Boolean HasAnyBorder()
        {
            return HasTop || HasRight || HasBottom;
        }

        /// <summary>
        /// True when some present edge is fixed: top or right with its flexible flag off, or bottom
        /// when it is not hidden. Both flexible flags start true.
        /// </summary>
        public Boolean HasSharedEdge()
        {
            return ((HasTop && !TopFlexible) || (HasRight && !RightFlexible) || (HasBottom && !BottomHidden));
        }
    }
}
