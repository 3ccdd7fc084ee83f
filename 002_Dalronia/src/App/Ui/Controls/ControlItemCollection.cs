/*
 * Typed access to the inherited List for ControlItem2 values; each member forwards to List, and
 * AddRange and the collection Contains loop over the single-item members.
 */
using System;
using App.Ui.Styling;

namespace App.Ui.Controls
{
    class ControlItemCollection : App.Ui.Styling.ControlCollectionBase
    {
        public ControlItem2 Add(ControlItem2 value)
        {
            List.Add(value);
            // Returns the argument so callers can add it and keep it in one expression.
            return value;
        }

        public void AddRange(ControlItem2[] items)
        {
            foreach (ControlItem2 item in items)
            {
                Add(item);
            }
        }

        public void Remove(ControlItem2 value)
        {
            List.Remove(value);
        }

        public void Insert(int index, ControlItem2 value)
        {
            List.Insert(index, value);
        }

        public bool Contains(ControlItem2 value)
        {
            return List.Contains(value);
        }

        public bool Contains(ControlItemCollection items)
        {
            foreach (ControlItem2 item in items)
            {
                // True on the first shared item, not only when all match; an empty argument gives
                // false.
                if (Contains(item))
                    return true;
            }

            return false;
        }

        public ControlItem2 this[int index]
        {
            // The as cast yields null, not an exception, for a non-ControlItem2 element.
            get { return List[index] as ControlItem2; }
            set { List[index] = value; }
        }

        public int IndexOf(ControlItem2 value)
        {
            return List.IndexOf(value);
        }
    }
}
