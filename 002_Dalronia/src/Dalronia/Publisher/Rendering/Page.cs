/*
 * Models one output page as a graphics context that carries its page number and numbering style,
 * an id taken from a counter on the publishing context, and a list of form-field shapes. Layout
 * runs at most once per page. It switches the context to the resources of the last recorded
 * element, draws a fixed vector logo near the lower-left corner of the bounds, and draws a two-run
 * credit line with an underline near the lower-right corner. It then queues a placed element over
 * each of those two areas in PendingOps. Traverse later walks the recorded elements, folds form
 * matrices into the transform, and hands the queued placed elements to a visitor.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Layout;
using Dalronia.Fonts;
using Dalronia.Publisher.Graphics;
using GraphicsState = Dalronia.Publisher.Graphics.GraphicsState;
using Dalronia.Text;
namespace Dalronia.Publisher.Rendering
{
	using ProcessOptions = Dalronia.BoundingBox;
	using Token = Dalronia.Publisher.Rendering.LayerKey;
	/// <summary>
	/// Page inherits from GraphicsContext, so the drawing calls in Layout (SaveState, SetFillColor,
	/// MoveTo, DrawText and the rest) act on this page's own context state.
	/// </summary>
	public class Page : GraphicsContext
	{
		/// <summary>
		/// Callback for Traverse: it receives each placed element together with the transform built
		/// up on the way down to it.
		/// </summary>
		public interface IPageVisitor
		{
			void Visit(PlacedElement element, Matrix2 transform);
		}

		/// <summary>
		/// Holds both the numeric value and the numbering style, so Number, Index and Position all
		/// read from this one value.
		/// </summary>
		private PageNumber pageNumber;

		/// <summary>
		/// Assigned once in the constructor from the context's counter and returned by GetHashCode.
		/// </summary>
		private int id;

		/// <summary>
		/// Guard that makes Layout a one-shot operation. Once set it is never cleared, so later
		/// calls return immediately.
		/// </summary>
		private bool laidOut;

		internal Page(PublishingContext context, ProcessOptions options, GraphicsState state, int pageIndex)
			: base(context, options, state)
		{
			// Indexing the style with pageIndex builds the PageNumber for this page. The page
			// therefore starts in decimal style with whatever value that indexer derives from
			// pageIndex.
			this.pageNumber = new Dalronia.Publisher.PageNumber.DecimalStyle(1, null, null)[pageIndex];
			Page page = this;
			int num;
			// This is a post-increment through a temporary. The page gets the counter's old value
			// and the context keeps the incremented one. For example, if FormattingDepth is 3, id
			// becomes 3 and FormattingDepth becomes 4.
			context.FormattingDepth = (num = context.FormattingDepth) + 1;
			page.id = num;
		}

		public int Number
		{
			get
			{
				return pageNumber.Value;
			}
		}

		public PageNumber.NumberStyle Index
		{
			get
			{
				return pageNumber.Style;
			}
			set
			{
				// Re-indexes the new style with the current value, so only the style changes. A
				// page whose value is 5 keeps value 5 and is simply rendered in the new style.
				pageNumber = value[pageNumber.Value];
			}
		}

		public PageNumber Position
		{
			get
			{
				return pageNumber;
			}
		}

		/// <summary>
		/// Created once and never replaced, so the Annotations getter always hands out this same
		/// instance.
		/// </summary>
		private readonly System.Collections.Generic.List<Dalronia.Drawing.Shape> annotations = new System.Collections.Generic.List<Dalronia.Drawing.Shape>();

		/// <summary>The form fields laid on the page (gen A's form-field boxes add them; twin PublishedPage.Annotations).</summary>
		internal System.Collections.Generic.List<Dalronia.Drawing.Shape> Annotations
		{
			// Returns the live list rather than a copy, so callers add fields by mutating it
			// directly.
			get
			{
				return annotations;
			}
		}

		/// <summary>
		/// Each recorder's current element is the root of one walk. That root's own transform is
		/// the starting matrix.
		/// </summary>
		public void Traverse(IPageVisitor visitor)
		{
			foreach (GraphicsRecorder recorder in Elements)
			{
				Traverse((GraphicsElement)recorder.current, recorder.current.Transform, visitor);
			}
		}

		public void Traverse(GraphicsElement element, Matrix2 transform, IPageVisitor visitor)
		{
			switch (element.Kind)
			{
			// Only the Form case recurses, and it descends into the form's current content.
			case GraphicsItemKind.Form:
				// The form's matrix is multiplied in here and the accumulated transform is passed
				// on to the recursive call.
				transform = transform.Multiply(((FormGraphic)element).Form.current.Transform);
				Traverse((GraphicsElement)((FormGraphic)element).Form.current, transform, visitor);
				break;
			case GraphicsItemKind.Group:
				transform.Multiply(((GraphicsGroup)element).Transform);
				break;
			}
			// After the switch, every queued placed element is passed to the visitor with the
			// transform as it stands at this point.
			foreach (PlacedElement item in PendingOps)
			{
				visitor.Visit(item, transform);
			}
		}

		public void Layout()
		{
			// Prevents a second call from drawing the logo and footer again and queueing duplicate
			// placed elements.
			if (laidOut)
			{
				return;
			}
			laidOut = true;
			Token token = null;
			// Each pass overwrites token, so the resources of the last recorder are the ones used.
			// If Elements is empty, a new Token(0.0) is used instead.
			foreach (GraphicsRecorder recorder in Elements)
			{
				token = recorder.Resources;
			}
			SwapCurrent((token != null) ? token : new Token(0.0));
			double num2 = 14.0;
			double value = num2 * 2.5;
			_ = Bounds.Left;
			_ = Bounds.Bottom;
			// Both scale factors work out to 0.14 (35/250 and 14/100), so the logo is scaled
			// uniformly.
			double num3 = value / 250.0;
			double num4 = num2 / 100.0;
			// The offsets make the logo-space point (209, 321) land exactly on (Bounds.Left,
			// Bounds.Bottom). For example, 0.14 × 209 + (Left − 29.26) = Left.
			double num5 = Bounds.Left - num3 * 209.0;
			double num6 = Bounds.Bottom - num4 * 321.0;
			// The depth saved here is restored after the logo, so the scaling matrix and colours
			// below do not leak into the footer text.
			int num7 = SaveState();
			SetFillColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3] { 102.0, 0.0, 0.0 }));
			Matrix2 coordinateTransformation = new Matrix2(num3, 0.0, 0.0, num4, num5, num6);
			// From here on, every coordinate in the path calls is in logo space and is mapped
			// through this matrix onto the page.
			ConcatMatrix(coordinateTransformation);
			SetFillColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3] { 0.39999, 0.0, 0.0 }));
			SetStrokeColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3] { 0.39999, 0.0, 0.0 }));
			// The logo is described as a sequence of subpaths. Each one opens with SetOrigin
			// followed by MoveTo/SetLastPoint steps. Most subpaths close with ResetToOrigin and
			// return to their opening point.
			SetOrigin(268.91992, 417.52783);
			MoveTo(331.41602, 324.50391);
			MoveTo(249.33594, 324.79199);
			MoveTo(280.51221, 344.52002);
			MoveTo(292.17578, 325.43994);
			MoveTo(329.75977, 325.36816);
			MoveTo(304.41602, 362.52002);
			MoveTo(280.65625, 347.32813);
			MoveTo(268.91992, 370.15186);
			MoveTo(246.38379, 324.50391);
			MoveTo(213.04785, 324.50391);
			MoveTo(268.91992, 417.52783);
			ResetToOrigin();
			SetOrigin(303.91211, 356.3999);
			MoveTo(304.2002, 356.3999);
			MoveTo(305.56787, 354.31201);
			MoveTo(307.65625, 351.07178);
			MoveTo(311.75977, 344.80811);
			MoveTo(315.0, 339.76807);
			MoveTo(316.72803, 337.17578);
			MoveTo(318.88818, 333.93604);
			MoveTo(312.12012, 329.90381);
			MoveTo(309.09619, 335.23193);
			MoveTo(303.91211, 334.94385);
			MoveTo(303.91211, 339.83984);
			MoveTo(306.79199, 340.05615);
			MoveTo(303.91211, 345.74414);
			MoveTo(303.91211, 345.67188);
			MoveTo(303.91211, 356.3999);
			SetOrigin(290.08789, 333.57617);
			MoveTo(293.11182, 338.54395);
			MoveTo(293.97607, 339.98389);
			MoveTo(294.76807, 341.35205);
			MoveTo(295.91992, 343.2959);
			MoveTo(297.14404, 345.24023);
			MoveTo(298.51221, 347.61621);
			MoveTo(299.73584, 349.63184);
			MoveTo(300.6001, 351.14404);
			MoveTo(301.53613, 352.65625);
			MoveTo(302.61621, 354.38379);
			MoveTo(303.83984, 356.3999);
			MoveTo(303.91211, 356.3999);
			MoveTo(303.91211, 345.67188);
			MoveTo(303.26416, 344.52002);
			MoveTo(302.68799, 343.22412);
			MoveTo(301.96777, 341.71191);
			MoveTo(300.95996, 339.6958);
			MoveTo(303.91211, 339.83984);
			MoveTo(303.91211, 334.94385);
			MoveTo(298.7998, 334.58398);
			MoveTo(298.2959, 333.57617);
			MoveTo(297.79199, 332.42383);
			MoveTo(297.14404, 331.12793);
			MoveTo(296.56787, 329.90381);
			MoveTo(290.08789, 333.57617);
			ResetToOrigin();
			SetOrigin(330.26416, 355.24805);
			MoveTo(330.19189, 349.34375);
			MoveTo(330.12012, 347.04004);
			MoveTo(330.12012, 344.52002);
			MoveTo(330.12012, 342.43213);
			MoveTo(330.12012, 336.88818);
			SetLastPoint(331.27197, 336.88818, 332.64014, 336.88818, 334.36816, 336.95996);
			SetLastPoint(336.09619, 337.03223, 337.17578, 337.03223, 337.75195, 337.03223);
			MoveTo(337.75195, 330.6958);
			MoveTo(335.08789, 330.76807);
			MoveTo(330.62402, 330.91211);
			MoveTo(325.43994, 330.98389);
			MoveTo(322.34375, 330.98389);
			MoveTo(322.34375, 333.50391);
			MoveTo(322.41602, 336.31201);
			MoveTo(322.41602, 342.64795);
			MoveTo(322.34375, 355.24805);
			MoveTo(330.26416, 355.24805);
			ResetToOrigin();
			SetOrigin(338.90381, 355.104);
			MoveTo(341.49609, 354.95996);
			MoveTo(344.73584, 354.88818);
			MoveTo(348.19189, 354.88818);
			MoveTo(351.35986, 354.88818);
			MoveTo(352.72803, 354.88818);
			MoveTo(353.95215, 354.88818);
			MoveTo(356.32813, 354.88818);
			MoveTo(357.55176, 354.88818);
			MoveTo(358.63184, 354.95996);
			MoveTo(361.58398, 355.104);
			MoveTo(361.58398, 349.2002);
			MoveTo(358.12793, 349.27197);
			MoveTo(354.09619, 349.34375);
			MoveTo(354.09619, 346.68018);
			MoveTo(354.09619, 344.23193);
			MoveTo(354.16797, 340.12793);
			MoveTo(354.16797, 336.6001);
			MoveTo(354.16797, 331.05615);
			MoveTo(346.39209, 331.05615);
			MoveTo(346.39209, 340.05615);
			MoveTo(346.39209, 343.43994);
			MoveTo(346.46387, 349.34375);
			MoveTo(338.90381, 349.2002);
			MoveTo(338.90381, 355.104);
			ResetToOrigin();
			SetOrigin(364.60791, 351.21582);
			SetLastPoint(365.61621, 352.22412, 367.05615, 353.1601, 369.07178, 354.09619);
			SetLastPoint(371.01611, 354.95996, 373.46387, 355.53613, 376.27197, 355.82422);
			MoveTo(377.27979, 350.13574);
			SetLastPoint(376.41602, 350.13574, 375.76807, 350.13574, 375.33594, 350.06396);
			SetLastPoint(374.90381, 350.06396, 374.3999, 349.99219, 373.96777, 349.91992);
			SetLastPoint(373.46387, 349.84814, 373.03223, 349.77588, 372.81592, 349.7041);
			SetLastPoint(372.52783, 349.63184, 372.16797, 349.48779, 371.80811, 349.34375);
			SetLastPoint(371.16016, 349.05615, 370.87207, 348.55176, 370.87207, 347.97607);
			SetLastPoint(370.87207, 347.68799, 371.01611, 347.3999, 371.37598, 347.18408);
			SetLastPoint(371.73584, 346.896, 372.31201, 346.53613, 373.24805, 346.104);
			MoveTo(373.96777, 345.74414);
			MoveTo(374.54395, 345.38379);
			MoveTo(375.04785, 345.09619);
			SetLastPoint(377.56787, 343.7998, 378.86426, 342.07178, 378.86426, 340.12793);
			MoveTo(378.79199, 339.55176);
			MoveTo(378.79199, 339.04785);
			SetLastPoint(378.57617, 337.96777, 378.14404, 336.95996, 377.42383, 336.02393);
			SetLastPoint(376.63184, 335.08789, 375.6958, 334.22412, 374.3999, 333.43213);
			SetLastPoint(373.104, 332.64014, 371.66406, 331.99219, 370.00781, 331.48779);
			SetLastPoint(369.21582, 331.27197, 368.35205, 331.05615, 367.48779, 330.83984);
			SetLastPoint(366.55176, 330.6958, 365.61621, 330.55176, 364.60791, 330.4082);
			MoveTo(363.67188, 336.24023);
			SetLastPoint(365.47217, 336.24023, 367.12793, 336.45605, 368.49609, 336.81592);
			SetLastPoint(369.86426, 337.24805, 370.58398, 337.896, 370.58398, 338.61621);
			SetLastPoint(370.58398, 338.97607, 370.43994, 339.26416, 370.08008, 339.55176);
			SetLastPoint(369.72021, 339.83984, 369.35986, 340.05615, 369.07178, 340.2002);
			SetLastPoint(369.0, 340.34375, 368.64014, 340.48779, 368.13574, 340.77588);
			MoveTo(366.26416, 341.92822);
			SetLastPoint(363.81592, 343.43994, 362.66406, 345.09619, 362.66406, 346.96777);
			SetLastPoint(362.66406, 347.75977, 362.87988, 348.55176, 363.24023, 349.34375);
			SetLastPoint(363.6001, 350.06396, 364.03223, 350.64014, 364.60791, 351.21582);
			ResetToOrigin();
			SetOrigin(395.42383, 350.42383);
			SetLastPoint(0.0, 0.0, 395.42383, 350.42383, 395.35205, 350.42383);
			MoveTo(395.35205, 355.68018);
			SetLastPoint(395.42383, 355.68018, 395.42383, 355.68018, 395.42383, 355.68018);
			SetLastPoint(397.87207, 355.68018, 399.81592, 355.46387, 401.18408, 355.03223);
			SetLastPoint(402.62402, 354.6001, 403.84814, 354.02393, 404.85596, 353.3042);
			SetLastPoint(405.43213, 352.94385, 405.86426, 352.58398, 406.2959, 352.15186);
			SetLastPoint(406.65625, 351.72021, 407.01611, 351.28809, 407.37598, 350.71191);
			SetLastPoint(408.02393, 349.77588, 408.52783, 348.62402, 408.88818, 347.32813);
			SetLastPoint(409.24805, 345.95996, 409.39209, 344.5918, 409.39209, 343.22412);
			SetLastPoint(409.39209, 342.43213, 409.31982, 341.64014, 409.17578, 340.99219);
			SetLastPoint(409.03223, 340.27197, 408.74414, 339.47998, 408.38379, 338.61621);
			SetLastPoint(407.73584, 337.104, 406.87207, 335.73584, 405.64795, 334.58398);
			SetLastPoint(404.49609, 333.35986, 403.05615, 332.42383, 401.32813, 331.7041);
			SetLastPoint(400.39209, 331.34375, 399.45605, 331.05615, 398.52002, 330.83984);
			SetLastPoint(397.58398, 330.62402, 396.57617, 330.47998, 395.42383, 330.47998);
			SetLastPoint(0.0, 0.0, 395.42383, 330.47998, 395.35205, 330.47998);
			MoveTo(395.35205, 335.73584);
			MoveTo(395.42383, 335.73584);
			SetLastPoint(396.86426, 335.80811, 397.94385, 336.31201, 398.73584, 337.03223);
			SetLastPoint(399.6001, 337.82422, 400.17578, 338.68799, 400.53613, 339.76807);
			SetLastPoint(400.68018, 340.34375, 400.82422, 340.91992, 400.896, 341.49609);
			SetLastPoint(400.96777, 342.0, 401.04004, 342.57617, 401.04004, 343.22412);
			SetLastPoint(401.04004, 345.52783, 400.53613, 347.32813, 399.6001, 348.62402);
			SetLastPoint(398.66406, 349.84814, 397.36816, 350.42383, 395.78418, 350.42383);
			MoveTo(395.42383, 350.42383);
			MoveTo(395.35205, 350.42383);
			SetLastPoint(394.84814, 350.42383, 394.41602, 350.35205, 393.98389, 350.20801);
			SetLastPoint(393.55176, 350.06396, 393.04785, 349.77588, 392.61621, 349.41602);
			SetLastPoint(391.75195, 348.76807, 391.03223, 347.97607, 390.6001, 346.896);
			SetLastPoint(390.31201, 346.46387, 390.09619, 345.88818, 389.95215, 345.24023);
			SetLastPoint(389.80811, 344.66406, 389.73584, 344.01611, 389.73584, 343.22412);
			SetLastPoint(389.73584, 340.84814, 390.24023, 338.97607, 391.24805, 337.68018);
			SetLastPoint(392.25586, 336.38379, 393.47998, 335.73584, 394.99219, 335.73584);
			MoveTo(395.35205, 335.73584);
			MoveTo(395.35205, 330.47998);
			SetLastPoint(393.26416, 330.47998, 391.39209, 330.83984, 389.66406, 331.41602);
			SetLastPoint(387.93604, 331.99219, 386.42383, 332.85596, 385.2002, 333.93604);
			SetLastPoint(383.90381, 335.01611, 382.96777, 336.24023, 382.31982, 337.60791);
			SetLastPoint(382.03223, 338.25586, 381.81592, 338.97607, 381.6001, 339.76807);
			SetLastPoint(381.45605, 340.48779, 381.38379, 341.20801, 381.38379, 342.0);
			MoveTo(381.45605, 343.22412);
			SetLastPoint(381.74414, 345.88818, 382.53613, 348.12012, 383.97607, 349.99219);
			SetLastPoint(385.34375, 351.93604, 387.07178, 353.3042, 389.16016, 354.24023);
			SetLastPoint(391.24805, 355.24805, 393.33594, 355.68018, 395.35205, 355.68018);
			MoveTo(395.35205, 350.42383);
			ResetToOrigin();
			SetOrigin(414.28809, 355.24805);
			MoveTo(420.91211, 355.39209);
			MoveTo(429.12012, 355.68018);
			MoveTo(429.26416, 350.13574);
			MoveTo(421.7041, 349.91992);
			MoveTo(421.7041, 344.5918);
			MoveTo(425.16016, 344.87988);
			MoveTo(428.54395, 345.02393);
			MoveTo(428.68799, 339.6958);
			SetLastPoint(427.82422, 339.6958, 426.6001, 339.6958, 425.01611, 339.6958);
			SetLastPoint(423.43213, 339.6958, 422.35205, 339.6958, 421.7041, 339.6958);
			MoveTo(421.77588, 331.05615);
			MoveTo(414.28809, 331.05615);
			MoveTo(414.28809, 335.01611);
			MoveTo(414.35986, 337.75195);
			MoveTo(414.35986, 340.77588);
			MoveTo(414.35986, 344.37598);
			MoveTo(414.28809, 355.24805);
			ResetToOrigin();
			SetOrigin(430.99219, 355.104);
			MoveTo(433.51221, 354.95996);
			MoveTo(436.75195, 354.88818);
			MoveTo(440.27979, 354.88818);
			MoveTo(443.37598, 354.88818);
			MoveTo(444.74414, 354.88818);
			MoveTo(445.96777, 354.88818);
			MoveTo(448.34375, 354.88818);
			MoveTo(449.56787, 354.88818);
			MoveTo(450.72021, 354.95996);
			MoveTo(453.6001, 355.104);
			MoveTo(453.6001, 349.2002);
			MoveTo(450.14404, 349.27197);
			MoveTo(446.11182, 349.34375);
			MoveTo(446.11182, 346.68018);
			MoveTo(446.18408, 344.23193);
			MoveTo(446.18408, 340.12793);
			MoveTo(446.25586, 336.6001);
			MoveTo(446.25586, 331.05615);
			MoveTo(438.4082, 331.05615);
			MoveTo(438.4082, 340.05615);
			MoveTo(438.47998, 343.43994);
			MoveTo(438.47998, 349.34375);
			MoveTo(430.99219, 349.2002);
			MoveTo(430.99219, 355.104);
			ResetToOrigin();
			// The fill mode is set only after all subpaths have been described, and it is set
			// before the saved depth is restored.
			SetFillMode(PenStyle.Fill);
			RestoreDepth(num7);
			// These four values are the extreme coordinates used by the logo path: minimum x,
			// maximum y, maximum x and minimum y. The box therefore encloses the whole drawing in
			// logo space.
			ProcessOptions logoBox = new ProcessOptions(213.04785, 417.52783, 453.6001, 324.50391);
			// Transforming the box through the same matrix as the path gives its page-space
			// bounding box. For example, the left edge becomes Left + 0.14 × 4.04785 ≈ Left +
			// 0.57. The resulting placed element is queued for Traverse to hand to visitors.
			PendingOps.Add(new PlacedElement(coordinateTransformation.Transform(logoBox).BBox, null, Host.Fonts.CreateFont("http://www.vendor.example/", null, true, null), null));
			_ = Bounds.Height;
			double width = Bounds.Width;
			// num8 is the text size (9). num9 is the link box height, 4 larger than the text size
			// (13).
			double num8 = 9.0;
			double num9 = num8 + 4.0;
			double num10 = 122.0;
			// The credit line starts 122 units in from the right edge and 3 units above the bottom
			// edge.
			double x = Bounds.Left + width - num10;
			double y = Bounds.Bottom + 3.0;
			double num11 = 69.0;
			double num12 = 66.0;
			// The second run starts 69 units before the first run's right end, and the underline
			// spans 66 units from there. With Left 0 and Width 595, the first run is at x 473, the
			// second run at 526, and the underline ends at 592.
			double num13 = x + num10 - num11;
			double x2 = num13 + num12;
			// The underline sits 1.5 units below the text's y.
			double y2 = y - 1.5;
			// The link box starts 69 units in from the right edge, which matches num13 when Left +
			// Width equals Right. It begins at the bottom edge.
			double x3 = Bounds.Right - num11;
			double y3 = Bounds.Bottom;
			// A second saved depth keeps the footer's colours and line width from outliving this
			// method.
			int num14 = SaveState();
			Dalronia.Text.TextFormat textFormat = new Dalronia.Text.TextFormat(new Dalronia.Fonts.FontSpec(new Dalronia.Fonts.FontStack("Times New Roman"), 400, Dalronia.Fonts.FontStyle.Normal, 100.0, Dalronia.Fonts.FontWidth.Normal, Dalronia.Fonts.FontQuality.Normal, false), num8);
			Dalronia.Text.TextLayout textLayout = new Dalronia.Text.TextLayout();
			// A cursor is captured before and after each AppendText. The pairs (cursor, cursor2)
			// and (cursor2, cursor3) therefore select exactly the first run and the second run.
			TextCursor cursor = textLayout.Cursor;
			textLayout.AppendText("Produced by ", textFormat);
			TextCursor cursor2 = textLayout.Cursor;
			textLayout.AppendText("Dalronia Xml2PDF", textFormat);
			TextCursor cursor3 = textLayout.Cursor;
			// The first run uses zeroed sRGB components. The second run and its underline share
			// one reddish colour, so the underline matches the second run.
			SetFillColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3]));
			DrawText(new Dalronia.Text.TextRange(cursor, cursor2), x, y, PathCommandKind.Horizontal);
			SetFillColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3] { 0.3984375, 0.0, 0.0 }));
			DrawText(new Dalronia.Text.TextRange(cursor2, cursor3), num13, y, PathCommandKind.Horizontal);
			SetStrokeColor(new ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3] { 0.3984375, 0.0, 0.0 }));
			SetLineWidth(0.25);
			// This single segment from (num13, y2) to (x2, y2) is stroked at width 0.25, which
			// draws the underline beneath the second run.
			SetOrigin(num13, y2);
			MoveTo(x2, y2);
			StrokePath();
			// Layout runs after both DrawText calls and resolves fonts through the resources' resolver.
			textLayout.Layout(0, false, Resources.Resolver);
			// The box covers 66 by 13 units at the lower-right corner, so it sits over the
			// underlined run rather than the first run.
			ProcessOptions linkBox = new ProcessOptions(x3, y3, x3 + num12, y3 + num9);
			PendingOps.Add(new PlacedElement(linkBox, null, Host.Fonts.CreateFont("http://www.vendor.example/", null, true, null), null));
			// This restores the state saved before the footer. Any caller-visible state therefore
			// matches what it was before the footer was drawn.
			RestoreDepth(num14);
		}

		public override int GetHashCode()
		{
			// The hash comes from the counter value taken at construction, not from the page
			// number. Two pages with equal numbers can still hash differently.
			return id;
		}

		public override string ToString()
		{
			// The text comes from formatting the PageNumber itself, so its exact form depends on
			// that type's own ToString.
			return string.Format("page {0}", pageNumber);
		}
	}
}
