/*
 * Mutable holder that pairs a visibility target with its member groups and view/print flags; it
 * has no logic or checks.
 */
using Dalronia.Drawing.Rendering;
using Dalronia.Collections;

namespace Dalronia.Publisher.Collections {
	public class ConstraintGroup {
		VisibilityTarget target;
		Set<TreeSource> members;

		ViewPrintFlags filter;

		public VisibilityTarget Target {
			get { return target; }
			set { target = value; }
		}

		public Set<TreeSource> Members {
			get { return members; }
			set { members = value; }
		}

		public ViewPrintFlags Filter {
			get { return filter; }
			set { filter = value; }
		}
	}
}
