/*
 * Wraps the base list's List store with methods typed to TabNode, so callers add, insert, find and
 * index tab nodes without casting; each method forwards to List and adds no checks of its own.
 */
using System;
using System.Collections.Generic;

namespace Ui.Controls
{
    public class ElementCollection : Crownwood.DotNetMagic.Painting.ItemListBase
    {
        public TabNode Add(TabNode value)
        {
            List.Add(value);
            return value;
        }

        public void AddRange(TabNode[] items)
        {
            foreach (TabNode item in items)
            {
                this.Add(item);
            }
        }

        public void Remove(TabNode value)
        {
            List.Remove(value);
        }

        public void Insert(int index, TabNode value)
        {
            List.Insert(index, value);
        }

        public bool Contains(TabNode value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Returns true as soon as one node of items is also held here, so this tests for overlap
        /// rather than for holding all of them; an empty items gives false.
        /// </summary>
        public bool Contains(ElementCollection items)
        {
            foreach (TabNode item in items)
            {
                if (this.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        public TabNode this[int index]
        {
            // The as cast gives null rather than throwing when an entry is not a TabNode.
            get { return List[index] as TabNode; }
            set { List[index] = value as TabNode; }
        }

        public int IndexOf(TabNode value)
        {
            return List.IndexOf(value);
        }
    }
}
