using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout.Nodes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    /// <summary>
    /// Immutable pair of padding length and whether it is enabled; equal values compare and hash
    /// alike, so instances can be shared through a Set.
    /// </summary>
    public class Padding : IEquatable<Padding>
    {
        private double length;
        private bool enabled;

        public Padding(double length, bool enabled)
        {
            this.length = length;
            this.enabled = enabled;
        }

        #region EmptyPadding...
        private Padding()
        {

        }
        /// <summary>
        /// Shared default: zero length, enabled. IsNullOrEmpty treats it the same as null, because
        /// only the length is checked.
        /// </summary>
        public static readonly Padding Empty = new Padding(0, true);
        #endregion

        #region PaddingBuilder

        /// <summary>
        /// Mutable builder that stores a value with a priority per field; Create pulls out an
        /// immutable Padding and resets the builder for the next use.
        /// </summary>
        public class PaddingBuilder : Padding
        {
            private readonly Collections.Set<Padding> set;
            private int lengthPriority;
            private int enabledPriority;

            public PaddingBuilder(Set<Padding> set)
            {
                this.set = set;
                Reset();
            }

            /// <summary>
            /// A later call wins when priorities are equal (&gt;=), so attributes read later at the
            /// same level override earlier ones; a lower priority never replaces a higher one.
            /// </summary>
            public void SetLength(double length, int priority)
            {
                if (priority >= lengthPriority)
                {
                    this.length = length;
                    lengthPriority = priority;
                }
            }
            public void SetEnabled(bool enabled, int priority)
            {
                if (priority >= enabledPriority)
                {
                    this.enabled = enabled;
                    enabledPriority = priority;
                }
            }
            public void Reset()
            {
                length = 0;
                lengthPriority = 0;
                enabled = true;
                enabledPriority = 0;
            }
            /// <summary>
            /// With a set, equal paddings are interned: the first one is inserted with count 1, and
            /// each later match returns the stored instance and adds 1 to its count. The lookup
            /// hashes "this" and relies on Padding equality ignoring the builder's priority fields.
            /// </summary>
            public Padding Create()
            {
                Padding result;
                if (set != null)
                {
                    int hash = set.GetHashCode(this);
                    int index = set.FindEntry(this, hash);
                    if (index == -1)
                    {
                        result = new Padding(length, enabled);
                        set.AddEntry(hash, result, 1);
                    }
                    else
                    {
                        result = set.Entries[index].Key;
                        set.Entries[index].value = set.Entries[index].value + 1;
                    }
                }
                else
                    result = new Padding(length, enabled);
                // Reset after every Create so values and priorities never carry over into the next
                // box read through the same builder.
                Reset();
                return result;
            }
        }
        #endregion
        #region PaddingReader
        internal class PaddingReader
        {
            IXmlNode currentNode;
            AttributeNode currentOwner;
            readonly SideMap<PaddingBuilder> builders;
            public PaddingReader(SideMap<PaddingBuilder> builders)
            {
                this.builders = builders;
            }
            public SideMap<PaddingBuilder> Builders
            {
                get { return builders; }
            }
            /// <summary>
            /// Reads padding attributes into the four per-side builders and returns paddings in the
            /// order left, bottom, right, top. Without attributes, or when bit 16 of Depth is
            /// clear, it returns the shared empty paddings unless force is set; with force it
            /// builds from whatever the builders hold.
            /// </summary>
            public IMutableSideValues<Padding> Read(IXmlNode source, AttributeNode owner, bool force)
            {
                if (source == null || source.Attributes == null || (source.Depth & 16) == 0)
                {
                    if (force)
                        return new SideMap<Padding>(builders[Side.Left].Create(), builders[Side.Bottom].Create(), builders[Side.Right].Create(), builders[Side.Top].Create());
                    return BoxModel.EmptyPaddings;
                }
                // Kept in fields so the helpers can resolve values and report unhandled ones; they
                // are cleared again before returning.
                currentNode = source;
                currentOwner = owner;
                // Priorities layer the forms: the shorthand is 1, the physical sides 5, the
                // relative-edge lengths 4 and 6, and conditionality 6. A more specific setting
                // beats a less specific one whatever the attribute order.
                foreach (var attribute in source.Attributes)
                {

                    switch (attribute.Key.Id)
                    {
                        case 3887:
                            ReadLength(attribute, owner.Edges.Left, 5);
                            break;
                        case 3883:
                            ReadLength(attribute, owner.Edges.Bottom, 5);
                            break;
                        case 3888:
                            ReadLength(attribute, currentOwner.Edges.Right, 5);
                            break;
                        case 3892:
                            ReadLength(attribute, currentOwner.Edges.Top, 5);
                            break;
                        case 3880:
                            ReadLength(attribute, currentOwner.Edges.Before, 4);
                            break;
                        case 3882:
                            ReadLength(attribute, currentOwner.Edges.Before, 6);
                            break;
                        case 3881:
                            ReadConditionality(attribute, currentOwner.Edges.Before, 6);
                            break;
                        case 3877:
                            ReadLength(attribute, currentOwner.Edges.After, 4);
                            break;
                        case 3879:
                            ReadLength(attribute, currentOwner.Edges.After, 6);
                            break;
                        case 3878:
                            ReadConditionality(attribute, currentOwner.Edges.After, 6);
                            break;
                        case 3889:
                            ReadLength(attribute, currentOwner.Edges.Start, 4);
                            break;
                        case 3891:
                            ReadLength(attribute, currentOwner.Edges.Start, 6);
                            break;
                        case 3890:
                            ReadConditionality(attribute, currentOwner.Edges.Start, 6);
                            break;
                        case 3884:
                            ReadLength(attribute, currentOwner.Edges.End, 4);
                            break;
                        case 3886:
                            ReadLength(attribute, currentOwner.Edges.End, 6);
                            break;
                        case 3885:
                            ReadConditionality(attribute, currentOwner.Edges.End, 6);
                            break;
                        case 3876:
                            ReadShorthand(attribute, 1);
                            break;
                    }
                }
                currentNode = null;
                currentOwner = null;
                // Create also resets each builder, so the builders are ready for the next element.
                return new SideMap<Padding>(builders[Side.Left].Create(), builders[Side.Bottom].Create(), builders[Side.Right].Create(), builders[Side.Top].Create());
            }
            /// <summary>
            /// Writes a resolved length into the side's builder. A value of type -1 that gives NaN
            /// as a length is still accepted when it is the plain number 0. Any other type goes to
            /// the owner's HandleAttributeBegin.
            /// </summary>
            private void ReadLength(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, Side side, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    double l;
                    switch (value.Type)
                    {
                        case -1:
                            // The flag passes the side along with bit 512, so the length is
                            // resolved against that side of the owner.
                            l = ((LengthAttribute)value).GetLength(AttributeKind.Scale, currentOwner, 512 | (int)side);
                            if (!Double.IsNaN(l))
                            {
                                builders[side].SetLength(l, priority);
                            }
                            else if (value is NumberAttribute && ((NumberAttribute)value).Number == 0)
                            {
                                builders[side].SetLength(0, priority);
                            }
                            break;
                        default:
                            currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode);
                            break;
                    }
                }
            }
            /// <summary>
            /// Type 1 turns the side's padding on and type 2 turns it off; any other type goes to
            /// the owner.
            /// </summary>
            private void ReadConditionality(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, Side side, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    switch (value.Type)
                    {
                        case 1: builders[side].SetEnabled(true, priority); break;
                        case 2: builders[side].SetEnabled(false, priority); break;
                        default: currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode); break;
                    }
                }
            }

            /// <summary>
            /// Shorthand with one to four values, in the order top, right, bottom, left. i counts
            /// the leading non-null items (at most 4). Missing sides fall back as follows: right
            /// and bottom take item 0, and left takes right. For example, two values a and b give
            /// top=a, right=b, bottom=a, left=b.
            /// </summary>
            void ReadShorthand(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    switch (value.Type)
                    {
                        case -6:
                            var items = (ArrayAttribute)value;
                            int i;
                            // The loop has an empty body; it only counts items until the first
                            // null.
                            for (i = 0; i < 4 && items.Items[i] != null; i++) ;
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[0]), currentOwner.Edges.Top, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 1 ? 1 : 0]), currentOwner.Edges.Right, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 2 ? 2 : 0]), currentOwner.Edges.Bottom, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 3 ? 3 : i > 1 ? 1 : 0]), currentOwner.Edges.Left, priority);
                            break;
                        default:
                            currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode);
                            break;
                    }
                }
            }
        }
        #endregion
        public double Length
        {
            get { return length; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }
        /// <summary>
        /// Applies when the padding is null or zero, or when it is enabled and the box is both
        /// first and last.
        /// </summary>
        public bool ShouldApply(bool first, bool last)
        {
            return IsNullOrEmpty(this) || first && last && enabled;
        }


        #region comparison
        public bool Equals(Padding other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return
                other.length == length &&
                other.enabled == enabled;
        }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other as Padding);
        }

        /// <summary>
        /// Uses the same fields as Equals, which keeps interning in PaddingBuilder.Create
        /// consistent.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((length.GetHashCode()) * 397) ^ enabled.GetHashCode();
            }
        }

        public static bool IsNullOrEmpty(Padding length)
        {
            return length == null || length.length == 0;
        }
        #endregion

    }
}
