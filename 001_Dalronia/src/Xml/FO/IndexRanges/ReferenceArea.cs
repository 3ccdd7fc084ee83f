/*
 * Creates a flow container that reports the footnote-body display class and weak break behaviour,
 * and that re-parents its element to the parent area's element when constructed.
 */
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.PropertyName;
    internal class ReferenceArea : FlowContainer
    {
        public ReferenceArea(IArea parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
            // Setting the parent here links the element to the parent area's element as soon as
            // the area is built.
            this.element.SetParent(parent.Element);
        }
        public static IArea Create(FoElement element, IArea parent, LayoutState state)
        {
            return new ReferenceArea(parent, element, state.State);
        }
        public override AreaKind Display
        {
            get
            {
                return AreaClasses.FootnoteBody;
            }
        }
        public override IAreaBehavior Behavior
        {
            get
            {
                return BreakKind.Weak;
            }
        }
    }
}
