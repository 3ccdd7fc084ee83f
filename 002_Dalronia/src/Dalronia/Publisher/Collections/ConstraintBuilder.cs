/*
 * Builds optional-content visibility rules for a publishing context. Add puts named groups into
 * the shared group set. Each factory method wraps groups or rules in a VisibilityFilter of a fixed
 * mode and records it in Constraints. Named profiles go into a dictionary created on the first
 * profile Add. Default is a separate profile made by the constructor and never stored in that
 * dictionary.
 */
using Dalronia.Drawing.Rendering;
using Dalronia.Collections;

namespace Dalronia.Publisher.Collections {
	using ConstraintContext = Dalronia.Publisher.Rendering.PublishingContext;
	using TreeSource = Dalronia.Drawing.OptionalContent.OptionalContentGroup;
	using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
	using VisibilityFilter = Dalronia.Drawing.OptionalContent.VisibilityExpression;
	using VisibilityProfile = Dalronia.Drawing.OptionalContent.ContentGroup;
	public class ConstraintBuilder {

		/// <summary>
		/// The constructor replaces this with the set it is given, so groups added here land in the
		/// caller's set.
		/// </summary>
		readonly Set<TreeSource> groups = new Set<TreeSource>();
		readonly Set<VisibilityFilter> constraints = new Set<VisibilityFilter>();

		ConstraintContext context;
		int nextId;
		ChainedDictionary<string, VisibilityProfile> profiles;
		VisibilityProfile defaultProfile;

		public ConstraintBuilder(ConstraintContext context, Set<TreeSource> groups) {
			this.context = context;
			this.groups = groups;
			defaultProfile = new VisibilityProfile();
		}

		internal ConstraintContext Context {
			get { return context; }
		}

		internal Set<TreeSource> Groups {
			get { return groups; }
		}

		internal Set<VisibilityFilter> Constraints {
			get { return constraints; }
		}

		public TreeSource Add(string name, object id) {
			if (id == null)
				id = nextId++;
			TreeSource group = new TreeSource(name, id, context);
			return groups.Add(group);
		}

		/// <summary>
		/// Gives the only non-null item when exactly one exists; no non-null items, or several,
		/// give null. Example: [null, r, null] gives r; [r1, r2] gives null.
		/// </summary>
		IVisibilityRule SingleOrNull(IVisibilityRule[] items) {
			int count = 0;
			int index = -1;

			for (int i = 0; i < items.Length; i++)
				if (items[i] != null) {
					count++;
					index = i;
				}

			if (count == 1)
				return items[index];

			return null;
		}

		public IVisibilityRule AllOf(params TreeSource[] items) {
			// Each call makes a new filter, even for the same items, and records it in
			// Constraints.
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.AllOn, items);
			constraints.Add(flt);
			return flt;
		}

		public IVisibilityRule AnyOf(params TreeSource[] items) {
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.AnyOn, items);
			constraints.Add(flt);
			return flt;
		}

		public IVisibilityRule NoneOf(params TreeSource[] items) {
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.AllOff, items);
			constraints.Add(flt);
			return flt;
		}

		public IVisibilityRule OneOf(params TreeSource[] items) {
			// OneOf builds an AnyOff expression.
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.AnyOff, items);
			constraints.Add(flt);
			return flt;
		}

		/// <summary>
		/// One non-null rule is returned as it is and all-null input gives null; only two or more
		/// non-null rules make a new filter (all of them must be visible).
		/// </summary>
		public IVisibilityRule Combine(params IVisibilityRule[] items) {
			IVisibilityRule filter = SingleOrNull(items);
			if (filter != null)
				return filter;

			// Reached when SingleOrNull gave null; this scan separates "no rules at all" from "two
			// or more rules".
			bool b = true;
			foreach (IVisibilityRule rule in items)
				if (rule != null) {
					b = false;
					break;
				}

			if (b)
				return null;

			// The array passed on still holds any null entries next to the rules.
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.Transient, items);
			constraints.Add(flt);
			return flt;
		}

		public IVisibilityRule Sequence(params IVisibilityRule[] items) {
			// Sequence uses Inverted mode; Alternate below uses Composite.
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.Inverted, items);
			constraints.Add(flt);
			return flt;
		}

		public IVisibilityRule Alternate(params IVisibilityRule[] items) {
			VisibilityFilter flt = new VisibilityFilter(VisibilityFilter.ExpressionMode.Composite, items);
			constraints.Add(flt);
			return flt;
		}

		public VisibilityProfile Default {
			get { return defaultProfile; }
		}

		public VisibilityProfile this[string name] {
			// Null until a profile is added; after that the lookup is left to ChainedDictionary.
			get { return (profiles != null) ? profiles[name] : null; }
		}

		public void Add(VisibilityProfile profile) {
			if (profiles == null)
				profiles = new ChainedDictionary<string, VisibilityProfile>();
			// Keyed by the profile's Name at the time it is added.
			profiles.Add(profile.Name, profile);
		}
	}
}
