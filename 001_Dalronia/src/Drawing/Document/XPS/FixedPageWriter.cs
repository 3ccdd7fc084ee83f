/*
 * Builds one fixed page of an XPS package and writes it as its own ZIP entry. Drawing is split
 * into layers keyed by NestingLevel, each created as an XpsWriter, and a ChildWriter collects the
 * resources the page uses. AddPosition places another page's content on this page and, for a
 * PositionedPage, copies that page's layers into matching layers here. Save is the final call: it
 * may first add the watermark drawing, then writes the page header, resource dictionary, every
 * layer, named-destination paths, hyperlink paths and the closing tag, and finally the page's
 * relationships part.
 */
using PageHandle = Dalronia.Drawing.Document.PageBase;
using ContextBase = Dalronia.Drawing.Document.Page2;
using LayerBase = Dalronia.Drawing.Document.ContentWriter;
using NestingLevel = Dalronia.Drawing.Document.OutlineLevel;
using PositionRecord = Dalronia.Drawing.Document.PageVisit;
using OutlineTarget = Dalronia.Drawing.Document.Destination;
using LinkTarget = Dalronia.Drawing.Document.PageLocation;
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml;
using Dalronia.Core;
using Dalronia.Filters.Zip;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Fonts;
using Color = System.Drawing.Color;

namespace Dalronia.Drawing.Document.XPS
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
	using Formatting = System.Xml.Formatting;
