/*
 * Records an element's name, namespace and level; IsIncomplete reports true until all three are
 * set, with level -1 meaning unset.
 */
namespace Dalronia.HtmlToFo {
	class PendingElement {
		public string localName;
		public int level;
		public string namespaceUri;

		public PendingElement() {
			level=-1;
			localName=null;
			namespaceUri=null;
		}

		public bool IsIncomplete() {
			if (level==-1)
				return true;

			if (localName==null)
				return true;

			if (namespaceUri==null)
				return true;

			return false;
		}
	}
}
