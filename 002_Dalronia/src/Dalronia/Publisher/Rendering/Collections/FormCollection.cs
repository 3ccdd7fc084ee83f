/*
 * Holds the form canvases of one document in the order they were added. Each Add builds a canvas
 * over its bounds with a fresh default graphics state from the document, keeps it and returns it.
 */
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering.Collections {
	/// <summary>
	/// Represents collection.
	/// Provides enumerating.
	/// </summary>
	class FormCollection : IEnumerable<StateTrackingCanvas> {
		private readonly List<StateTrackingCanvas> items = new List<StateTrackingCanvas>();
		private readonly Document2 document;

		internal FormCollection(Document2 document) {
			this.document = document;
		}
		public StateTrackingCanvas Add(BoundingBox bounds) {
			StateTrackingCanvas result = new StateTrackingCanvas(document, bounds, document.CreateGraphicsState());
			items.Add(result);
			return result;
		}
		public StateTrackingCanvas Add(double width, double height) {
			// The box has its corner at 0, 0 and spans the given width and height.
			return Add(new BoundingBox(0, 0, width, height));
		}
		#region IEnumerable<StateTrackingCanvas> Members
		public IEnumerator<StateTrackingCanvas> GetEnumerator() {
			return items.GetEnumerator();
		}
		#endregion
		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
		#endregion
	}
}
