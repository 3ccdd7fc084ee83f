/*
 * Draws text labels for a chart area's axis, spacing them evenly within the owner's bounds. Paint
 * and PaintBackground both run the base behavior first, then stop when the part is hidden or has
 * no label settings. Each drawing step saves the canvas state and restores it afterwards.
 */
using Dalronia.Publisher.Rendering;
using Dalronia.Text;

namespace Dalronia.Charting.Radial {
    class LabelRenderer: ChartPart {
		public LabelRenderer(ConfigNode node, ChartArea owner) : base(node, owner) {
		}

		private void PaintBackgroundCore(StateTrackingCanvas canvas) {
			int state = canvas.Save();
			var target = resetTarget;
			canvas.RestoreTo(state);
		}

		/// <summary>
		/// Divides the bounds into labelCount + 1 equal slots and centres label index in slot
		/// index. With width 100 and labelCount 4, step is 20 and the horizontal centres fall at
		/// 10, 30, 50, 70 and 90 from Left. Indices missing from the collected texts, or mapped to
		/// null, are skipped.
		/// </summary>
		private void DrawLabels(StateTrackingCanvas canvas, bool horizontal) {
			int state = canvas.Save();
			var texts = NodeHelper.CollectLevelTexts(labelSource);
			var step = (horizontal ? Owner.Bounds.Right - Owner.Bounds.Left : Owner.Bounds.Top - Owner.Bounds.Bottom) / (labelCount + 1);
			for(int index = 0; index <= labelCount; index++) {
				string text;
				if(texts.TryGetValue(index, out text)) {
					if(text != null) {
						var size = NodeHelper.MeasureText(text, labelSettings.Style.FontFamily, labelSettings.Style.FontSize);
						TextLayoutBuilder builder = new TextLayoutBuilder();
						TextStyle style = labelSettings.Style.TextStyle;
						TextCursor start = builder.Cursor;
						builder.AppendText(text, style);
						TextCursor end = builder.Cursor;
						double x = horizontal ? Owner.Bounds.Left + step*(index + 0.5) - size.Width/2.0 : Owner.Bounds.Left - size.Width - 10.0;
						double y = horizontal ? Owner.Bounds.Bottom - size.Height - 2.0 : Owner.Bounds.Bottom + step*(index + 0.5) - 2.0;
						// When the offset provider is an axis whose zero lies inside the bounds,
						// that zero coordinate is added to y for horizontal labels or to x for
						// vertical ones.
						var axis = offsetProvider as AxisRenderer;
						if(axis != null) {
							if(axis.ValueToY(0) >= Owner.Bounds.Bottom && axis.ValueToY(0) <= Owner.Bounds.Top) {
								if(horizontal) {
									y += axis.ValueToY(0);
								}
							}

							if(axis.ValueToX(0) >= Owner.Bounds.Left && axis.ValueToX(0) <= Owner.Bounds.Right && !horizontal) {
								x += axis.ValueToX(0);
							}
						}

						canvas.DrawText(new TextRange(start, end), x, y, Justification.Unspecified);
						builder.Build(0, false, canvas.Resources.Fonts);
					}
				}
			}

			canvas.RestoreTo(state);
		}

		public override void Paint(StateTrackingCanvas canvas) {
			base.Paint(canvas);
			if(IsHidden) {
				return;
			}

			var settings = labelSettings;
			if(settings == null) {
				return;
			}

			// Only Auto, Bar and BarOutlined axis kinds get labels; any other orientation than
			// Vertical lays them out horizontally.
			switch(settings.Style.AxisKind) {
			case AxisKind.Auto:
			case AxisKind.Bar:
			case AxisKind.BarOutlined:
				DrawLabels(canvas, settings.Style.Orientation != AxisOrientation.Vertical);
				return;
			}
		}

		public override void PaintBackground(StateTrackingCanvas canvas) {
			base.PaintBackground(canvas);
			if(IsHidden) {
				return;
			}

			var settings = labelSettings;
			if(settings == null) {
				return;
			}

			PaintBackgroundCore(canvas);
		}
    }
}
