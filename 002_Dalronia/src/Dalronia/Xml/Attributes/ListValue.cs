using System;
using System.Collections.Generic;

namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	using NameComparer = Dalronia.Utils;
    /// <summary>
    /// Represents an attribute holding a list of nested values.
    /// </summary>
    public class ListValue : IAttribute, System.IEquatable<IAttribute>
    {
        #region ---- Private State ----

        private readonly List<IAttribute> items;
        /// <summary>
        /// When set, this text replaces the joined children in the text form; equality and hashing
        /// look only at the children.
        /// </summary>
        private string value;

        #endregion


        #region ---- Constructors ----

        /// <summary>
        /// Constructs an empty list attribute with an initial children space.
        /// </summary>
        /// <param name="initialCapacity">The initial children space.</param>
        public ListValue(int initialCapacity)
        {
            items = new List<IAttribute>(initialCapacity);
        }

        /// <summary>
        /// Constructs an empty list attribute with a literal text taken from the given value.
        /// </summary>
        /// <param name="initialCapacity">The initial children space.</param>
        /// <param name="value">The value whose text is stored.</param>
        public ListValue(int initialCapacity, ParseContext value)
        {
            items = new List<IAttribute>(initialCapacity);
            // Only the text of the context at this moment is kept; a null context throws.
            this.value = value.ToString();
        }

        /// <summary>
        /// Constructs a list attribute with the given children and a literal text.
        /// </summary>
        /// <param name="items">The children to store in the attribute.</param>
        /// <param name="value">The value whose text is stored.</param>
        public ListValue(List<IAttribute> items, ParseContext value)
        {
            // The given list is shared, not copied, so edits made through it by the caller change
            // this value too.
            this.items = items;
            this.value = value.ToString();
        }

        /// <summary>
        /// Constructs an empty list attribute with an initial children space of 8.
        /// </summary>
        public ListValue()
            : this(8) { }


        /// <summary>
        /// Constructs a list attribute holding the given children.
        /// </summary>
        public ListValue(params IAttribute[] items)
        {
            // The array is copied, so the list is independent of it; no arguments give an empty
            // list.
            this.items = new List<IAttribute>(items);
        }


        #endregion




        #region ---- Public Properties ----

        /// <summary>
        /// Returns the list of all nested attributes.
        /// </summary>
        public List<IAttribute> Items
        {
            get { return items; }
        }


        /// <summary>
        /// Gets or sets the literal text of the attribute.
        /// </summary>
        public string Text
        {
            get { return value; }
            // Setting null makes the text form fall back to the children joined by spaces.
            set { this.value = value; }
        }

        #endregion

        public int Type
        {
            get
            {
                // A fixed kind code; MixedAttribute uses -5.
                return -6;
            }
        }
        /// <summary>
        /// Writes the text form of the attribute.
        /// </summary>
        /// <param name="writer">The writer where the text is stored.</param>
        public void ToString(ValueWriter writer)
        {
            if (value != null)
            {
                writer.Append(value);
                return;
            }

            // Null slots write nothing and get no separator, so [a, null, b] gives "a b" rather
            // than "a  b".
            bool useSeparator = false;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] != null)
                {
                    if (useSeparator)
                        writer.Append(' ');
                    else
                        useSeparator = true;
                    items[i].ToString(writer);
                }
            }
        }



        #region ---- IEquatable<ListValue> Members ----

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">An object to compare to this instance.</param>
        /// <returns>true if other is a List Value and has the same value 
        ///  as this instance; otherwise, false.</returns>
        public bool Equals(ListValue other)
        {
            if (object.ReferenceEquals(other, null))
                return false;
            if (object.ReferenceEquals(other, this))
                return true;
            if (other.items.Count != items.Count)
                return false;
            // Position by position, so order counts, and a null slot matches only according to
            // NameComparer.
            for (int i = 0; i < items.Count; ++i)
                if (!NameComparer.Equals(items[i], other.items[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if obj is a List Value and has the same value 
        /// as this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A MixedAttribute with the same children is not a ListValue, so it compares unequal.
            return Equals(obj as ListValue);
        }

        /// <summary>
        /// Returns the hash code of this instance.
        /// </summary>
        /// <returns>An hash code value for the attribute containing all children hash 
        ///  codes as an exclusive OR.</returns>
        public override int GetHashCode()
        {
            // Order-free XOR of non-null children: hashes 6 and 3 give 5, and an empty list gives
            // 0.
            int hash = 0;
            foreach (IAttribute item in items)
                if (item != null)
                    hash ^= item.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Returns a string representation of this attribute.
        /// </summary>
        /// <returns>A string representing all children, separeted by space.</returns>
        public override string ToString()
        {
            ValueWriter writer = new ValueWriter();
            ToString(writer);
            return writer.ToString();
        }





        #endregion








        #region IEquatable<AttributeValue> Members

        public bool Equals(IAttribute other)
        {
            return Equals(other as ListValue);
        }

        #endregion
    }
}
