/*
 * Tab stop pairing an alignment with an offset, ordered by offset so arrays of stops sort.
 */
namespace Dalronia.Xml.FO.Elements.Tabs
{
    using System;

    internal struct Tab : IComparable
    {
        public TabAlignment Alignment;
        public double Offset;

        int IComparable.CompareTo(object other)
        {
            Tab tab = (Tab) other;
            return this.Offset.CompareTo(tab.Offset);
        }
    }
}
