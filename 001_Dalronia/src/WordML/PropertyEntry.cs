using System;

namespace Dalronia.WordML {
	/// <summary>
	/// A property entry counts as complete only when level, key and value are all set; note is
	/// optional.
	/// </summary>
	internal class PropertyEntry {
		public string key;
		public Int32 level;
		public string value;
		public string note;

		public PropertyEntry() {
			level=-1;
			key=null;
			value=null;
			note=null;
		}

		// Other name of value: the entry's text, collected while the reader is in the entry.
		public string Author {
			get { return value; }
			set { this.value = value; }
		}
		public string title {
			get { return value; }
			set { this.value = value; }
		}

		public bool IsIncomplete() {
			if (level==-1)
				return true;

			if (key==null)
				return true;

			if (value==null)
				return true;

			return false;
		}
	}
}
