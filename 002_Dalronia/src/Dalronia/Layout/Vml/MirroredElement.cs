using Dalronia.Xml;

namespace Dalronia.Layout
{
    /// <summary>
    /// The VML shape kind whose rotation SvgRenderer.ApplyTransformAttributes turns the other way
    /// (twin: the Charting2 renderer's MirroredElement, which stands nowhere either); no caller
    /// names more of it than the type.
    /// </summary>
    internal class MirroredElement : LayoutBox
    {
        public MirroredElement(QualifiedName name, IXmlNode parent, XmlTree content) : base(name, parent, content)
        {
        }
    }
}
