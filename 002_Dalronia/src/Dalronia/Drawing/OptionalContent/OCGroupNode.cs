/*
 * Builds a tree of optional content groups in which each node holds either a group or a plain
 * name. Each node keys its children in a map that is created only when the first child is added.
 * Add and GetOrAddChild both look up the key first and return the existing child when one is
 * found, so repeated calls reuse one node rather than adding another.
 */
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Drawing.OptionalContent {
	sealed class OCGroupNode {
		readonly object key;
		readonly OptionalContentGroup group;
		readonly string name;

		TagMap<object, OCGroupNode> children;

		public OCGroupNode(OptionalContentGroup group, object key) {
			this.group = group;
			// With no key given, the group object itself serves as the key.
			this.key = key ?? group;
		}

		public OCGroupNode(string name, object key) {
			this.name = name;
			this.key = key ?? name;
		}

		public OCGroupNode Add(OptionalContentGroup group) {
			return Add(group, null);
		}

		public string NodeName {
			get { return name; }
		}

		public OptionalContentGroup Group {
			get { return group; }
		}

		public OCGroupNode Add(OptionalContentGroup group, object key) {
			if (children == null)
				children = new TagMap<object, OCGroupNode>();
			key = key ?? group;
			OCGroupNode node;
			if (!children.TryGetValue(key, out node))
				children.Add(key, node = new OCGroupNode(group, key));
			return node;
		}

		public OCGroupNode GetOrAddChild(string childName) {
			if (children == null)
				children = new TagMap<object, OCGroupNode>();
			OCGroupNode node;
			if (!children.TryGetValue(childName, out node))
				children.Add(childName, node = new OCGroupNode(childName, null));
			return node;
		}

		public ICollection<OCGroupNode> Items {
			get {
				// Stays null until the first Add or GetOrAddChild call, so callers must check for
				// null.
				return children != null ? children.Values : null;
			}
		}

		public string Name {
			get {
				// Named nodes return their name; group nodes have a null name and fall back to the
				// group's own name.
				return name ?? group.Name;
			}
		}
	}
}
