/*
 * Holds what is needed to write one PDF object later: its target, index, count, file offset and a
 * single write handler, which Save runs after BeginObject.
 */
using System;

namespace Dalronia.Pdf {
	using ObjectCallback = Dalronia.PDF.ObjectWriteHandler;
	
	// A marker for Writer
	internal class DeferredWrite {

		int index;
		int count;
		long offset;

		object target;

		ObjectCallback handler;
		public bool Suppressed;

		public DeferredWrite(object target, int index, int count, long offset) {
			this.target = target;

			this.index = index;
			this.count = count;
			this.offset = offset;
		}

		public int Index {
			get { return index; }
		}

		public int Count {
			get { return count; }
		}

		public long Offset {
			get { return offset; }
			set { offset = value; }
		}

		public event ObjectCallback OnWrite {
			// Only the first handler is kept; later adds are ignored until remove clears it.
			add {
				if (handler == null)
					handler = value;
			}

			remove {
				// Removal needs the same delegate instance, not just an equal delegate.
				if (ReferenceEquals(handler, value))
					handler = null;
			}
		}

		public bool IsUnresolved {
			// Nothing to Write
			get { return (offset == -1 && handler == null); }
		}

		public bool Save(PdfWriter writer) {
			// Returns false and writes nothing when the write is suppressed or no handler is
			// attached.
			if (Suppressed || handler == null)
				return false;

			writer.BeginObject(target);
			handler(writer, target);
			return true;
		}
	}
}
