/*
 * Holds ImagePanel items in the base list's List store and forwards each typed call to it; its
 * indexer has no setter, so entries change only through Add, AddRange, Insert and Remove.
 */
using System;
using System.Collections.Generic;

namespace Ui.Controls
{
    public class FieldCollection : Crownwood.DotNetMagic.Painting.ItemListBase
    {
        public ImagePanel Add(ImagePanel value)
        {
            List.Add(value);
            return value;
        }

        public void AddRange(ImagePanel[] items)
        {
            foreach (ImagePanel item in items)
            {
                this.Add(item);
            }
        }

        public void Remove(ImagePanel value)
        {
            List.Remove(value);
        }

        public void Insert(int index, ImagePanel value)
        {
            List.Insert(index, value);
        }

        public bool Contains(ImagePanel value)
        {
            return List.Contains(value);
        }

        public ImagePanel this[int index]
        {
            // The as cast gives null rather than throwing when an entry is not an ImagePanel.
            get { return List[index] as ImagePanel; }
        }

        public int IndexOf(ImagePanel value)
        {
            return List.IndexOf(value);
        }
    }
}
