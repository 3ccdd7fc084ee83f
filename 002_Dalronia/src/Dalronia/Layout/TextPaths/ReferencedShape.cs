/*
 * Resolves a shape's type reference through the renderer's definitions and copies in any value the
 * shape left unset. Load loads this shape, then the referenced element, then merges, so both sides
 * hold parsed values when MergeFrom compares them.
 */
namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Layout;
    using Dalronia.Xml;
    using ElementNode = Dalronia.Components.ElementNode;

    /// <summary>
    /// A shape that inherits missing geometry, styles and bounds from another element named by an
    /// id attribute (a v:shape and the v:shapetype its type names).
    /// </summary>
    internal class ReferencedShape : VmlShape
    {
        /// <summary>
        /// The referenced element, set only when the lookup found a LayoutBox.
        /// </summary>
        private LayoutBox reference;
        
        public ReferencedShape(QualifiedName name, IXmlNode parent, XmlTree content) : base(name, parent, content) { }
        
        public static new ElementNode Create(QualifiedName name, IXmlNode parent, XmlTree content)
        {
            return new ReferencedShape(name, parent, content);
        }
        
        public override void Load(SvgRenderer context)
        {
            if (loaded)
            {
                return;
            }
            base.Load(context);
            string id = this.Attributes.Get(context.AttributeNames.ShapeType) == null ? null : this.Attributes.Get(context.AttributeNames.ShapeType).ToString();
            IXmlNode target = null;
            if (id != null)
            {
                // The first character of the attribute text is dropped before the lookup, so the
                // id needs at least one character.
                context.Definitions.TryGetValue(id.Remove(0, 1), out target);
            }
            // If nothing is found, or the target is not a LayoutBox, the shape keeps only its own
            // values.
            if ((this.reference = target as LayoutBox) == null)
            {
                return;
            }
            this.reference.Load(context);
            this.MergeFrom(context);
        }
        
        private void MergeFrom(SvgRenderer context)
        {
            // Own values win. Bounds falls back to the reference and then to a 0–1000 box, so it
            // is set after merging.
            this.bounds = this.bounds ?? this.reference.bounds ?? new BoundingBox(0, 0, 1000, 1000);
            this.overflow = this.overflow ?? this.reference.overflow;
            this.viewport = this.viewport ?? this.reference.viewport;
            this.auxiliaryValues = this.auxiliaryValues ?? this.reference.auxiliaryValues;
            // Height ratios merge slot by slot, indexing the reference's array with this array's
            // length.
            for (int i = 0; i < this.heightRatios.Length; i++)
            {
                this.heightRatios[i] = this.heightRatios[i] ?? this.reference.heightRatios[i];
            }
            this.strokeStyle.Inherit(context, reference.strokeStyle);
            this.fillStyle.Inherit(context, reference.fillStyle);
            this.viewBox.MergeFrom(context, reference.viewBox);
            this.transform = this.transform ?? this.reference.transform;
        }
    }
}
