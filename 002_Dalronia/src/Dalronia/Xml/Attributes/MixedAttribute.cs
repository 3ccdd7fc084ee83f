using System.Collections.Generic;

namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	using NameComparer = Dalronia.Utils;
    /// <summary>
    /// Represents a mixed value attribute.
    /// </summary>
    public class MixedAttribute : IAttribute, System.IEquatable<IAttribute>
    {
        #region ---- Private State ----

        private readonly List<IAttribute> items;
        /// <summary>
        /// When not null, this text is written verbatim in place of the children; it plays no part
        /// in Equals or GetHashCode.
        /// </summary>
        private string value;

        #endregion

        #region ---- Constructors ----

        /// <summary>
        /// Constructs an empty mixed attribute with an initial children space.
        /// </summary>
        /// <param name="initialCapacity">The initial children space.</param>
        public MixedAttribute(int initialCapacity)
        {
            items = new List<IAttribute>(initialCapacity);
        }

        /// <summary>
        /// Constructs an empty mixed attribute with a literal text taken from the given value.
        /// </summary>
        /// <param name="initialCapacity">The initial children space.</param>
        /// <param name="value">The value whose text is stored.</param>
        public MixedAttribute(int initialCapacity, ParseContext value)
        {
            items = new List<IAttribute>(initialCapacity);
            // Keeps the text of the context as it reads now; a null context throws here.
            this.value = value.ToString();
        }

        /// <summary>
        /// Constructs a mixed attribute with the given children and a literal text.
        /// </summary>
        /// <param name="items">The children to store in the attribute.</param>
        /// <param name="value">The value whose text is stored.</param>
        public MixedAttribute(List<IAttribute> items, ParseContext value)
        {
            // The list is kept by reference, not copied, so the caller's later changes show here;
            // a null list is not rejected.
            this.items = items;
            this.value = value.ToString();
        }

        /// <summary>
        /// Constructs an empty mixed attribute with an initial children space of 8.
        /// </summary>
        public MixedAttribute()
            : this(8) { }


        /// <summary>
        /// Constructs a mixed attribute holding the given children.
        /// </summary>
        public MixedAttribute(params IAttribute[] items)
        {
            // Copies the array, so later changes to it do not show here; with no arguments the
            // list starts empty.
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
        /// Accesses to the nested attributes.
        /// </summary>
        /// <param name="index">The index of the specified attribute.</param>
        /// <returns>The specified attribute, or null if it is of another kind.</returns>
        public SimpleAttribute this[int index]
        {
            // Yields null both for a child of another kind and for a null slot; an index outside
            // the list throws.
            get { return items[index] as SimpleAttribute; }
        }

        /// <summary>
        /// Gets or sets the literal text of the attribute.
        /// </summary>
        public string Text
        {
            get { return value; }
            set { this.value = value; }
        }


        #endregion

        public int Type
        {
            get
            {
                // A fixed kind code; ListValue uses -6.
                return -5;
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

            // A space goes only between written children and null slots are skipped, so [a, null,
            // b] writes "a b" and an empty list writes nothing.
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


        #region ---- IEquatable<MixedAttribute> Members ----

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">An object to compare to this instance.</param>
        /// <returns>true if other is a Mixed Attribute and has the same value 
        ///  as this instance; otherwise, false.</returns>
        public bool Equals(MixedAttribute other)
        {
            if (object.ReferenceEquals(other, null))
                return false;
            if (object.ReferenceEquals(other, this))
                return true;
            if (other.items.Count != items.Count)
                return false;
            // Children are matched by position, so the same children in another order are not
            // equal.
            for (int i = 0; i < items.Count; ++i)
                if (!NameComparer.Equals(items[i], other.items[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare to this instance.</param>
        /// <returns>true if obj is a Mixed Attribute and has the same value 
        /// as this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a MixedAttribute, including a ListValue with the same children,
            // compares unequal.
            return Equals(obj as MixedAttribute);
        }

        /// <summary>
        /// Returns the hash code of this instance.
        /// </summary>
        /// <returns>An hash code value for the attribute containing all children hash 
        ///  codes as an exclusive OR.</returns>
        public override int GetHashCode()
        {
            // XOR ignores order and null slots; hashes 5 and 3 give 6, and two children with equal
            // hashes cancel to 0, as an empty list does.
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
            return Equals(other as MixedAttribute);
        }

        #endregion
    }
}
