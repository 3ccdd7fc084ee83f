/*
 * Places and draws a chart title. The constructor runs Init, which first picks the text and then
 * measures it to get default position and size as fractions of the canvas. Next it reads
 * visibility and layout overrides, and finally converts the fractions to canvas units. Setting
 * OverrideText reruns the whole Init sequence, so every position and size is recomputed for the
 * new text.
 */
using System;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;

namespace Dalronia.Charting.Radial {
	internal class Title {
		#region Private Fields
		private StateTrackingCanvas canvas;
		private ConfigNode node;
		private ElementStyle style;
		private bool visible;
		private bool suppressed;
		private double top;
		private double left;
		private double width;
		private double height;
		private double defaultTop;
		private double defaultLeft;
		private double defaultWidth;
		private double defaultHeight;
		private string text;
		private string overrideText;
		#endregion
		#region Constructors
		public Title(ConfigNode node, ElementStyle style, StateTrackingCanvas canvas) {
			this.canvas = canvas;
			this.node = node;
			this.style = style ?? new ElementStyle();
			Init();
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// The order matters: InitTextSize needs the text, and InitTitleDimensions uses the
		/// defaults that InitTextSize sets. AdjustTitleDimensions must run last because it scales
		/// fractions into canvas units. When node is null, visibility is forced on.
		/// </summary>
		private void Init() {
			InitText(node);
			InitTextSize();
			var visibilityNode = node != null ? node.GetChild(318770972) : null;
			InitVisibilityState(visibilityNode);
			var layoutNode = node != null ? node.GetChild(318770049) : null;
			InitTitleDimensions(layoutNode);
			AdjustTitleDimensions();
			suppressed = false;
			if (node == null) {
				visible = true;
				suppressed = false;
			}
		}

		/// <summary>
		/// The text is taken from the first child of the value node, but only when that child is a
		/// TextElement. Otherwise the text falls back to OverrideText, and then to the literal
		/// "Title".
		/// </summary>
		private void InitText(ConfigNode node) {
			text = null;
			var textNode = node != null ? node.GetChild(318772781) : null;
			if (textNode != null) {
				var valueNode = textNode.GetChild(318772406) ??
					textNode.SelectSingleNode(
						new[] { 318771554,
							620760866, 620761246, 620762294 });
				if (valueNode != null &&
					valueNode.Children[0] is TextElement)
				{
					text = (valueNode.Children[0] as TextElement).Value;
				}
			}
			if (text == null) {
				if (OverrideText != null) {
					text = OverrideText;
				} else
				{text = @"Title"; }
			}
		}

		/// <summary>
		/// A visibility node alone sets visible. The toggle attribute, when present, then decides
		/// the value. Without a node, visible keeps whatever value it already had.
		/// </summary>
		private void InitVisibilityState(ConfigNode visibilityNode) {
			/* Видимость (скрыт/видим) */
			if (visibilityNode != null) {
				visible = true;
			}
			if (visibilityNode != null && visibilityNode.Attributes[5856] != null) {
				visible = NodeHelper.ReadToggle(visibilityNode);
			}
		}

		private void InitTitleDimensions(ConfigNode layoutNode) {
			OffsetCalculator.ComputeOffsets(layoutNode, out left, out top, out width,
				out height,
				defaultLeft, defaultTop, defaultWidth, defaultHeight);
		}

		private void AdjustTitleDimensions() {
			/* Регулируем размеры заголовка под доступные */
			left = Math.Max(left, 0.0);
			top = Math.Max(top, 0.0);
			width *= canvas.BBox.Width;
			height *= canvas.BBox.Height;
			left *= canvas.BBox.Width;
			top *= canvas.BBox.Height;
		}
		/// <summary>
		/// The 1.8 font multiplier matches the one used in Draw, so the measured box fits the drawn
		/// text. For text 200 wide on a canvas 500 wide, defaultWidth = 0.4 and defaultLeft = (1 -
		/// 0.4) / 2 = 0.3, which centres the title. defaultTop is fixed at 4% from the top.
		/// </summary>
		private void InitTextSize() {
			/* Размер текста */
			var textSize = NodeHelper.MeasureText(text,
				style.FontFamily,
				style.FontSize * 1.8f);
			defaultHeight = textSize.Height / canvas.BBox.Height;
			defaultWidth = textSize.Width / canvas.BBox.Width;
			defaultTop = 0.04;
			defaultLeft = (1 - defaultWidth) / 2;
		}

		public void Draw() {
			if (suppressed) {return; }

			var state =
				canvas.Save();

			// top is measured downward from the canvas top, so the rectangle's y values are
			// flipped against the canvas height. The bottom edge is found by subtracting height
			// again.
			var r =
				new Bounds(
					left,
					canvas.BBox.Height - top,
					left + width,
					canvas.BBox.Height - top - height);
			canvas.SetLineWidth(0.5);
			// The fill has all three sRGB components at zero.
			canvas.SetFillColor(
				new ColorValue(SRgbColorSpace.Instance, new double[3]));
			var builder = new TextLayoutBuilder();
			// The text range is marked by the builder cursor before and after the text is
			// appended.
			var start = builder.Cursor;
			builder.AppendText(text, new TextStyle(style.FontDescriptor,
				style.FontSize * 1.8));
			var end = builder.Cursor;
			canvas.DrawText(new TextRange(start, end), r.Left, r.Bottom,
				Justification.Unspecified);
			builder.Build(0, false, canvas.Resources.FontCache);
			canvas.RestoreTo(state);
		}

		#endregion
		#region Public Properties
		public bool IsVisible {
			get { return visible; }
		}

		public double Top {
			get { return top; }
		}
		public double Left {
			get { return left; }
		}
		public double Height {
			get { return height; }
		}
		public double Width {
			get { return width; }
		}
		#endregion

		#region Properties
		public string OverrideText {
			get { return overrideText; }
			set { overrideText = value;
				Init(); }
		}
		#endregion
	}
}
