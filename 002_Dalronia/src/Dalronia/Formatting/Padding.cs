/*
 * Represents a padding as a length plus an enabled flag, compared by value. PaddingBuilder, itself
 * a Padding, gathers the two values from several sources, where an equal or higher priority
 * overrides. Its Create then either returns an equal instance already held in a shared set,
 * counting the reuse, or makes a new one. The builder resets itself after each Create so it can
 * build the next value.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Formatting.Contents;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    public partial class Padding : IEquatable<Padding>
    {
        private double length;
        private bool enabled;

        public Padding(double length, bool enabled)
        {
            this.length = length;
            this.enabled = enabled;
        }

        #region EmptyPadding...
        /// <summary>
        /// Parameterless constructor reached by PaddingBuilder's implicit base call; its fields
        /// start at 0 and false until Reset runs.
        /// </summary>
        private Padding()
        {

        }
        /// <summary>
        /// Zero length and enabled, the same values a freshly reset builder holds.
        /// </summary>
        public static readonly Padding Empty = new Padding(0, true);
        #endregion

        #region PaddingBuilder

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

            public void SetLength(double length, int priority)
            {
                // Ties go to the later call: a length set at priority 2 after an earlier priority
                // 2 replaces it, while one at priority 1 does not. SetEnabled follows the same
                // rule.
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
            public Padding Create()
            {
                Padding result;
                // The builder acts as its own lookup key, since it is a Padding holding the
                // collected fields. A hit returns the stored instance and bumps its count; a miss
                // stores a fresh copy with count 1, never the builder itself.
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
                // Clears values and priorities so the next build starts from the same state as
                // Empty.
                Reset();
                return result;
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
        /// True for null or zero-length padding; otherwise true only when the item is both first
        /// and last and the padding is enabled.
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
        /// Uses the same two fields as Equals, so equal paddings hash alike, which the set lookup
        /// in Create depends on.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((length.GetHashCode()) * 397) ^ enabled.GetHashCode();
            }
        }

        /// <summary>
        /// The parameter is a Padding despite its name, and a zero length counts as empty whatever
        /// the enabled flag.
        /// </summary>
        public static bool IsNullOrEmpty(Padding length)
        {
            return length == null || length.length == 0;
        }
        #endregion

    }
}
