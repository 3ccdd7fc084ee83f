/*
 * Keeps the same two values and side checks as the class form, but as a struct, so each copy holds
 * its own values and a set through a copy leaves the original untouched.
 */
using System;


namespace Dalronia.Arabic
{
    using Sides = Dalronia.SideHelper;

    internal struct ValueSidePair<T>
    {
        private T sideValue;

        private T oppositeValue;

        /// <summary>
        /// Readonly, so which key maps to which value is fixed at construction; only the two values
        /// can change.
        /// </summary>
        private readonly Side side;

        public ValueSidePair(T sideValue, T oppositeValue, Side side)
        {
            this.sideValue   = sideValue;
            this.oppositeValue = oppositeValue;
            this.side    = side;
        }

        public T this[Side key]
        {
            get
            {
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
