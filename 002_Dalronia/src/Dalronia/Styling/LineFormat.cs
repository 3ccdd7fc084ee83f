/*
 * Mutable value type holding a line's integer width and border style;
 * StyleConverter.ApplyLineFormat fills it from attributes and stores it under
 * StyleKeys.LineFormatKey.
 */
using Dalronia.Xml.Attributes;
using BorderStyleAttribute = Dalronia.Xml.ValueParsers.BorderStyleAttribute;

namespace Dalronia.Styling
{
    internal struct LineFormat
    {
        private int _width;
        private BorderStyleAttribute _type;

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public BorderStyleAttribute Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
