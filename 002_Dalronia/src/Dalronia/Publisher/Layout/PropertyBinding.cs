/*
 * Holds a bounding-box value for page building as a default plus an optional override, along with
 * a target box, a graphics-context source and a caller-filled list of text boxes.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Publisher.Layout {
	using Box = Dalronia.BoundingBox;
	public class PropertyBinding : IOwnable {

		public PropertyBinding(PageBuilder builder, Box defaultValue) {
			this.builder = builder;
			this.defaultValue = defaultValue;
		}

		public PropertyBinding(PageBuilder builder, Box defaultValue, Box currentValue, object data) {
			this.builder = builder;
			this.defaultValue = defaultValue;
			this.currentValue = currentValue;
			this.data = data;
		}

		public Box Value {
			// Falls back to the default whenever no override is set; assigning null clears the
			// override so reads return DefaultValue again.
			get { return currentValue ?? defaultValue; }
			set { currentValue = value; }
		}

		public List<TextBox> textBoxes = new List<TextBox>();

		public Box Target {
			get { return target; }
			set { target = value; }
		}

		public Dalronia.Publisher.Rendering.GraphicsContext Source {
			get { return source; }
			set { source = value; }
		}
		public Box DefaultValue {
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		private Dalronia.Publisher.Rendering.GraphicsContext source;
		private PageBuilder builder;
		private Box defaultValue;
		private Box currentValue;
		private object data;
		private Box target;
	}
}
