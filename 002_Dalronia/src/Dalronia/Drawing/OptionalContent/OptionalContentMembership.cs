/*
 * Holds the set of optional content groups tied to a key; the set starts empty and can be replaced
 * wholesale through Items.
 */
using Dalronia.Collections;

namespace Dalronia.Drawing.OptionalContent {
	sealed class OptionalContentMembership {
		Set<OptionalContentGroup> items;
		object key;

		public OptionalContentMembership(object key) {
			this.items = new Set<OptionalContentGroup>();
			this.key = key;
		}

		public Set<OptionalContentGroup> Items {
			get { return items; }
			set { items = value; }
		}
	}
}
