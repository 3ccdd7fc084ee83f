/*
 * Holds the state of one optional content usage: the event kind, the set of groups it concerns,
 * and a content usage filter. Each value is a plain settable property with no checks.
 */
using Dalronia.Collections;
using Dalronia.Drawing.OptionalContent;


namespace Dalronia.Publisher.Rendering.Collections {
    internal class OptionalContentState {
        private UsageKind eventKind;
        private Set<OptionalContentGroup> groups;
        private ContentUsage filter;

        public UsageKind Event {
            get { return eventKind; }
            set { eventKind = value; }
        }

        public Set<OptionalContentGroup> Groups {
            get { return groups; }
            set { groups = value; }
        }

        public ContentUsage Filter {
            get { return filter; }
            set { filter = value; }
        }
    }
}