using Rectangle2 = Dalronia.Core.Rectangle2;
	/// <exclude/>
	/// <remarks>
	/// http://msdn2.microsoft.com/en-us/library/ms742542.aspx
	/// </remarks>
	internal class FixedPageWriter : PageHandle
	{
        /// <summary>
        /// Resources used by this page; Save writes their dictionary into the page only when
        /// usedResources is non-empty, but always writes the relationships entry from it.
        /// </summary>
        internal ChildWriter resources;

		/// <summary>
		/// The base constructor runs first, so the indexer used below can already create layers
		/// through CreateLevel.
		/// </summary>
		public FixedPageWriter(XpsDocumentWriter document, int number, Rectangle2 bounds)
			: base(document, number, bounds)
		{
            resources = new ChildWriter(document.Part);

            // Writer starts as the layer for a default NestingLevel, so every page has at least
            // that level among its layers.
            Writer = this[new NestingLevel()];
		}

		/// <summary>
		/// Every layer this page creates is an XpsWriter; AddPosition, SaveWatermark and Save cast
		/// layers to XpsWriter and depend on this.
		/// </summary>
		protected override LayerBase CreateLevel(NestingLevel level)
		{
            return new XpsWriter(this, level);
		}

		/// <summary>
		/// Records where serializable is drawn on this page and, for a PositionedPage, draws each
		/// of its layers into the layer of this page that ResolveLevel picks for it.
		/// </summary>
		public override void AddPosition(ContextBase serializable, Rectangle2 position, NestingLevel level)
		{
			// Cloned so that Multiply below changes only the copy, not the current writer state.
			AffineMatrix matrix = Writer.State.Transform.Clone();
			// The result is the current transform followed by the mapping from serializable.Bounds
			// onto position; for example, bounds 100 wide placed in a 50-wide position give a
			// horizontal scale of 0.5 before the current transform applies.
			matrix.Multiply(AffineMatrix.FromRectangles(serializable.Bounds, position));
			// The state stack is cloned so that later pushes and pops on this page do not change
			// what the record holds.
			PositionRecord path = new PositionRecord(this, matrix, Writer.Level, stateStack.Clone() as Stack);
			// The same record goes both into the placed page's Positions and into this page's
			// entries.
			serializable.Positions.Add(path);
            entries.Add(path);

			PositionedPage container = serializable as PositionedPage;
			if ( container != null )
			{
				XpsWriter collection;
				// Each source layer is finished before it is drawn as a symbol, and the target
				// layer is wrapped in Begin/End for that single draw.
				foreach ( XpsWriter item in container.LevelValues )
				{
					collection = (XpsWriter)this[ResolveLevel(item, level)];
					item.Finish();
					collection.Begin();
					collection.DrawSymbol(item, position);
					collection.End();
				}
			}
		}

        /// <summary>
        /// Draws a logo, a caption and two link areas onto this page; Save calls it only when
        /// FloatBounds.IsEvaluation() returns true, and before any layer is written, so the drawing
        /// ends up in the page markup.
        /// </summary>
        private void SaveWatermark()
        {
            NestingLevel minimumLevel = new NestingLevel();
            // The candidate is replaced whenever its CompareTo against a key does not return 1, so
            // with a CompareTo that returns -1, 0 or 1 the scan ends on the key that compares
            // highest, falling back to the default level.
            foreach (NestingLevel item in levels.Keys)
            {
                if (minimumLevel.CompareTo(item) != 1)
                    minimumLevel = item;
            }

            // The chosen layer is finished and then drawn into, and every later drawing call in
            // this method goes to this same layer.
            LayerBase collection = this[minimumLevel];
            (collection as XpsWriter).Finish();

            Rectangle2 position = Bounds;
            {
                double watermarkImageWidth = 14.0;
                // Worked values: watermarkImageWidth1 is 35, so xRatio is 35 / 250 = 0.14 and
                // yRatio is 14 / 100 = 0.14, which gives an equal scale on both axes.
                double watermarkImageWidth1 = watermarkImageWidth * 2.5;

                double xRatio = watermarkImageWidth1 / 250.0;
                double yRatio = watermarkImageWidth / 100.0;
                // With a ratio of 0.14, left is Bounds.Left - 29.26 and bottom is Bounds.Bottom -
                // 44.94; these offsets pull the logo coordinates below back to the page corner.
                double watermarkImageLeft = position.Left - xRatio * 209;
                double watermarkImageBottom = position.Bottom - yRatio * 321;

                // The SaveState/RestoreState pair keeps this matrix and these colours limited to
                // the logo paths.
                collection.SaveState();
                {
                    // Maps the logo coordinates, taking x' = 0.14x + left and y' = 0.14y + bottom;
                    // the x range 213.05–453.60 lands at about Left + 0.57 to Left + 34.24, and
                    // the y range 324.50–417.53 lands at about Bottom + 0.49 to Bottom + 13.51.
                    collection.ConcatMatrix(new AffineMatrix(
                        xRatio, 0, 0, yRatio,
                        watermarkImageLeft, watermarkImageBottom
                    ));
                 
                    // 0.39999 is close to 102 / 255, so this red matches the Color.FromArgb(102,
                    // 0, 0) used for the caption further down.
                    collection.SetFillColor(new RgbColor(0.39999, 0, 0));
                    collection.SetStrokeColor(new RgbColor(0.39999, 0, 0));

                    // Each run of MoveTo, LineTo and CurveTo calls up to a PaintPath builds one
                    // shape in the unscaled logo coordinate space, and that PaintPath paints it.
                    collection.MoveTo(268.91992, 417.52783);
                    collection.LineTo(331.41602, 324.50391);
                    collection.LineTo(249.33594, 324.79199);
                    collection.LineTo(280.51221, 344.52002);
                    collection.LineTo(292.17578, 325.43994);
                    collection.LineTo(329.75977, 325.36816);
                    collection.LineTo(304.41602, 362.52002);
                    collection.LineTo(280.65625, 347.32813);
                    collection.LineTo(268.91992, 370.15186);
                    collection.LineTo(246.38379, 324.50391);
                    collection.LineTo(213.04785, 324.50391);
                    collection.LineTo(268.91992, 417.52783);
                    collection.PaintPath(PageFlags.Right);

                    collection.MoveTo(303.91211, 356.3999);
                    collection.LineTo(304.2002, 356.3999);
                    collection.LineTo(305.56787, 354.31201);
                    collection.LineTo(307.65625, 351.07178);
                    collection.LineTo(311.75977, 344.80811);
                    collection.LineTo(315, 339.76807);
                    collection.LineTo(316.72803, 337.17578);
                    collection.LineTo(318.88818, 333.93604);
                    collection.LineTo(312.12012, 329.90381);
                    collection.LineTo(309.09619, 335.23193);
                    collection.LineTo(303.91211, 334.94385);
                    collection.LineTo(303.91211, 339.83984);
                    collection.LineTo(306.79199, 340.05615);
                    collection.LineTo(303.91211, 345.74414);
                    collection.LineTo(303.91211, 345.67188);
                    collection.LineTo(303.91211, 356.3999);
                    // A second MoveTo inside the same run begins another subpath, so both outlines
                    // are painted together by the next PaintPath.
                    collection.MoveTo(290.08789, 333.57617);
                    collection.LineTo(293.11182, 338.54395);
                    collection.LineTo(293.97607, 339.98389);
                    collection.LineTo(294.76807, 341.35205);
                    collection.LineTo(295.91992, 343.2959);
                    collection.LineTo(297.14404, 345.24023);
                    collection.LineTo(298.51221, 347.61621);
                    collection.LineTo(299.73584, 349.63184);
                    collection.LineTo(300.6001, 351.14404);
                    collection.LineTo(301.53613, 352.65625);
                    collection.LineTo(302.61621, 354.38379);
                    collection.LineTo(303.83984, 356.3999);
                    collection.LineTo(303.91211, 356.3999);
                    collection.LineTo(303.91211, 345.67188);
                    collection.LineTo(303.26416, 344.52002);
                    collection.LineTo(302.68799, 343.22412);
                    collection.LineTo(301.96777, 341.71191);
                    collection.LineTo(300.95996, 339.6958);
                    collection.LineTo(303.91211, 339.83984);
                    collection.LineTo(303.91211, 334.94385);
                    collection.LineTo(298.7998, 334.58398);
                    collection.LineTo(298.2959, 333.57617);
                    collection.LineTo(297.79199, 332.42383);
                    collection.LineTo(297.14404, 331.12793);
                    collection.LineTo(296.56787, 329.90381);
                    collection.LineTo(290.08789, 333.57617);
                    collection.PaintPath(PageFlags.Right);
          
                    collection.MoveTo(330.26416, 355.24805);
                    collection.LineTo(330.19189, 349.34375);
                    collection.LineTo(330.12012, 347.04004);
                    collection.LineTo(330.12012, 344.52002);
                    collection.LineTo(330.12012, 342.43213);
                    collection.LineTo(330.12012, 336.88818);
                    collection.CurveTo(331.27197, 336.88818, 332.64014, 336.88818, 334.36816, 336.95996);
                    collection.CurveTo(336.09619, 337.03223, 337.17578, 337.03223, 337.75195, 337.03223);
                    collection.LineTo(337.75195, 330.6958);
                    collection.LineTo(335.08789, 330.76807);
                    collection.LineTo(330.62402, 330.91211);
                    collection.LineTo(325.43994, 330.98389);
                    collection.LineTo(322.34375, 330.98389);
                    collection.LineTo(322.34375, 333.50391);
                    collection.LineTo(322.41602, 336.31201);
                    collection.LineTo(322.41602, 342.64795);
                    collection.LineTo(322.34375, 355.24805);
                    collection.LineTo(330.26416, 355.24805);
                    collection.PaintPath(PageFlags.Right);

                    collection.MoveTo(338.90381, 355.104);
                    collection.LineTo(341.49609, 354.95996);
                    collection.LineTo(344.73584, 354.88818);
                    collection.LineTo(348.19189, 354.88818);
                    collection.LineTo(351.35986, 354.88818);
                    collection.LineTo(352.72803, 354.88818);
                    collection.LineTo(353.95215, 354.88818);
                    collection.LineTo(356.32813, 354.88818);
                    collection.LineTo(357.55176, 354.88818);
                    collection.LineTo(358.63184, 354.95996);
                    collection.LineTo(361.58398, 355.104);
                    collection.LineTo(361.58398, 349.2002);
                    collection.LineTo(358.12793, 349.27197);
                    collection.LineTo(354.09619, 349.34375);
                    collection.LineTo(354.09619, 346.68018);
                    collection.LineTo(354.09619, 344.23193);
                    collection.LineTo(354.16797, 340.12793);
                    collection.LineTo(354.16797, 336.6001);
                    collection.LineTo(354.16797, 331.05615);
                    collection.LineTo(346.39209, 331.05615);
                    collection.LineTo(346.39209, 340.05615);
                    collection.LineTo(346.39209, 343.43994);
                    collection.LineTo(346.46387, 349.34375);
                    collection.LineTo(338.90381, 349.2002);
                    collection.LineTo(338.90381, 355.104);
                    collection.PaintPath(PageFlags.Right);
 
                    collection.MoveTo(364.60791, 351.21582);
                    collection.CurveTo(365.61621, 352.22412, 367.05615, 353.1601, 369.07178, 354.09619);
                    collection.CurveTo(371.01611, 354.95996, 373.46387, 355.53613, 376.27197, 355.82422);
                    collection.LineTo(377.27979, 350.13574);
                    collection.CurveTo(376.41602, 350.13574, 375.76807, 350.13574, 375.33594, 350.06396);
                    collection.CurveTo(374.90381, 350.06396, 374.3999, 349.99219, 373.96777, 349.91992);
                    collection.CurveTo(373.46387, 349.84814, 373.03223, 349.77588, 372.81592, 349.7041);
                    collection.CurveTo(372.52783, 349.63184, 372.16797, 349.48779, 371.80811, 349.34375);
                    collection.CurveTo(371.16016, 349.05615, 370.87207, 348.55176, 370.87207, 347.97607);
                    collection.CurveTo(370.87207, 347.68799, 371.01611, 347.3999, 371.37598, 347.18408);
                    collection.CurveTo(371.73584, 346.896, 372.31201, 346.53613, 373.24805, 346.104);
                    collection.LineTo(373.96777, 345.74414);
                    collection.LineTo(374.54395, 345.38379);
                    collection.LineTo(375.04785, 345.09619);
                    collection.CurveTo(377.56787, 343.7998, 378.86426, 342.07178, 378.86426, 340.12793);
                    collection.LineTo(378.79199, 339.55176);
                    collection.LineTo(378.79199, 339.04785);
                    collection.CurveTo(378.57617, 337.96777, 378.14404, 336.95996, 377.42383, 336.02393);
                    collection.CurveTo(376.63184, 335.08789, 375.6958, 334.22412, 374.3999, 333.43213);
                    collection.CurveTo(373.104, 332.64014, 371.66406, 331.99219, 370.00781, 331.48779);
                    collection.CurveTo(369.21582, 331.27197, 368.35205, 331.05615, 367.48779, 330.83984);
                    collection.CurveTo(366.55176, 330.6958, 365.61621, 330.55176, 364.60791, 330.4082);
                    collection.LineTo(363.67188, 336.24023);
                    collection.CurveTo(365.47217, 336.24023, 367.12793, 336.45605, 368.49609, 336.81592);
                    collection.CurveTo(369.86426, 337.24805, 370.58398, 337.896, 370.58398, 338.61621);
                    collection.CurveTo(370.58398, 338.97607, 370.43994, 339.26416, 370.08008, 339.55176);
                    collection.CurveTo(369.72021, 339.83984, 369.35986, 340.05615, 369.07178, 340.2002);
                    collection.CurveTo(369, 340.34375, 368.64014, 340.48779, 368.13574, 340.77588);
                    collection.LineTo(366.26416, 341.92822);
                    collection.CurveTo(363.81592, 343.43994, 362.66406, 345.09619, 362.66406, 346.96777);
                    collection.CurveTo(362.66406, 347.75977, 362.87988, 348.55176, 363.24023, 349.34375);
                    collection.CurveTo(363.6001, 350.06396, 364.03223, 350.64014, 364.60791, 351.21582);
                    collection.PaintPath(PageFlags.Right);

                    collection.MoveTo(395.42383, 350.42383);
                    collection.CurveTo(0, 0, 395.42383, 350.42383, 395.35205, 350.42383);
                    collection.LineTo(395.35205, 355.68018);
                    collection.CurveTo(395.42383, 355.68018, 395.42383, 355.68018, 395.42383, 355.68018);
                    collection.CurveTo(397.87207, 355.68018, 399.81592, 355.46387, 401.18408, 355.03223);
                    collection.CurveTo(402.62402, 354.6001, 403.84814, 354.02393, 404.85596, 353.3042);
                    collection.CurveTo(405.43213, 352.94385, 405.86426, 352.58398, 406.2959, 352.15186);
                    collection.CurveTo(406.65625, 351.72021, 407.01611, 351.28809, 407.37598, 350.71191);
                    collection.CurveTo(408.02393, 349.77588, 408.52783, 348.62402, 408.88818, 347.32813);
                    collection.CurveTo(409.24805, 345.95996, 409.39209, 344.5918, 409.39209, 343.22412);
                    collection.CurveTo(409.39209, 342.43213, 409.31982, 341.64014, 409.17578, 340.99219);
                    collection.CurveTo(409.03223, 340.27197, 408.74414, 339.47998, 408.38379, 338.61621);
                    collection.CurveTo(407.73584, 337.104, 406.87207, 335.73584, 405.64795, 334.58398);
                    collection.CurveTo(404.49609, 333.35986, 403.05615, 332.42383, 401.32813, 331.7041);
                    collection.CurveTo(400.39209, 331.34375, 399.45605, 331.05615, 398.52002, 330.83984);
                    collection.CurveTo(397.58398, 330.62402, 396.57617, 330.47998, 395.42383, 330.47998);
                    collection.CurveTo(0, 0, 395.42383, 330.47998, 395.35205, 330.47998);
                    collection.LineTo(395.35205, 335.73584);
                    collection.LineTo(395.42383, 335.73584);
                    collection.CurveTo(396.86426, 335.80811, 397.94385, 336.31201, 398.73584, 337.03223);
                    collection.CurveTo(399.6001, 337.82422, 400.17578, 338.68799, 400.53613, 339.76807);
                    collection.CurveTo(400.68018, 340.34375, 400.82422, 340.91992, 400.896, 341.49609);
                    collection.CurveTo(400.96777, 342, 401.04004, 342.57617, 401.04004, 343.22412);
                    collection.CurveTo(401.04004, 345.52783, 400.53613, 347.32813, 399.6001, 348.62402);
                    collection.CurveTo(398.66406, 349.84814, 397.36816, 350.42383, 395.78418, 350.42383);
                    collection.LineTo(395.42383, 350.42383);
                    collection.LineTo(395.35205, 350.42383);
                    collection.CurveTo(394.84814, 350.42383, 394.41602, 350.35205, 393.98389, 350.20801);
                    collection.CurveTo(393.55176, 350.06396, 393.04785, 349.77588, 392.61621, 349.41602);
                    collection.CurveTo(391.75195, 348.76807, 391.03223, 347.97607, 390.6001, 346.896);
                    collection.CurveTo(390.31201, 346.46387, 390.09619, 345.88818, 389.95215, 345.24023);
                    collection.CurveTo(389.80811, 344.66406, 389.73584, 344.01611, 389.73584, 343.22412);
                    collection.CurveTo(389.73584, 340.84814, 390.24023, 338.97607, 391.24805, 337.68018);
                    collection.CurveTo(392.25586, 336.38379, 393.47998, 335.73584, 394.99219, 335.73584);
                    collection.LineTo(395.35205, 335.73584);
                    collection.LineTo(395.35205, 330.47998);
                    collection.CurveTo(393.26416, 330.47998, 391.39209, 330.83984, 389.66406, 331.41602);
                    collection.CurveTo(387.93604, 331.99219, 386.42383, 332.85596, 385.2002, 333.93604);
                    collection.CurveTo(383.90381, 335.01611, 382.96777, 336.24023, 382.31982, 337.60791);
                    collection.CurveTo(382.03223, 338.25586, 381.81592, 338.97607, 381.6001, 339.76807);
                    collection.CurveTo(381.45605, 340.48779, 381.38379, 341.20801, 381.38379, 342);
                    collection.LineTo(381.45605, 343.22412);
                    collection.CurveTo(381.74414, 345.88818, 382.53613, 348.12012, 383.97607, 349.99219);
                    collection.CurveTo(385.34375, 351.93604, 387.07178, 353.3042, 389.16016, 354.24023);
                    collection.CurveTo(391.24805, 355.24805, 393.33594, 355.68018, 395.35205, 355.68018);
                    collection.LineTo(395.35205, 350.42383);
                    collection.PaintPath(PageFlags.Right);

                    collection.MoveTo(414.28809, 355.24805);
                    collection.LineTo(420.91211, 355.39209);
                    collection.LineTo(429.12012, 355.68018);
                    collection.LineTo(429.26416, 350.13574);
                    collection.LineTo(421.7041, 349.91992);
                    collection.LineTo(421.7041, 344.5918);
                    collection.LineTo(425.16016, 344.87988);
                    collection.LineTo(428.54395, 345.02393);
                    collection.LineTo(428.68799, 339.6958);
                    collection.CurveTo(427.82422, 339.6958, 426.6001, 339.6958, 425.01611, 339.6958);
                    collection.CurveTo(423.43213, 339.6958, 422.35205, 339.6958, 421.7041, 339.6958);
                    collection.LineTo(421.77588, 331.05615);
                    collection.LineTo(414.28809, 331.05615);
                    collection.LineTo(414.28809, 335.01611);
                    collection.LineTo(414.35986, 337.75195);
                    collection.LineTo(414.35986, 340.77588);
                    collection.LineTo(414.35986, 344.37598);
                    collection.LineTo(414.28809, 355.24805);
                    collection.PaintPath(PageFlags.Right);

                    collection.MoveTo(430.99219, 355.104);
                    collection.LineTo(433.51221, 354.95996);
                    collection.LineTo(436.75195, 354.88818);
                    collection.LineTo(440.27979, 354.88818);
                    collection.LineTo(443.37598, 354.88818);
                    collection.LineTo(444.74414, 354.88818);
                    collection.LineTo(445.96777, 354.88818);
                    collection.LineTo(448.34375, 354.88818);
                    collection.LineTo(449.56787, 354.88818);
                    collection.LineTo(450.72021, 354.95996);
                    collection.LineTo(453.6001, 355.104);
                    collection.LineTo(453.6001, 349.2002);
                    collection.LineTo(450.14404, 349.27197);
                    collection.LineTo(446.11182, 349.34375);
                    collection.LineTo(446.11182, 346.68018);
                    collection.LineTo(446.18408, 344.23193);
                    collection.LineTo(446.18408, 340.12793);
                    collection.LineTo(446.25586, 336.6001);
                    collection.LineTo(446.25586, 331.05615);
                    collection.LineTo(438.4082, 331.05615);
                    collection.LineTo(438.4082, 340.05615);
                    collection.LineTo(438.47998, 343.43994);
                    collection.LineTo(438.47998, 349.34375);
                    collection.LineTo(430.99219, 349.2002);
                    collection.LineTo(430.99219, 355.104);
                    collection.PaintPath(PageFlags.Right);

                    collection.RestoreState();

                    // The rectangle spans the smallest and largest x and y used by the logo paths,
                    // so once it is transformed by the same matrix it covers the drawn logo.
                    Rectangle2 linkPosition = new Rectangle2(213.04785, 417.52783, 453.6001, 324.50391);
                    // A new AffineMatrix with the same values is built here because the drawing
                    // matrix was discarded by RestoreState.
                    OutlineTarget link = new OutlineTarget(DefaultLayer, new AffineMatrix(xRatio, 0, 0, yRatio, watermarkImageLeft, watermarkImageBottom).Transform(new Quadrilateral(linkPosition)), minimumLevel);
                    link.Attributes["URI"] = "http://www.vendor.example/";
                    DefaultLayer.Elements.Add(link);

                    // The caption is laid out from the page's right and bottom edges:
                    // watermarkTextLeft works out to Right - 122.
                    double width = position.Width;

                    double watermarkTextWidth = 122;
                    double watermarkTextLeft =
                        position.Left + width - watermarkTextWidth;

                    double watermarkTextBottom = position.Bottom + 3;
                    double watermarkTextHeight = 9;

                    double linkWidth = 69;
                    double underlineWidth = 66;
                    double linkHeight = watermarkTextHeight + 4.0;

                    // underline

                    double xAxis = watermarkTextBottom - 1.5;
                    // yAxis1 = (Right - 122) + 122 - 69 = Right - 69, and yAxis2 = Right - 3;
                    // these are where the second caption string and its underline start and end.
                    double yAxis1 =
                        watermarkTextLeft + watermarkTextWidth - linkWidth;

                    double yAxis2 = yAxis1 + underlineWidth;

                    // The second link area runs from Right - 69 to Right - 3 across and from
                    // Bottom to Bottom + 13 up, which covers the underlined string.
                    double linkLeft = position.Right - linkWidth;
                    double linkBottom = position.Bottom;

                    collection.SaveState();
                    {
                        IFontQuery watermarkFont = new ArialFontInfo();
                        bool isNew = false;
                        // isNew receives the GetFont result through ref, and the method does not
                        // use it.
                        IFont font = document.Resources.GetFont(watermarkFont, 97, false, ref isNew);
                        collection.SetFont(font, watermarkTextHeight);
                        // Both caption strings sit on the baseline Bottom + 3, and the underline
                        // is drawn at Bottom + 1.5.
                        collection.MoveTextPosition(watermarkTextLeft, watermarkTextBottom);
                        collection.SetFillColor((RgbColor)Color.Black);
                        collection.ShowText("Produced by ");

                        collection.SetFillColor((RgbColor)Color.FromArgb(102, 0, 0));
                        collection.SetStrokeColor((RgbColor)Color.FromArgb(102, 0, 0));
                        collection.MoveTextPosition(yAxis1, watermarkTextBottom);
                        collection.ShowText("Dalronia Xml2PDF");
                        // 9 / 20 gives a line width of 0.45 for the underline.
                        collection.SetLineWidth(watermarkTextHeight / 20.0);
                        collection.MoveTo(yAxis1, xAxis).LineTo(yAxis2, xAxis).PaintPath(PageFlags.Left);

                        Rectangle2 linkPosition2 = new Rectangle2(linkLeft, linkBottom, linkLeft + underlineWidth, linkBottom + linkHeight);

                        OutlineTarget link2 = new OutlineTarget(DefaultLayer, new Quadrilateral(linkPosition2), minimumLevel);
                        link2.Attributes["URI"] = "http://www.vendor.example/";
                        DefaultLayer.Elements.Add(link2);
                    }
                    collection.RestoreState();
                }
            }
        }

        #region Write
		/// <summary>
		/// Writes the page entry in a fixed order: header, resources, layers, named destinations,
		/// hyperlinks, closing tag; the relationships part comes last because it is a separate ZIP
		/// entry that can start only after CloseEntry.
		/// </summary>
		internal void Save(ZipOutputStream output, ArrayList links)
		{
			string fileName = (document as XpsDocumentWriter).DocumentPath;

			// Pages are numbered from 1 in the package, so page number 0 becomes
			// <DocumentPath>/Pages/1.fpage.
			ZipEntry entry = new ZipEntry(fileName + "/Pages/" + (pageNumber + 1) + ".fpage");
			entry.CompressionMethod = CompressionMethod.Deflated;
			output.PutNextEntry(entry);

            // This runs before the layer loop, and before CollectDestinations, so the watermark
            // drawing and the link elements it adds to DefaultLayer.Elements already exist when
            // those steps run.
            if (FloatBounds.IsEvaluation())
            {
                SaveWatermark();
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<FixedPage Width=\"");
            // Bounds are in units of 1/72 and the page size is written in units of 1/96, so a 612
            // × 792 page is written as 816 × 1056.
            NumberWriter.Write(bounds.Width * 96.0 / 72.0, sb, document.Precision);
            sb.Append("\" Height=\"");
            NumberWriter.Write(bounds.Height * 96.0 / 72.0, sb, document.Precision);
			
            sb.Append("\" xmlns=\"http://schemas.microsoft.com/xps/2005/06\" xmlns:x=\"http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key\" xml:lang=\"und\">\r");
			// Each chunk is encoded as UTF-8 and written straight to the ZIP entry; the string is
			// encoded twice, once for the bytes and once for the count.
			output.Write(System.Text.Encoding.UTF8.GetBytes(sb.ToString()), 0, System.Text.Encoding.UTF8.GetByteCount(sb.ToString()));

			// With no used resources, no FixedPage.Resources element is written at all.
			if ( resources.usedResources.Count > 0 )
			{
				StringWriter resourceWriter = new StringWriter();
				XmlTextWriter resourceXml = new XmlTextWriter(resourceWriter);
				resourceXml.Formatting = Formatting.Indented;
				resourceXml.Indentation = 3;
				resourceXml.IndentChar = ' ';
			
				resourceXml.WriteStartElement("FixedPage.Resources");
				resourceXml.WriteStartElement("ResourceDictionary");
				resources.WriteResources(resourceXml);
				resourceXml.WriteEndElement();
				resourceXml.WriteEndElement();

				resourceXml.Flush();
                resourceWriter.GetStringBuilder().Append("\r");
				output.Write(System.Text.Encoding.UTF8.GetBytes(resourceWriter.GetStringBuilder().ToString()), 0, System.Text.Encoding.UTF8.GetByteCount(resourceWriter.GetStringBuilder().ToString()));
			}

			// Layers are written in the order that levels enumerates them, and each is preceded by
			// a comment that lists its level values.
			foreach ( XpsWriter collection in levels.Values )
			{
				sb = new StringBuilder();
				sb.Append("<!-- z-level : ");
				for ( int count = 0; count < collection.Level.Depth; count ++ )
				{
					NumberWriter.Write(collection.Level.GetValue(count), sb, document.Precision);
					sb.Append("; ");
				}
				// The prefix alone is longer than 2 characters, so the last two are always
				// removed: with values 1 and 3 the comment is "<!-- z-level : 1; 3 -->", and with
				// depth 0 the trailing ": " is cut, which gives "<!-- z-level -->".
				if ( sb.Length > 2 )
					sb.Remove(sb.Length - 2, 2);
				sb.Append(" -->\r");
				output.Write(System.Text.Encoding.UTF8.GetBytes(sb.ToString()), 0, System.Text.Encoding.UTF8.GetByteCount(sb.ToString()));

				collection.Save(output, fileName);
			}

			// Converts page coordinates, with y pointing up, into page units, with y pointing down
			// from the top edge: x' = 4/3(x - Left) and y' = 4/3(Top - y); for example, with Left
			// 0 and Top 792 the point (72, 720) becomes (96, 96).
			AffineMatrix matrixs = new AffineMatrix(
				1.3333333333333333,
				0,
				0,
				-1.3333333333333333,
				-bounds.Left * 96.0 / 72.0,
				bounds.Top * 96.0 / 72.0
			);

			// Named destinations become Path elements that carry only Data and Name, so they mark
			// a location without painting anything.
			if ( links != null )
			{
				StringWriter sw = new StringWriter();
				XmlTextWriter xml = new XmlTextWriter(sw);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 3;
				xml.IndentChar = ' ';
			
				foreach ( LinkTarget primitive in links )
				{
					xml.WriteStartElement("Path");
					xml.WriteAttributeString("Data", NumberWriter.ToPathData(matrixs.Transform(primitive.Position), document.Precision));
					xml.WriteAttributeString("Name", (document as XpsDocumentWriter).GetName(primitive.Name));
					xml.WriteEndElement();
				}

				xml.Flush();
                sw.GetStringBuilder().Append("\r");
				output.Write(System.Text.Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()), 0, System.Text.Encoding.UTF8.GetByteCount(sw.GetStringBuilder().ToString()));
			}
		
			// Hyperlink areas for this page, each a ResolvedDestination whose Position and
			// Attributes set its Path.
			ArrayList hyperlinks = CollectDestinations();
			// Hyperlinks are registered with the document's merger settings before sorting, so every
			// target is known to them whatever order the paths are written in.
			for ( int count = 0; count < hyperlinks.Count; count ++ )
				document.Settings.RemapDestination((ResolvedDestination)hyperlinks[count]);

			// Sorting uses the comparison defined by ResolvedDestination, so the write order
			// follows that comparison and not the order of collection.
			hyperlinks.Sort();

			StringWriter writer2 = new StringWriter();
			{
				XmlTextWriter xml = new XmlTextWriter(writer2);
				xml.Formatting = Formatting.Indented;
				xml.Indentation = 3;
				xml.IndentChar = ' ';

				foreach ( ResolvedDestination link in hyperlinks )
				{
					xml.WriteStartElement("Path");
					// A fully transparent fill gives the path an area that can be clicked without
					// showing anything.
					xml.WriteAttributeString("Fill", "#00000000");
					xml.WriteAttributeString("Data", NumberWriter.ToPathData(matrixs.Transform(link.Position), document.Precision));

					// An ID attribute takes precedence and becomes a link into the fixed document;
					// without one, URI is used, and with neither the path is written with no
					// NavigateUri.
					if ( link.Attributes["ID"] != null )
						xml.WriteAttributeString("FixedPage.NavigateUri", "../FixedDocument.fdoc#" + (document as XpsDocumentWriter).GetName(link.Attributes["ID"] as string));
					else
					{
						string uri = link.Attributes["URI"] as string;
						if ( uri != null )
							xml.WriteAttributeString("FixedPage.NavigateUri", uri);
					}

					xml.WriteEndElement();
				}

				xml.Flush();
                writer2.GetStringBuilder().Append("\r");
				output.Write(System.Text.Encoding.UTF8.GetBytes(writer2.GetStringBuilder().ToString()), 0, System.Text.Encoding.UTF8.GetByteCount(writer2.GetStringBuilder().ToString()));
			}

			// The close tag is written last, after all the other content of the page.
			output.Write(System.Text.Encoding.UTF8.GetBytes("\r</FixedPage>"), 0, System.Text.Encoding.UTF8.GetByteCount("\r</FixedPage>"));

			output.CloseEntry();
			
			// Written after CloseEntry because it is a separate entry, named after the page, e.g.
			// Pages/_rels/1.fpage.rels.
			resources.WriteRelationships(fileName + "/Pages/_rels/" + (pageNumber + 1) + ".fpage.rels", output);
		}

		/// <summary>
		/// Fixed answers for the font lookup in SaveWatermark: one family and the same values every
		/// time; Entries returns null.
		/// </summary>
		private class ArialFontInfo : IFontQuery
		{
			public FontFamily[] Families
			{
				get
				{
					FontFamily[] names = new FontFamily[1];
                    names[0] = FontFamily.Create("Arial");
                    return names;
				}
			}

			public float Size2
			{
				get
				{
					return 100;
				}
			}

			public FontStyle Style
			{
				get
				{
					return FontStyle.Normal;
				}
			}

			public bool IsEmbeddable
			{
				get
				{
					return false;
				}
			}

			public ushort UnitsPerEm
			{
				get
				{
					return 400;
				}
			}

			public bool IsSymbolic
			{
				get
				{
					return false;
				}
			}

			public bool HasKerning
			{
				get
				{
					return false;
				}
			}

			public bool HasOutlines
			{
				get
				{
					return false;
				}
			}

			public bool HasBitmaps
			{
				get
				{
					return false;
				}
			}

			public IList Entries
			{
				get
				{
					return null;
				}
			}
		}
        #endregion
    }
}
