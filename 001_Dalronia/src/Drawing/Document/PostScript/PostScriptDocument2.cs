/*
 * Renders one PostScript page whose content is kept in separate per-level writers. The constructor
 * stores the shared resource writer, and CreateLevel builds each level's writer when a level is
 * first indexed. AddPosition also replays the entries of pattern content into the levels they
 * resolve to. DrawBrandingLogo paints a scaled filled mark, a footer text line with an underline,
 * and two URI link annotations onto the highest level. WriteDocument then appends the page to the
 * output stream: setup comments, resource text, a translation, each level's finished stream, then
 * a trailer.
 */
using DocumentBase = Dalronia.Drawing.Document.PageBase;
using ImageContext = Dalronia.Drawing.Document.Page2;
using GraphicsWriterBase = Dalronia.Drawing.Document.ContentWriter;
using PageLevel = Dalronia.Drawing.Document.OutlineLevel;
using PathCommand = Dalronia.Drawing.Document.PageFlags;
using LinkAnnotation = Dalronia.Drawing.Document.Destination;
using System;
using System.Collections;
using System.IO;

using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.PostScript
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class PostScriptDocument2 : DocumentBase {
		/// <summary>
		/// Shared resource writer. It is handed to every level writer built in CreateLevel, and
		/// WriteDocument uses it to add gradient shadings and pattern resources to the page setup
		/// text.
		/// </summary>
		protected PostScriptResourceWriter Resources;
		
		/// <summary>
		/// Document, page index and media box go to the base page. The resource writer must be kept
		/// before the indexer runs below, because CreateLevel reads it.
		/// </summary>
		public PostScriptDocument2(PostScriptDocument document, int pageIndex, Rectangle2 mediaBox, PostScriptResourceWriter resources) : base(document, pageIndex, mediaBox) {
			Resources = resources;
			// Indexing with a new default level creates that level's writer through CreateLevel, so
			// every page has at least one writer before any drawing happens.
			Writer = this[new PageLevel()];
		}

		/// <summary>
		/// Draws onto the level chosen by the loop below and adds its link annotations to
		/// DefaultLayer. The shapes are drawn through a scaling matrix, and the text is drawn in
		/// plain page coordinates.
		/// </summary>
		internal void DrawBrandingLogo() {
			PageLevel comparableLevel = new PageLevel();
			// The candidate is replaced whenever CompareTo does not return 1. When CompareTo
			// yields -1, 0 or 1, the loop therefore ends on the greatest key. With only the
			// default level present, the default level is used.
			foreach (PageLevel key in levels.Keys) {
				if (comparableLevel.CompareTo(key) != 1) comparableLevel = key;
			}
			GraphicsWriterBase printableLevel = this[comparableLevel];

            // kx = 14 * 2.5 / 250 = 0.14 and ky = 14 / 100 = 0.14, so the outline is scaled
            // evenly. Subtracting 209 * 0.14 = 29.26 and 321 * 0.14 = 44.94 moves the outline's
            // lower-left point (213.05, 324.50) to about Left + 0.57, Bottom + 0.49. The mark ends
            // up about 33.7 wide and 13.0 high.
            double width = 14.0;
            double s = width * 2.5;
            double offsetX = Bounds.Left;
            double offsetY = Bounds.Bottom;
            double kx = s / 250;        //横幅調整用
            double ky = width / 100;    //縦幅調整用
            offsetX = offsetX - kx * 209.0;
            offsetY = offsetY - ky * 321.0;
            // The matrix and colours set next apply only until the RestoreState after the last
            // shape, so later drawing on this level is not scaled or recoloured.
            printableLevel.SaveState();
            printableLevel.ConcatMatrix(new AffineMatrix(kx, 0, 0, ky, offsetX, offsetY));
            // Fill and stroke use the same dark red, which matches FromArgb(102, 0, 0) used for
            // the footer text below (102 / 255 = 0.4).
            printableLevel.SetFillColor(new RgbColor(0.39999, 0, 0));
            printableLevel.SetStrokeColor(new RgbColor(0.39999, 0, 0));
            // Coordinates here are in unscaled outline space; the matrix above maps them onto the
            // page. Each run from MoveTo to PaintPath(Fill) is filled as one path.
            printableLevel.MoveTo(268.91992, 417.52783);
            printableLevel.LineTo(331.41602, 324.50391);
            printableLevel.LineTo(249.33594, 324.79199);
            printableLevel.LineTo(280.51221, 344.52002);
            printableLevel.LineTo(292.17578, 325.43994);
            printableLevel.LineTo(329.75977, 325.36816);
            printableLevel.LineTo(304.41602, 362.52002);
            printableLevel.LineTo(280.65625, 347.32813);
            printableLevel.LineTo(268.91992, 370.15186);
            printableLevel.LineTo(246.38379, 324.50391);
            printableLevel.LineTo(213.04785, 324.50391);
            printableLevel.LineTo(268.91992, 417.52783);
            printableLevel.PaintPath(PathCommand.Fill);
            // This path holds two subpaths, the second starting at the next MoveTo. Both are
            // filled together by the single PaintPath call that closes the group.
            printableLevel.MoveTo(303.91211, 356.3999);
            printableLevel.LineTo(304.2002, 356.3999);
            printableLevel.LineTo(305.56787, 354.31201);
            printableLevel.LineTo(307.65625, 351.07178);
            printableLevel.LineTo(311.75977, 344.80811);
            printableLevel.LineTo(315.0, 339.76807);
            printableLevel.LineTo(316.72803, 337.17578);
            printableLevel.LineTo(318.88818, 333.93604);
            printableLevel.LineTo(312.12012, 329.90381);
            printableLevel.LineTo(309.09619, 335.23193);
            printableLevel.LineTo(303.91211, 334.94385);
            printableLevel.LineTo(303.91211, 339.83984);
            printableLevel.LineTo(306.79199, 340.05615);
            printableLevel.LineTo(303.91211, 345.74414);
            printableLevel.LineTo(303.91211, 345.67188);
            printableLevel.LineTo(303.91211, 356.3999);
            printableLevel.MoveTo(290.08789, 333.57617);
            printableLevel.LineTo(293.11182, 338.54395);
            printableLevel.LineTo(293.97607, 339.98389);
            printableLevel.LineTo(294.76807, 341.35205);
            printableLevel.LineTo(295.91992, 343.2959);
            printableLevel.LineTo(297.14404, 345.24023);
            printableLevel.LineTo(298.51221, 347.61621);
            printableLevel.LineTo(299.73584, 349.63184);
            printableLevel.LineTo(300.6001, 351.14404);
            printableLevel.LineTo(301.53613, 352.65625);
            printableLevel.LineTo(302.61621, 354.38379);
            printableLevel.LineTo(303.83984, 356.3999);
            printableLevel.LineTo(303.91211, 356.3999);
            printableLevel.LineTo(303.91211, 345.67188);
            printableLevel.LineTo(303.26416, 344.52002);
            printableLevel.LineTo(302.68799, 343.22412);
            printableLevel.LineTo(301.96777, 341.71191);
            printableLevel.LineTo(300.95996, 339.6958);
            printableLevel.LineTo(303.91211, 339.83984);
            printableLevel.LineTo(303.91211, 334.94385);
            printableLevel.LineTo(298.7998, 334.58398);
            printableLevel.LineTo(298.2959, 333.57617);
            printableLevel.LineTo(297.79199, 332.42383);
            printableLevel.LineTo(297.14404, 331.12793);
            printableLevel.LineTo(296.56787, 329.90381);
            printableLevel.LineTo(290.08789, 333.57617);
            printableLevel.PaintPath(PathCommand.Fill);
            // Straight segments mixed with two curves; filled as a separate path from the shapes
            // before it.
            printableLevel.MoveTo(330.26416, 355.24805);
            printableLevel.LineTo(330.19189, 349.34375);
            printableLevel.LineTo(330.12012, 347.04004);
            printableLevel.LineTo(330.12012, 344.52002);
            printableLevel.LineTo(330.12012, 342.43213);
            printableLevel.LineTo(330.12012, 336.88818);
            printableLevel.CurveTo(331.27197, 336.88818, 332.64014, 336.88818, 334.36816, 336.95996);
            printableLevel.CurveTo(336.09619, 337.03223, 337.17578, 337.03223, 337.75195, 337.03223);
            printableLevel.LineTo(337.75195, 330.6958);
            printableLevel.LineTo(335.08789, 330.76807);
            printableLevel.LineTo(330.62402, 330.91211);
            printableLevel.LineTo(325.43994, 330.98389);
            printableLevel.LineTo(322.34375, 330.98389);
            printableLevel.LineTo(322.34375, 333.50391);
            printableLevel.LineTo(322.41602, 336.31201);
            printableLevel.LineTo(322.41602, 342.64795);
            printableLevel.LineTo(322.34375, 355.24805);
            printableLevel.LineTo(330.26416, 355.24805);
            printableLevel.PaintPath(PathCommand.Fill);
            printableLevel.MoveTo(338.90381, 355.104);
            printableLevel.LineTo(341.49609, 354.95996);
            printableLevel.LineTo(344.73584, 354.88818);
            printableLevel.LineTo(348.19189, 354.88818);
            printableLevel.LineTo(351.35986, 354.88818);
            printableLevel.LineTo(352.72803, 354.88818);
            printableLevel.LineTo(353.95215, 354.88818);
            printableLevel.LineTo(356.32813, 354.88818);
            printableLevel.LineTo(357.55176, 354.88818);
            printableLevel.LineTo(358.63184, 354.95996);
            printableLevel.LineTo(361.58398, 355.104);
            printableLevel.LineTo(361.58398, 349.2002);
            printableLevel.LineTo(358.12793, 349.27197);
            printableLevel.LineTo(354.09619, 349.34375);
            printableLevel.LineTo(354.09619, 346.68018);
            printableLevel.LineTo(354.09619, 344.23193);
            printableLevel.LineTo(354.16797, 340.12793);
            printableLevel.LineTo(354.16797, 336.6001);
            printableLevel.LineTo(354.16797, 331.05615);
            printableLevel.LineTo(346.39209, 331.05615);
            printableLevel.LineTo(346.39209, 340.05615);
            printableLevel.LineTo(346.39209, 343.43994);
            printableLevel.LineTo(346.46387, 349.34375);
            printableLevel.LineTo(338.90381, 349.2002);
            printableLevel.LineTo(338.90381, 355.104);
            printableLevel.PaintPath(PathCommand.Fill);
            // A closed outline made mostly of curves, filled on its own.
            printableLevel.MoveTo(364.60791, 351.21582);
            printableLevel.CurveTo(365.61621, 352.22412, 367.05615, 353.1601, 369.07178, 354.09619);
            printableLevel.CurveTo(371.01611, 354.95996, 373.46387, 355.53613, 376.27197, 355.82422);
            printableLevel.LineTo(377.27979, 350.13574);
            printableLevel.CurveTo(376.41602, 350.13574, 375.76807, 350.13574, 375.33594, 350.06396);
            printableLevel.CurveTo(374.90381, 350.06396, 374.3999, 349.99219, 373.96777, 349.91992);
            printableLevel.CurveTo(373.46387, 349.84814, 373.03223, 349.77588, 372.81592, 349.7041);
            printableLevel.CurveTo(372.52783, 349.63184, 372.16797, 349.48779, 371.80811, 349.34375);
            printableLevel.CurveTo(371.16016, 349.05615, 370.87207, 348.55176, 370.87207, 347.97607);
            printableLevel.CurveTo(370.87207, 347.68799, 371.01611, 347.3999, 371.37598, 347.18408);
            printableLevel.CurveTo(371.73584, 346.896, 372.31201, 346.53613, 373.24805, 346.104);
            printableLevel.LineTo(373.96777, 345.74414);
            printableLevel.LineTo(374.54395, 345.38379);
            printableLevel.LineTo(375.04785, 345.09619);
            printableLevel.CurveTo(377.56787, 343.7998, 378.86426, 342.07178, 378.86426, 340.12793);
            printableLevel.LineTo(378.79199, 339.55176);
            printableLevel.LineTo(378.79199, 339.04785);
            printableLevel.CurveTo(378.57617, 337.96777, 378.14404, 336.95996, 377.42383, 336.02393);
            printableLevel.CurveTo(376.63184, 335.08789, 375.6958, 334.22412, 374.3999, 333.43213);
            printableLevel.CurveTo(373.104, 332.64014, 371.66406, 331.99219, 370.00781, 331.48779);
            printableLevel.CurveTo(369.21582, 331.27197, 368.35205, 331.05615, 367.48779, 330.83984);
            printableLevel.CurveTo(366.55176, 330.6958, 365.61621, 330.55176, 364.60791, 330.4082);
            printableLevel.LineTo(363.67188, 336.24023);
            printableLevel.CurveTo(365.47217, 336.24023, 367.12793, 336.45605, 368.49609, 336.81592);
            printableLevel.CurveTo(369.86426, 337.24805, 370.58398, 337.896, 370.58398, 338.61621);
            printableLevel.CurveTo(370.58398, 338.97607, 370.43994, 339.26416, 370.08008, 339.55176);
            printableLevel.CurveTo(369.72021, 339.83984, 369.35986, 340.05615, 369.07178, 340.2002);
            printableLevel.CurveTo(369.0, 340.34375, 368.64014, 340.48779, 368.13574, 340.77588);
            printableLevel.LineTo(366.26416, 341.92822);
            printableLevel.CurveTo(363.81592, 343.43994, 362.66406, 345.09619, 362.66406, 346.96777);
            printableLevel.CurveTo(362.66406, 347.75977, 362.87988, 348.55176, 363.24023, 349.34375);
            printableLevel.CurveTo(363.6001, 350.06396, 364.03223, 350.64014, 364.60791, 351.21582);
            printableLevel.PaintPath(PathCommand.Fill);
            // Outer and inner contours are built in one path and filled with one PaintPath call.
            printableLevel.MoveTo(395.42383, 350.42383);
            printableLevel.CurveTo(0.0, 0.0, 395.42383, 350.42383, 395.35205, 350.42383);
            printableLevel.LineTo(395.35205, 355.68018);
            printableLevel.CurveTo(395.42383, 355.68018, 395.42383, 355.68018, 395.42383, 355.68018);
            printableLevel.CurveTo(397.87207, 355.68018, 399.81592, 355.46387, 401.18408, 355.03223);
            printableLevel.CurveTo(402.62402, 354.6001, 403.84814, 354.02393, 404.85596, 353.3042);
            printableLevel.CurveTo(405.43213, 352.94385, 405.86426, 352.58398, 406.2959, 352.15186);
            printableLevel.CurveTo(406.65625, 351.72021, 407.01611, 351.28809, 407.37598, 350.71191);
            printableLevel.CurveTo(408.02393, 349.77588, 408.52783, 348.62402, 408.88818, 347.32813);
            printableLevel.CurveTo(409.24805, 345.95996, 409.39209, 344.5918, 409.39209, 343.22412);
            printableLevel.CurveTo(409.39209, 342.43213, 409.31982, 341.64014, 409.17578, 340.99219);
            printableLevel.CurveTo(409.03223, 340.27197, 408.74414, 339.47998, 408.38379, 338.61621);
            printableLevel.CurveTo(407.73584, 337.104, 406.87207, 335.73584, 405.64795, 334.58398);
            printableLevel.CurveTo(404.49609, 333.35986, 403.05615, 332.42383, 401.32813, 331.7041);
            printableLevel.CurveTo(400.39209, 331.34375, 399.45605, 331.05615, 398.52002, 330.83984);
            printableLevel.CurveTo(397.58398, 330.62402, 396.57617, 330.47998, 395.42383, 330.47998);
            printableLevel.CurveTo(0.0, 0.0, 395.42383, 330.47998, 395.35205, 330.47998);
            printableLevel.LineTo(395.35205, 335.73584);
            printableLevel.LineTo(395.42383, 335.73584);
            printableLevel.CurveTo(396.86426, 335.80811, 397.94385, 336.31201, 398.73584, 337.03223);
            printableLevel.CurveTo(399.6001, 337.82422, 400.17578, 338.68799, 400.53613, 339.76807);
            printableLevel.CurveTo(400.68018, 340.34375, 400.82422, 340.91992, 400.896, 341.49609);
            printableLevel.CurveTo(400.96777, 342.0, 401.04004, 342.57617, 401.04004, 343.22412);
            printableLevel.CurveTo(401.04004, 345.52783, 400.53613, 347.32813, 399.6001, 348.62402);
            printableLevel.CurveTo(398.66406, 349.84814, 397.36816, 350.42383, 395.78418, 350.42383);
            printableLevel.LineTo(395.42383, 350.42383);
            printableLevel.LineTo(395.35205, 350.42383);
            printableLevel.CurveTo(394.84814, 350.42383, 394.41602, 350.35205, 393.98389, 350.20801);
            printableLevel.CurveTo(393.55176, 350.06396, 393.04785, 349.77588, 392.61621, 349.41602);
            printableLevel.CurveTo(391.75195, 348.76807, 391.03223, 347.97607, 390.6001, 346.896);
            printableLevel.CurveTo(390.31201, 346.46387, 390.09619, 345.88818, 389.95215, 345.24023);
            printableLevel.CurveTo(389.80811, 344.66406, 389.73584, 344.01611, 389.73584, 343.22412);
            printableLevel.CurveTo(389.73584, 340.84814, 390.24023, 338.97607, 391.24805, 337.68018);
            printableLevel.CurveTo(392.25586, 336.38379, 393.47998, 335.73584, 394.99219, 335.73584);
            printableLevel.LineTo(395.35205, 335.73584);
            printableLevel.LineTo(395.35205, 330.47998);
            printableLevel.CurveTo(393.26416, 330.47998, 391.39209, 330.83984, 389.66406, 331.41602);
            printableLevel.CurveTo(387.93604, 331.99219, 386.42383, 332.85596, 385.2002, 333.93604);
            printableLevel.CurveTo(383.90381, 335.01611, 382.96777, 336.24023, 382.31982, 337.60791);
            printableLevel.CurveTo(382.03223, 338.25586, 381.81592, 338.97607, 381.6001, 339.76807);
            printableLevel.CurveTo(381.45605, 340.48779, 381.38379, 341.20801, 381.38379, 342.0);
            printableLevel.LineTo(381.45605, 343.22412);
            printableLevel.CurveTo(381.74414, 345.88818, 382.53613, 348.12012, 383.97607, 349.99219);
            printableLevel.CurveTo(385.34375, 351.93604, 387.07178, 353.3042, 389.16016, 354.24023);
            printableLevel.CurveTo(391.24805, 355.24805, 393.33594, 355.68018, 395.35205, 355.68018);
            printableLevel.LineTo(395.35205, 350.42383);
            printableLevel.PaintPath(PathCommand.Fill);
            // The remaining two shapes are again straight-edged outlines, each with its own fill.
            printableLevel.MoveTo(414.28809, 355.24805);
            printableLevel.LineTo(420.91211, 355.39209);
            printableLevel.LineTo(429.12012, 355.68018);
            printableLevel.LineTo(429.26416, 350.13574);
            printableLevel.LineTo(421.7041, 349.91992);
            printableLevel.LineTo(421.7041, 344.5918);
            printableLevel.LineTo(425.16016, 344.87988);
            printableLevel.LineTo(428.54395, 345.02393);
            printableLevel.LineTo(428.68799, 339.6958);
            printableLevel.CurveTo(427.82422, 339.6958, 426.6001, 339.6958, 425.01611, 339.6958);
            printableLevel.CurveTo(423.43213, 339.6958, 422.35205, 339.6958, 421.7041, 339.6958);
            printableLevel.LineTo(421.77588, 331.05615);
            printableLevel.LineTo(414.28809, 331.05615);
            printableLevel.LineTo(414.28809, 335.01611);
            printableLevel.LineTo(414.35986, 337.75195);
            printableLevel.LineTo(414.35986, 340.77588);
            printableLevel.LineTo(414.35986, 344.37598);
            printableLevel.LineTo(414.28809, 355.24805);
            printableLevel.PaintPath(PathCommand.Fill);
            printableLevel.MoveTo(430.99219, 355.104);
            printableLevel.LineTo(433.51221, 354.95996);
            printableLevel.LineTo(436.75195, 354.88818);
            printableLevel.LineTo(440.27979, 354.88818);
            printableLevel.LineTo(443.37598, 354.88818);
            printableLevel.LineTo(444.74414, 354.88818);
            printableLevel.LineTo(445.96777, 354.88818);
            printableLevel.LineTo(448.34375, 354.88818);
            printableLevel.LineTo(449.56787, 354.88818);
            printableLevel.LineTo(450.72021, 354.95996);
            printableLevel.LineTo(453.6001, 355.104);
            printableLevel.LineTo(453.6001, 349.2002);
            printableLevel.LineTo(450.14404, 349.27197);
            printableLevel.LineTo(446.11182, 349.34375);
            printableLevel.LineTo(446.11182, 346.68018);
            printableLevel.LineTo(446.18408, 344.23193);
            printableLevel.LineTo(446.18408, 340.12793);
            printableLevel.LineTo(446.25586, 336.6001);
            printableLevel.LineTo(446.25586, 331.05615);
            printableLevel.LineTo(438.4082, 331.05615);
            printableLevel.LineTo(438.4082, 340.05615);
            printableLevel.LineTo(438.47998, 343.43994);
            printableLevel.LineTo(438.47998, 349.34375);
            printableLevel.LineTo(430.99219, 349.2002);
            printableLevel.LineTo(430.99219, 355.104);
            printableLevel.PaintPath(PathCommand.Fill);

            // Drops the scaling matrix and colours, so the footer text below is placed in plain
            // page coordinates.
            printableLevel.RestoreState();
			// Spans the outline's extreme coordinates: 213.04785 to 453.6001 in x, and 324.50391
			// to 417.52783 in y.
			Rectangle2 position = new Rectangle2(213.04785, 417.52783, 453.6001, 324.50391);
			// Built with the same scale and offsets as the drawing, so the clickable area lands on
			// the painted mark rather than on raw outline coordinates.
			LinkAnnotation ln = new LinkAnnotation(DefaultLayer, new AffineMatrix(kx, 0, 0, ky, offsetX, offsetY).Transform(new Quadrilateral(position)), comparableLevel);
			ln.Attributes["URI"] = "http://www.vendor.example/";
			// The annotation goes into DefaultLayer, not into a level's content stream. It is tied
			// to the chosen level only through the constructor argument.
			DefaultLayer.Elements.Add(ln);

            //「Produced by Dalronia Xml2PDF」の表示
			double fontSize = 9;
			// Worked example with Bounds.Left 0, Width 595 and Right 595: xPos = 595 - 122 = 473
			// and x1 = 473 + 122 - 69 = 526. x2 = 526 + 66 = 592 and linkX = 595 - 69 = 526, so
			// the link starts where the underline starts.
			double rectHeight = fontSize + 4,
				   rectWidth = 122,
                   xPos = Bounds.Left + Bounds.Width - rectWidth,
                   yPos = Bounds.Bottom + 3;
            // The underline sits at y1 = yPos - 1.5, that is Bottom + 1.5, just below the text
            // baseline at Bottom + 3.
            double padding = 3;
            double textWidth = 69,
                   lineWidth = 66,
                   x1 = xPos + rectWidth - textWidth,
                   x2 = x1 + lineWidth;
            double y1 = yPos - padding / 2,
                   linkX = Bounds.Right - textWidth,
                   linkY = Bounds.Bottom;

            // Keeps the font, colour and line width changes below inside this block; the matching
            // RestoreState ends the block.
            printableLevel.SaveState();

            //文言の表示
            HelveticaFontInfo fontQuery = new HelveticaFontInfo();
            {
                bool created = false;
                // The font is requested from the owning document's resources, not from this page's
                // Resources field, using the fixed Helvetica query defined at the end of this
                // class.
                IFont font = Document.Resources.GetFont(fontQuery, 1 * 97, false, ref created);
                printableLevel.SetFont(font, fontSize);
                // The first run is placed at xPos, 122 units left of Left + Width, and is shown in
                // black.
                printableLevel.MoveTextPosition(xPos, yPos);

                printableLevel.SetFillColor((RgbColor)System.Drawing.Color.Black);
                printableLevel.ShowText("Produced by ");

                // Fill is the colour the text uses. Stroke is set as well because the underline
                // below is stroked.
                printableLevel.SetFillColor((RgbColor)System.Drawing.Color.FromArgb(102, 0, 0));
                printableLevel.SetStrokeColor((RgbColor)System.Drawing.Color.FromArgb(102, 0, 0));
                // The second run starts at x1, 53 units right of xPos.
                printableLevel.MoveTextPosition(x1, yPos);
                printableLevel.ShowText("Dalronia Xml2PDF");

                // With a font size of 9 this gives a 0.45-wide underline.
                printableLevel.SetLineWidth(fontSize / 20.0);
                // Each path call returns the writer, so the underline from x1 to x2 (66 units) is
                // drawn and stroked in one chain.
                printableLevel.MoveTo(x1, y1).LineTo(x2, y1).PaintPath(PathCommand.Stroke);

                // The link box is 66 wide and 13 high, from Bottom upward. It covers the
                // underlined text and is not transformed, unlike the first link.
                position = new Rectangle2(linkX, linkY, linkX + lineWidth, linkY + rectHeight);
                LinkAnnotation link = new LinkAnnotation(DefaultLayer, new Quadrilateral(position), comparableLevel);
                link.Attributes["URI"] = "http://www.vendor.example/";
                DefaultLayer.Elements.Add(link);

                printableLevel.RestoreState();
            }
		}

		/// <summary>
		/// Appends this page to output; calling it once per page in order builds the page sequence.
		/// The stream of every level is finished here, so all drawing on this page must happen
		/// before this call.
		/// </summary>
		public void WriteDocument(Stream output, bool mergeStreams) {
			// Writing from the end keeps content already in the stream, such as earlier pages,
			// ahead of this page.
			output.Seek(0, SeekOrigin.End);

			// PageNumber is zero-based, so page 0 is written as "%%Page: 1 1". Replace(',', '.')
			// is needed because ToString follows the current culture, and a width of 595.5 could
			// otherwise come out as "595,5", which is not a PostScript number.
			string text = "\n\n%%Page: " + (PageNumber + 1) + " " + (PageNumber + 1) + "\n" +
				"%%BeginPageSetup\n<< /PageSize [" + Bounds.Width.ToString().Replace(',', '.') + " " + Bounds.Height.ToString().Replace(',', '.') + "] >> spd\n/_defaultmatrix matrix currentmatrix def\n";
			// Both calls extend text through ref, so shading and pattern definitions land between
			// BeginPageSetup and EndPageSetup.
			Resources.AppendGradientShadings(ref text);
			Resources.AppendPatternResources(ref text);
			// Translates by minus the lower-left corner, moving Bounds.Left/Bottom to the origin.
			// For example, Left 10 and Bottom 20 give "[1 0 0 1 -10 -20] cm".
			text += "%%EndPageSetup\n[1 0 0 1 " + (-Bounds.Left).ToString().Replace(',', '.') + " " + (-Bounds.Bottom).ToString().Replace(',', '.') + "] cm\n";

			// Each char is written as its low byte, one byte per character; the trailer below is
			// encoded the same way.
			byte[] aBytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++) {
				aBytes[i] = (byte) text[i];
			}
			output.Write(aBytes, 0, aBytes.Length);

			// With more than one level and mergeStreams set, all level streams are first copied
			// into one buffer and written with a single call. Otherwise each level is written
			// separately, in the same order.
			if (levels.Count > 1 && mergeStreams) {
				MemoryStream memoryStream = new MemoryStream();
				byte[] buffer = new byte[2048];
				int n;
				// Values are enumerated in the order the levels collection gives them, which sets
				// the stacking order of the levels on the page.
				foreach (PdfContentWriter printableLevel in levels.Values) {
					// Each level's stream is read in 2048-byte chunks until Read returns 0, so a
					// stream of any length is copied whole.
					Stream ins = printableLevel.FinishStream();
					while ((n = ins.Read(buffer, 0, buffer.Length)) != 0) {
						memoryStream.Write(buffer, 0, n);
					}
				}
				// The merged length is cast to int, so the merged content of one page must stay
				// below 2 GB.
				output.Write(memoryStream.ToArray(), 0, (int) memoryStream.Length);
			} else {
				foreach (PdfContentWriter printableLevel in levels.Values) {
					// The cast requires FinishStream to return a MemoryStream here. Any other
					// stream type would throw InvalidCastException.
					MemoryStream memoryStream = (MemoryStream) printableLevel.FinishStream();
					output.Write(memoryStream.ToArray(), 0, (int) memoryStream.Length);
				}
			}

			// Written after all level content, closing the page after the setup block opened
			// above.
			string fin = "sp\n%%PageTrailer\n";
			aBytes = new byte[fin.Length];
			for (int i = 0; i < fin.Length; i++) {
				aBytes[i] = (byte) fin[i];
			}
			output.Write(aBytes, 0, aBytes.Length);
		}

		/// <summary>
		/// Each new level gets a writer bound to this page, the level and the shared resource
		/// writer. The writer is returned after one SaveState, so every level's content opens with
		/// a saved graphics state.
		/// </summary>
		protected override GraphicsWriterBase CreateLevel(PageLevel level) {
			return new PdfContentWriter(this, level, Resources).SaveState();
		}

		/// <summary>
		/// After the base placement, pattern content is replayed into the page's levels. Other
		/// canvases get only the base behaviour.
		/// </summary>
		public override void AddPosition(ImageContext canvas, Rectangle2 position, PageLevel level) {
			base.AddPosition(canvas, position, level);
			if (canvas is PatternContent pattern) {
				// Must run before Entries is read. Each entry's key is cast to a level and its
				// value is read as form code; a value that is not a string becomes null.
				pattern.PrepareEntries();
				foreach (DictionaryEntry entry in pattern.Entries) {
					string code = entry.Value as string;
					// Indexing with the entry's level may create that level through CreateLevel.
					// ResolveLevel combines it with the requested level to choose the writer that
					// receives the form.
					PdfContentWriter printableLevel = (PdfContentWriter) this[ImageContext.ResolveLevel(this[(PageLevel) entry.Key], level)];
					// Begin/End and Save/RestoreState wrap each form, so state changes inside one
					// form do not carry over to the next entry or to later drawing.
					printableLevel.Begin();
					printableLevel.SaveState();
					printableLevel.WriteExecForm(code);
					printableLevel.RestoreState();
					printableLevel.End();
				}
			}
		}

        /// <summary>
        /// Fixed query used only for the footer text. It names a single Helvetica family in normal
        /// style, not embeddable, with no kerning, outlines or bitmaps, and a null Entries list.
        /// </summary>
        private class HelveticaFontInfo : IFontQuery {
			public FontFamily[] Families { get { return new FontFamily[] { FontFamily.Create("Helvetica") }; } }
			public float Size2 { get { return 100; } }
			public FontStyle Style { get { return FontStyle.Normal; } }
			public bool IsEmbeddable { get { return false; } }
			public ushort UnitsPerEm { get { return 400; } }
			public bool IsSymbolic { get { return false; } }
			public bool HasKerning { get { return false; } }
			public bool HasOutlines { get { return false; } }
			public bool HasBitmaps { get { return false; } }
			public IList Entries { get { return null; } }
		}
	}
}
