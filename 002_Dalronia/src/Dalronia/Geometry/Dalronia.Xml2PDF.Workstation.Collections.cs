namespace Dalronia.Collections
{
    /// <summary>
    /// Represents a bidirectional sequence of elements.
    /// </summary>
    /// <typeparam name="T">Refers to the type of the objects that make up the sequence.</typeparam>
    public class NodeGrid<T> : System.Collections.IEnumerable
    {
        private System.Collections.Generic.List<T> items;
        private Side direction;

        /// <summary>
        /// Initializes an instance of the <see cref="NodeGrid{T}"/> class.
        /// </summary>
        /// <param name="items">Reference to the sequence of items.</param>
        /// <param name="direction">The intrinsic direction of the sequence.</param>
        public NodeGrid(System.Collections.Generic.List<T> items, Side direction)
        {
            // The list is kept by reference, so later changes to it show through this sequence.
            this.items = items;
            this.direction = direction;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="NodeGrid{T}"/> class.
        /// </summary>
        /// <param name="items">Reference to the sequence of items.</param>
        /// <param name="direction">The intrinsic direction of the sequence.</param>
        public NodeGrid(System.Collections.Generic.IEnumerable<T> items, Side direction)
        {
            // The items are copied once, so later changes to the source enumeration are not seen.
            this.items = new System.Collections.Generic.List<T>(items);
            this.direction = direction;
        }

        /// <summary>
        /// Gets the first item of the sequence in the specified direction.
        /// </summary>
        /// <param name="side">The direction.</param>
        public T First(Side side)
        {
            // On an empty sequence both First and Last throw ArgumentOutOfRangeException from the
            // list.
            return this[0, side];
        }

        /// <summary>
        /// Gets the last item of the sequence in the specified direction.
        /// </summary>
        /// <param name="side">The direction.</param>
        public T Last(Side side)
        {
            return this[Count - 1, side];
        }

        /// <summary>
        /// Gets the item at the specified position in the specified direction.
        /// </summary>
        public T this[int index, Side side]
        {
            get
            {
                // Reading along the stored direction indexes directly, and reading against it
                // mirrors the index. With Count 5, index 1 on the opposite side reads items[3]. A
                // side that is neither the same nor opposite throws InvalidOperationException.
                if (side == direction)
                {
                    return items[index];
                }
                else if (SideHelper.IsOpposite(direction, side))
                {
                    return items[Count - index - 1];
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            set
            {
                if (side == direction)
                {
                    items[index] = value;
                }
                else if (SideHelper.IsOpposite(direction, side))
                {
                    items[Count - index - 1] = value;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Gets the total number of the items that are in the sequence.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a base list.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumeration always follows the stored order, whatever side is used for indexing.
            return items.GetEnumerator();
        }
    }
}
