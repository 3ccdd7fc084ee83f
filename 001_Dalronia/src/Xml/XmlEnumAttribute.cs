/*
 * Base class for enumerated XML attributes. Subclasses set the protected integer enumValue while
 * parsing, and callers read it through Value or by implicit conversion to int.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml
{
    //Base attribute class for all Xml enum values
    internal abstract class XmlEnumAttribute : XmlAttribute
    {
        protected int enumValue;

        public XmlEnumAttribute(XmlLoader context) : base(context) { }
        public XmlEnumAttribute(XmlLoader context, string value) : base(context, value) { }
        public XmlEnumAttribute(XmlLoader context, string value, string name) : base(context, value, name) { }
        public XmlEnumAttribute(XmlLoader context, string value, bool flag) : base(context, value, flag) { }
        public int Value { get { return enumValue; } }
        /// <summary>
        /// The conversion reads attribute.Value directly, so a null attribute throws.
        /// </summary>
        public static implicit operator int(XmlEnumAttribute attribute) { return attribute.Value; }
    }
}
