/*
 * A shape that adds a pre-render hook to FormulaShape; its constructor and Init pass straight
 * through to the base class.
 */
namespace Dalronia.XML.Shapes  {
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    internal class GeometryShape : FormulaShape {
        /// <summary>
        /// Empty by default; Render calls it before the base rendering, so a subclass can override
        /// it to run its own step first.
        /// </summary>
        public virtual void OnRendering() {
        }
        public GeometryShape(AttributeKey name, NodeContext context, NodeSource source) : 
                base(name, context, source) {
        }
        
        public override void Render(Dalronia.Drawing.Document.ContentWriter writer) {
            this.OnRendering();
            base.Render(writer);
        }
        
        internal override void Init() {
            base.Init();
        }
    }
}
