/*
 * Holds tab stop settings and an ordered list of them. Tab keeps a position, a leader style and an
 * alignment kind, and maps the alignment to a layout anchor. TabStopList wraps a List<Tab>, lets
 * callers append a tab or push one to the front, and sorts the tabs by Position through
 * TabPositionComparer.
 */
namespace Dalronia.Document
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Dalronia.IO;
    using Dalronia.Xml;
    using TabStopKind = Dalronia.Numbering.TabStopKind;
    using UnderlineStyle = Dalronia.Numbering.LeaderKind;

    namespace Styling
    {
        using Dalronia.Formatting;
        using Dalronia.Formatting.Layout;

        public class Tab
        {
            /// <summary>
            /// Raw stored position. The Position getter divides it by 20, while the setter writes
            /// it unchanged.
            /// </summary>
            private double position;

            public UnderlineStyle Leader
            {
                get { return leader; }
                set { leader = value; }
            }

            private UnderlineStyle leader = UnderlineStyle.None;

            public double Position
            {
                get
                {
                    // For example, a stored 720 reads back as 36.
                    return position / 20;
                }
                set
                {
                    position = value;
                }
            }

            public TabStopKind Alignment
            {
                get { return alignment; }
                set { alignment = value; }
            }

            private TabStopKind alignment = TabStopKind.Left;

            public CellLayout.Alignment2 TextAnchor
            {
                get
                {
                    // Center maps to Center, Right to End and Left to Start; any other kind falls
                    // through to Start below.
                    switch (alignment)
                    {
                        case TabStopKind.Center:
                            return CellLayout.Alignment2.Center;
                        case TabStopKind.Right:
                            return CellLayout.Alignment2.End;
                        case TabStopKind.Left:
                            return CellLayout.Alignment2.Start;
                    }
                    return CellLayout.Alignment2.Start;
                }
            }
        }
    }

    namespace Styling
    {
        using System.Collections.Generic;

        public class TabStopList
        {
            public TabStopList(int capacity)
            {
                tabs = new List<Tab>(capacity);
            }

            /// <summary>
            /// Builds a tab with no leader and puts it at index 0, which shifts every existing tab
            /// one place later; calling Sort afterwards restores position order.
            /// </summary>
            public void InsertLeadingTab(double position,  TabStopKind alignment )
            {
                Tab t = new Tab();
                t.Position = position;
                t.Alignment = alignment ;
                t.Leader = UnderlineStyle.None;
                tabs.Insert(0, t);
            }

            public void Add(Tab tab)
            {
                tabs.Add(tab);
            }

            public Tab this[int index]
            {
                get { return tabs[index]; }
                set { tabs[index] = value; }
            }

            public int Count
            {
                get { return tabs.Count; }
            }

            /// <summary>
            /// Orders tabs in place by Position; List.Sort is not stable, so tabs that compare
            /// equal may swap places.
            /// </summary>
            public void Sort()
            {
                tabs.Sort(new TabPositionComparer() );
            }

            private List<Tab> tabs;
        }

        public class TabPositionComparer : IComparer<Tab>
        {
            public int Compare(Tab first, Tab second)
            {
                // The difference is truncated to int, so positions less than one unit apart, such
                // as 3.2 and 3.9, compare as equal.
                return (int)(first.Position - second.Position);
            }
        }
    }
}
