using Dalronia.Formatting.Layout;

namespace Dalronia.Numbering
{
    // The tab's placement in the layout (moved out of Tab.cs unchanged: it needs LayoutBox).
    partial class Tab
    {
        /// <summary>
        /// Right maps to End and left to Start. Any other kind also gives Start.
        /// </summary>
        public LayoutBox.Alignment2 LayoutAlignment
        {
            get
            {
                switch (alignment)
                {
                    case TabStopKind.Center:
                        return LayoutBox.Alignment2.Center;
                    case TabStopKind.Right:
                        return LayoutBox.Alignment2.End;
                    case TabStopKind.Left:
                        return LayoutBox.Alignment2.Start;
                    default:
                        return LayoutBox.Alignment2.Start;
                }
            }
        } //выравнивание  
    }
}
