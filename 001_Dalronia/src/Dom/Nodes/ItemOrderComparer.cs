/*
 * Orders OrderedItem instances by the integer n034B of their n0332 member, placing items whose
 * n0332 is null before all others and treating two such items as equal.
 */
namespace Dalronia.Dom.Nodes
{

    internal class ItemOrderComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            OrderedItem first = (OrderedItem)x;
            OrderedItem second = (OrderedItem)y;
            if (first.n0332 == null)
            {
                if (second.n0332 == null)
                {
                    return 0;
                }
                return -1;
            }
            if (second.n0332 == null)
            {
                return 1;
            }
            return first.n0332.n034B - second.n0332.n034B;
        }
    }

}
