/*
 * Deduplicates navigation actions. Each AddImage or AddText call builds a fresh action and passes
 * it to a private Add, which looks it up in the map for its type. A new action is stored with a
 * count of 1; an equal one already stored has its count raised, and the stored instance is
 * returned instead. Callers must therefore keep the returned action, so that equal actions share
 * one object. Go-to and named-destination actions live in separate maps.
 */
using Dalronia.Publisher.Paging;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Destinations;

namespace Dalronia.Publisher.Rendering.Collections {
	using NamedDestinationAction = Dalronia.Drawing.Navigation.NamedDestinationAction;
	using GoToAction = Dalronia.Drawing.Navigation.GoToAction;
	class ContentCache {
		private Document2 document;
        private readonly TagMap<NamedDestinationAction, int> namedActions = new TagMap<NamedDestinationAction, int>();
        private readonly TagMap<GoToAction, int> goToActions = new TagMap<GoToAction, int>();
        internal ContentCache(Document2 document) {
			this.document = document;
		}
		public GoToAction AddImage(PlacementSet placement, PageSet pageSet) {
			return Add(new GoToAction(placement, pageSet));
		}
		public GoToAction AddImage(string name, PageSet pageSet) {
			// The target is looked up by name in the document's link collection for this page set
			// before the action is built.
			return Add(new GoToAction(document.LinkCollection[name, pageSet], pageSet));
		}
		private GoToAction Add(GoToAction action) {
			int hash = goToActions.GetHashCode(action);
            int index = goToActions.FindEntry(action, hash);
            if (index == -1) {
				goToActions.AddEntry(hash, action, 1);
				return action;
			}
			else {
				// The entry is reached by ref, so the count is written back into the map's entry
				// array in place.
				ref TagMap<GoToAction, int>.Entry counter = ref goToActions.Entries[index];
				counter.value = counter.value + 1;
                return goToActions.Entries[index].Key;
			}
		}
		public NamedDestinationAction AddText(string name, PlacementSet placement, bool option, PageSet pageSet) {
			return Add(new NamedDestinationAction(placement, option, name, pageSet));
		}
		private NamedDestinationAction Add(NamedDestinationAction action) {
			int hash = namedActions.GetHashCode(action);
            int index = namedActions.FindEntry(action, hash);
            if (index == -1) {
				namedActions.AddEntry(hash, action, 1);
				return action;
			}
			else {
				ref TagMap<NamedDestinationAction, int>.Entry counter = ref namedActions.Entries[index];
				counter.value = counter.value + 1;
                return namedActions.Entries[index].Key;
			}
		}
	}
}
