/*
 * Keeps the attribute values set on one element, split by how far each value reaches: the element
 * itself, its direct children, all descendants, or inheriting elements. Set stores values at once,
 * while SetPending stages them for ApplyPending, which copies every staged map into its matching
 * live map. The child, descendant, inherited and pending maps are created only when first written,
 * so a null map means nothing of that kind was set. Clone copies the live maps into new
 * dictionaries, along with Level and the empty flag, but leaves the staged values behind.
 */
using System.Collections.Generic;

namespace Dalronia.Xml.Formatting
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Attribute values of an element together with those passed on to its children, descendants and inheritors.
    /// </summary>
    internal class ScopedAttributes
    {
        /// <summary>
        /// Within this class, level is only stored, read through Level and carried over by Clone.
        /// </summary>
        private int level;
        private readonly Dictionary<INode, AttributeValue> attributes;
        /// <summary>
        /// Staged counterpart of attributes, filled by SetPending and merged by ApplyPending. Like
        /// the other pending maps, it is not copied by Clone.
        /// </summary>
        private Dictionary<INode, AttributeValue> pendingAttributes;
        private Dictionary<INode, AttributeValue> descendantAttributes;
        private Dictionary<INode, AttributeValue> childAttributes;
        private Dictionary<INode, AttributeValue> inheritedAttributes;
        private Dictionary<INode, AttributeValue> pendingDescendantAttributes;
        private Dictionary<INode, AttributeValue> pendingChildAttributes;
        private Dictionary<INode, AttributeValue> pendingInheritedAttributes;
        /// <summary>
        /// Starts true and turns false on the first Set or SetPending call, even if the staged
        /// values are never applied; nothing sets it back.
        /// </summary>
        private bool isEmpty = true;

        public ScopedAttributes()
        {
            attributes = new Dictionary<INode, AttributeValue>();
            level = 0;
        }

        protected ScopedAttributes(ScopedAttributes source)
        {
            isEmpty = source.isEmpty;
            if (source.attributes != null)
            {
                attributes = new Dictionary<INode, AttributeValue>(source.attributes);
            }
            if (source.childAttributes != null)
            {
                childAttributes = new Dictionary<INode, AttributeValue>(source.childAttributes);
            }
            if (source.descendantAttributes != null)
            {
                descendantAttributes = new Dictionary<INode, AttributeValue>(source.descendantAttributes);
            }
            if (source.inheritedAttributes != null)
            {
                inheritedAttributes = new Dictionary<INode, AttributeValue>(source.inheritedAttributes);
            }
            level = source.level;
        }

        /// <summary>
        /// A later call with the same name overwrites the earlier value in each map it reaches.
        /// When scope contains ScopeFlags.None, the value goes only into attributes and every other
        /// flag in scope is ignored. Otherwise Children, Descendants and Inherited can be combined,
        /// and the value is stored in each matching map.
        /// </summary>
        internal void Set(INode name, AttributeValue value, ScopeFlags scope)
        {
            isEmpty = false;
            if ((scope & ScopeFlags.None) != 0)
            {
                attributes[name] = value;
                return;
            }
            if ((scope & ScopeFlags.Children) != 0)
            {
                if (childAttributes == null)
                {
                    childAttributes = new Dictionary<INode, AttributeValue>();
                }
                childAttributes[name] = value;
            }
            if ((scope & ScopeFlags.Descendants) != 0)
            {
                if (descendantAttributes == null)
                {
                    descendantAttributes = new Dictionary<INode, AttributeValue>();
                }
                descendantAttributes[name] = value;
            }
            if ((scope & ScopeFlags.Inherited) != 0)
            {
                if (inheritedAttributes == null)
                {
                    inheritedAttributes = new Dictionary<INode, AttributeValue>();
                }
                inheritedAttributes[name] = value;
            }
        }

        /// <summary>
        /// Mirrors Set but writes into the pending maps, so nothing becomes visible through
        /// Attributes until ApplyPending runs.
        /// </summary>
        internal void SetPending(INode name, AttributeValue value, ScopeFlags scope)
        {
            isEmpty = false;
            if ((scope & ScopeFlags.None) != 0)
            {
                if (pendingAttributes == null)
                {
                    pendingAttributes = new Dictionary<INode, AttributeValue>();
                }
                pendingAttributes[name] = value;
                return;
            }
            if ((scope & ScopeFlags.Children) != 0)
            {
                if (pendingChildAttributes == null)
                {
                    pendingChildAttributes = new Dictionary<INode, AttributeValue>();
                }
                pendingChildAttributes[name] = value;
            }
            if ((scope & ScopeFlags.Descendants) != 0)
            {
                if (pendingDescendantAttributes == null)
                {
                    pendingDescendantAttributes = new Dictionary<INode, AttributeValue>();
                }
                pendingDescendantAttributes[name] = value;
            }
            if ((scope & ScopeFlags.Inherited) != 0)
            {
                if (pendingInheritedAttributes == null)
                {
                    pendingInheritedAttributes = new Dictionary<INode, AttributeValue>();
                }
                pendingInheritedAttributes[name] = value;
            }
        }

        internal int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        /// <summary>
        /// Merges in the order own, child, descendant, inherited, with staged values replacing live
        /// ones of the same name; for example, a staged child value wins over one set earlier with
        /// Set. The pending maps keep their entries after merging.
        /// </summary>
        internal void ApplyPending()
        {
            if (pendingAttributes != null)
            {
                foreach (KeyValuePair<INode, AttributeValue> entry in pendingAttributes)
                {
                    attributes[entry.Key] = entry.Value;
                }
            }
            if (pendingChildAttributes != null)
            {
                if (childAttributes == null)
                {
                    childAttributes = new Dictionary<INode, AttributeValue>();
                }
                foreach (KeyValuePair<INode, AttributeValue> entry in pendingChildAttributes)
                {
                    childAttributes[entry.Key] = entry.Value;
                }
            }
            if (pendingDescendantAttributes != null)
            {
                if (descendantAttributes == null)
                {
                    descendantAttributes = new Dictionary<INode, AttributeValue>();
                }
                foreach (KeyValuePair<INode, AttributeValue> entry in pendingDescendantAttributes)
                {
                    descendantAttributes[entry.Key] = entry.Value;
                }
            }
            if (pendingInheritedAttributes != null)
            {
                if (inheritedAttributes == null)
                {
                    inheritedAttributes = new Dictionary<INode, AttributeValue>();
                }
                foreach (KeyValuePair<INode, AttributeValue> entry in pendingInheritedAttributes)
                {
                    inheritedAttributes[entry.Key] = entry.Value;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, so a caller's changes affect this object; values meant for
        /// children, descendants and inheritors are not reachable through it.
        /// </summary>
        internal Dictionary<INode, AttributeValue> Attributes
        {
            get
            {
                return attributes;
            }
        }

        public void Prepare(ReadSettings settings)
        {
        }

        /// <summary>
        /// True once the inherited map exists, that is, after an Inherited value was set directly
        /// or merged by ApplyPending; staged inherited values alone don't count.
        /// </summary>
        public bool HasInheritedAttributes(PropertyTable table)
        {
            return !(inheritedAttributes == null);
        }

        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        /// <summary>
        /// Changes to the clone's maps don't reach this object, but the attribute values themselves
        /// are shared between the two.
        /// </summary>
        public ScopedAttributes Clone()
        {
            return new ScopedAttributes(this);
        }
    }
}
