/*
 * Stores style values for one tag under an owner. It keeps a flat map of attribute values and a
 * map of per-node-kind groups, each map a ChainedDictionary exposed directly to callers.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Styles
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class StyleTable
    {
        private readonly TextAlignMode owner;
        private readonly Tag name;
        /// <summary>
        /// Nothing in this class fills groups, so entries reach it only through the Groups
        /// property.
        /// </summary>
        private readonly ChainedDictionary<NodeKind, ChainedDictionary<AttributeFactory, AttributeValue>> groups;
        private readonly ChainedDictionary<AttributeFactory, AttributeValue> values;

        public StyleTable(TextAlignMode owner, Tag name)
        {
            this.owner = owner;
            this.name = name;
            groups = new ChainedDictionary<NodeKind, ChainedDictionary<AttributeFactory, AttributeValue>>();
            values = new ChainedDictionary<AttributeFactory, AttributeValue>();
        }

        public TextAlignMode Owner
        {
            get { return owner; }
        }

        public Tag Name
        {
            get { return name; }
        }

        public ChainedDictionary<NodeKind, ChainedDictionary<AttributeFactory, AttributeValue>> Groups
        {
            get { return groups; }
        }

        public ChainedDictionary<AttributeFactory, AttributeValue> Values
        {
            get { return values; }
        }

        /// <summary>
        /// Adds each pair to values only, in the collection's enumeration order; groups is left
        /// untouched.
        /// </summary>
        public void AddAll(AttributeCollection2 attributes)
        {
            foreach (KeyValuePair<AttributeFactory, AttributeValue> pair in attributes)
            {
                values.Add(pair.Key, pair.Value);
            }
        }
    }
}
