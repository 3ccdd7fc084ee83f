/*
 * Gives the inherited List typed StatusPanel add, insert, remove, search and indexing, each call
 * forwarding straight to it.
 */
using System;
using System.Linq;
namespace Ui.Controls
{
    class ControlItemCollection : Crownwood.DotNetMagic.Painting.ItemListBase
    {
        public StatusPanel Add(StatusPanel value)
        {
            List.Add(value);
            // Returns the same panel so a caller can add it and keep using it in one expression.
            return value;
        }

        public void AddRange(StatusPanel[] panels)
        {
            // Adds panels in array order, one at a time.
            foreach (StatusPanel panel in panels)
                Add(panel);
        }

        public void Remove(StatusPanel value)
        {
            List.Remove(value);
        }

        public void Insert(int index, StatusPanel value)
        {
            List.Insert(index, value);
        }

        public bool Contains(StatusPanel value)
        {
            return (List.Contains(value));
        }

        public StatusPanel this[int index]
        {
            // An entry that is not a StatusPanel comes back as null rather than throwing.
            get { return (List[index] as StatusPanel); }
        }

        public int IndexOf(StatusPanel value)
        {
            return (List.IndexOf(value));
        }
    }
}
