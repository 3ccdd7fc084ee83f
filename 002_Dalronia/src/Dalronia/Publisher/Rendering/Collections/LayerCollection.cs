/*
 * Maps layer keys to the graphics layers of one canvas. A layer is created the first time its key
 * is asked for, and enumeration yields the layers in the sorted order of their keys.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering.Collections {
	class LayerCollection : IEnumerable<GraphicsLayer> {
		private SortedList<LayerKey, GraphicsLayer> items = new SortedList<LayerKey, GraphicsLayer>();
		private readonly StateTrackingCanvas page;
		internal bool isReadOnly;

		internal LayerCollection(StateTrackingCanvas page) {
			this.page = page;
		}
		public GraphicsLayer this[LayerKey zIndex] {
			get {
				if (Object.ReferenceEquals(zIndex, null)) throw new ArgumentNullException("zIndex");
				GraphicsLayer result;
				if (!items.TryGetValue(zIndex, out result)) {
					// Once isReadOnly is set, an unknown key throws instead of adding a layer, but
					// existing layers are still returned.
					if (isReadOnly) throw new InvalidOperationException("Collection is read only.");
					result = new GraphicsLayer(page, zIndex);
					items.Add(zIndex, result);
				}
				return result;
			}
		}
		#region IEnumerable<GraphicsLayer> Members
		public IEnumerator<GraphicsLayer> GetEnumerator() {
			return items.Values.GetEnumerator();
		}
		#endregion
		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return items.Values.GetEnumerator();
		}
		#endregion
	}
}
