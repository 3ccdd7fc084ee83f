/*
 * Holds the pages laid out from one source Resource, together with a lock flag that callers set.
 * The page list starts empty and is exposed directly for callers to fill.
 */
namespace Dalronia.Publisher.Paging {
	internal class PageSet {
		private Dalronia.IO.Resource _source;
		private bool _isLocked;
		private System.Collections.Generic.List<PageContext> _pages = new System.Collections.Generic.List<PageContext>();

		public PageSet(Dalronia.IO.Resource source) {
			this._source = source;
		}
		
		public bool IsLocked {
			get { return _isLocked; }
			set { _isLocked = value; }
		}
		
		public System.Collections.Generic.List<PageContext> Pages {
			get { return _pages; }
		}
		
		public Dalronia.IO.Resource Source {
			get { return _source; }
		}
	}
}
