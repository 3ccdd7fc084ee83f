/*
 * Holds two values of T under a Side fixed at construction: one for that side, one for any key
 * that Sides.IsOpposite pairs with it. The indexer reads and writes through the same two checks,
 * and every other key throws ArgumentException. As a class, one instance is shared by every
 * holder.
 */
using System;


namespace Dalronia.Arabic
{
    using Sides = Dalronia.SideHelper;

    internal class SidePair<T>
    {
        private T sideValue;

        private T oppositeValue;

        private readonly Side side;

        public SidePair(T sideValue, T oppositeValue, Side side)
        {
            this.sideValue   = sideValue;
            this.oppositeValue = oppositeValue;
            this.side    = side;
        }

        public T this[Side key]
        {
            get
            {
                // Equality is tested before the opposite check, so the stored side always reaches
                // sideValue first.
                if (key == this.side)
                    return this.sideValue;
                if (Sides.IsOpposite(key, this.side))
                    return this.oppositeValue;
                throw new ArgumentException("Invalid side.");
            }
            set
            {
                if (key == this.side)
                {
                    this.sideValue = value;
                    return;
                }
                if (Sides.IsOpposite(key, this.side))
                {
                    this.oppositeValue = value;
                    return;
                }
                throw new ArgumentException("Invalid side.");
            }
        }
    }
}
