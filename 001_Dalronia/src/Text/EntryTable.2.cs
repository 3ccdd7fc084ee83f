/*
 * Keeps CharEntry values in a growable array linked through Next. Here count is the index of the
 * last used slot, not the number of entries.
 */
namespace Dalronia.Text {
    internal class EntryTable {
		int count;
		public CharEntry[] Entries;

		public int Count {
			get {
				return count;
			}
			set {
				count = value;
			}
		}
		/// <summary>
		/// Inserts an entry after another entry.
		/// </summary>
		public void Insert(CharEntry entry, CharEntry previous) {
			// Capacity doubles once the last slot is used. A table built from 5 entries has 5 * 11
			// / 10 = 5 slots and count 4, so the first Insert grows it to 10.
			if (count == Entries.Length - 1) {
				CharEntry[] grown = new CharEntry[Entries.Length * 2];
				for (int i = 0; i < Entries.Length; i++) {
					grown[i] = Entries[i];
				}
				Entries = grown;
			}
			count++;
			Entries[count] = entry;
			entry.Next = previous.Next;
			previous.Next = count;
		}

		public EntryTable(CharEntry[] entries) {
			this.Entries = new CharEntry[entries.Length * 11 / 10];
			for (int i = 0; i < entries.Length; i++) {
				this.Entries[i] = entries[i];
				this.Entries[i].Next = ( i + 1 );
			}
			count = ( entries.Length - 1 );
			this.Entries[ count ].Next = -1;
		}
	}
}
