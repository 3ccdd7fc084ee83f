/*
 * Keeps an ordered list of tab stops that callers add, prepend, index, sort by position and search
 * by position.
 */
using System;
using System.Collections.Generic;
using Dalronia.Formatting.Layout;

namespace Dalronia.Numbering
{
    class TabStopCollection
    {
        public TabStopCollection(int capacity)
        {
            tabs = new List<Tab>(capacity);
        }

        List<Tab> tabs;
        /// <summary>
        /// Prepends a tab with no leader; the position goes through the Tab setter, so passing 360
        /// reads back as 18.
        /// </summary>
        public void InsertAtStart(double position, TabStopKind alignment)
        {
            var tab = new Tab();
            tab.Position = position;
            tab.Alignment = alignment;
            tab.Leader = LeaderKind.None;
            tabs.Insert(0, tab);
        }

        public void Add(Tab tab)
        {
            tabs.Add(tab);
        }

        public Tab this[int index]
        {
            get
            {
                return tabs[index];
            }
            set
            {
                tabs[index] = value;
            }
        }
        public int Count
        {
            get
            {
                return tabs.Count;
            }
        }
        public void Sort()
        {
            // Sorting is skipped for 0 or 1 tabs; List.Sort is unstable, so tabs at equal
            // positions may change order.
            if (tabs.Count > 1)
                tabs.Sort(new TabPositionComparer());
        }
        public bool Contains(double position)
        {
            // Compares with exact double equality against the read-back Position, which is the
            // stored value divided by 20.
            foreach (var tab in tabs)
            {
                if (tab.Position == position)
                    return true;
            }
            return false;
        }
    }

    class TabPositionComparer : IComparer<Tab>
    {
        public int Compare(Tab x, Tab y)
        {
            return x.Position.CompareTo(y.Position);
        }
    }
}
