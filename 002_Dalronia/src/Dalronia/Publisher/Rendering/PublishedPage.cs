/*
 * A page canvas built on a state-tracking canvas that holds a formatted page number, a
 * per-document id and a list of annotation shapes. It can report link regions to a visitor,
 * composing each form placement and group transform on the way down so every link comes with the
 * matrix in force where it sits. BuildContent draws, at most once, a filled emblem path in the
 * lower-left corner and a two-colored footer line in the lower-right corner, and adds a Link entry
 * to PathElements for each. VisitLinks later reports those entries. FitPageToView draws, at most
 * once, the current layer of the first page of a lazily loaded embedded resource, scaled into the
 * middle 80% of the page.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Destinations;
using Dalronia.Publisher.Rendering.Graphics;

namespace Dalronia.Publisher.Rendering {
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using Number = Dalronia.Publisher.PageNumber;

    /// <summary>
    /// Page state lives in this class's fields, while drawing, layers, BBox, Context and
    /// PathElements come from StateTrackingCanvas.
    /// </summary>
    class PublishedPage: StateTrackingCanvas {

        /// <summary>
        /// The page number is passed in separately from the document, so any numbering the caller
        /// chooses is kept. Styling starts as plain decimal and can be changed later through
        /// NumberSequence.
        /// </summary>
        internal PublishedPage(Document2 document, BoundingBox bounds, Dalronia.Publisher.Rendering.Graphics.GraphicsState state, int pageNumber)
            : base(document, bounds, state)
        {
            // This formats pageNumber with a decimal style built from 1 and two nulls. The
            // resulting Number keeps both the numeric Value and its Style, and NumberValue and
            // NumberSequence read those back.
            this.number = new Number.DecimalStyle(1, null, null)[pageNumber];
            // The post-increment gives this page the counter's current value and advances the
            // shared counter. Pages of one document therefore get distinct ids as long as nothing
            // else rewinds the counter, and GetHashCode depends on that.
            this.id = document.counter++;
            annotations = new List<Dalronia.Drawing.Shape>();
        }

        #region Annotations

        /// <summary>
        /// The setter swaps in the caller's list as is, so later changes the caller makes to that
        /// list show up here. The constructor starts with an empty list.
        /// </summary>
        public List<Dalronia.Drawing.Shape> Annotations
        {
            get
            {
                return annotations;
            }
            set
            {
                annotations = value;
            }
        }

        #endregion

        #region VisitLinks, BuildContent

        /// <summary>
        /// Callbacks receive each Link together with the matrix accumulated from the page down to
        /// where the link was found, and the visitor applies it.
        /// </summary>
        public interface ILinkVisitor
        {
            void Visit(Link link, AffineMatrix matrix);
        }

        /// <summary>
        /// Starts the walk with the identity matrix, so links on the page itself are reported in
        /// page coordinates.
        /// </summary>
        public void VisitLinks(ILinkVisitor visitor)
        {
            VisitLinks(visitor, AffineMatrix.Identity);
        }

        /// <summary>
        /// Layer groups are visited before the page's own PathElements, so a visitor sees nested
        /// links first.
        /// </summary>
        public void VisitLinks(ILinkVisitor visitor, AffineMatrix matrix)
        {
            // Only each layer's current group is walked, starting from the matrix passed in; the
            // group's own transform is composed when the group is visited.
            foreach (GraphicsLayer layer in Layers)
                if (layer.currentGroup != null)
                    VisitLinks((GraphicsElement)layer.currentGroup, matrix, visitor);
            // The foreach declares Link, so each entry of PathElements is cast to Link. Page-level
            // entries get the caller's matrix unchanged.
            foreach (Link link in PathElements)
                visitor.Visit(link, matrix);
        }

        /// <summary>
        /// Recursive step. Only Form and Group elements add to the matrix or hold links; elements
        /// of any other kind fall through the switch and are skipped with their subtree.
        /// </summary>
        public void VisitLinks(GraphicsElement element, AffineMatrix matrix, ILinkVisitor visitor)
        {
            FormElement formElement;
            switch (element.Kind)
            {
                case GraphicsKind.Form:
                    formElement = (FormElement)element;
                    // Maps the form's own bounding box onto the rectangle where this element
                    // places it. For example, a form box 100 wide placed into a 50 wide Position
                    // scales its links by 0.5 before the outer matrix applies.
                    matrix = matrix.Multiply(
                        AffineMatrix.FromRectangles(formElement.Form.Parent.BBox, formElement.Position)
                    );
                    // The form's own link entries are reported with the placement matrix, before
                    // anything inside its group is walked.
                    foreach (Link link in formElement.Form.Parent.PathElements)
                        visitor.Visit(link, matrix);
                    // The form's current group is walked starting from the accumulated form matrix.
                    VisitLinks((GraphicsElement)formElement.Form.currentGroup, matrix, visitor);
                    break;
                case GraphicsKind.Group:
                    // The group's transform is composed once here and shared by all its items, so
                    // nested groups build up their transforms level by level.
                    matrix = matrix.Multiply(((GraphicsGroup)element).Transform);
                    foreach (GraphicsElement item in ((GraphicsGroup)element).Items)
                        VisitLinks(item, matrix, visitor);
                    break;
            }
        }

        /// <summary>
        /// Draws the fixed page decorations onto the topmost layer, then restores the graphics
        /// state so later drawing on this page is unaffected.
        /// </summary>
        public void BuildContent()
        {
            // The guard makes repeated calls do nothing. Without it the emblem and footer would be
            // painted again and duplicate Link entries would be added.
            if (contentBuilt) return; contentBuilt = true;
            // Enumeration order decides which layer counts as last, and its ZIndex becomes the
            // drawing target. With no layers, key 0 is used instead.
            LayerKey lastKey = null;
            foreach (GraphicsLayer layer in Layers)
                lastKey = layer.ZIndex;
            SwapLayer(lastKey ?? new LayerKey(0d));

            // The emblem is sized from one unit. The width is 2.5 units of 14 over 250 path units,
            // giving 35/250 = 0.14, and the height is 14/100, also 0.14.
            double unit = 14d;
            double logoSize = unit * 2.5;
            double scaleX = logoSize / 250, scaleY = unit / 100;
            // These offsets shift path point (209, 321) onto the page's bottom-left corner. For
            // example, path x 213.04785 lands at Left + (213.04785 - 209) * 0.14, about Left +
            // 0.57, and path y 324.50391 at about Bottom + 0.49.
            double offsetX = BBox.Left - (209 * scaleX), offsetY = BBox.Bottom - (321 * scaleY);
            // The saved state index is what RestoreTo unwinds to, which drops the emblem's colors
            // and concatenated transform.
            int logoState = Save();
            SetFillColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 102d, 0, 0 }));
            AffineMatrix logoTransform = new AffineMatrix(scaleX, 0, 0, scaleY, offsetX, offsetY);
            ConcatTransform(logoTransform);
            // The fill and stroke colors set here are the ones in force when the path below is
            // painted.
            SetFillColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 0.39999, 0, 0 }));
            SetStrokeColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 0.39999, 0, 0 }));

            // The path is given in its own coordinate space and mapped through logoTransform. It
            // is made of several closed subpaths that are filled together by a single PaintPath
            // call.
            MoveTo(268.91992, 417.52783);
            LineTo(331.41602, 324.50391);
            LineTo(249.33594, 324.79199);
            LineTo(280.51221, 344.52002);
            LineTo(292.17578, 325.43994);
            LineTo(329.75977, 325.36816);
            LineTo(304.41602, 362.52002);
            LineTo(280.65625, 347.32813);
            LineTo(268.91992, 370.15186);
            LineTo(246.38379, 324.50391);
            LineTo(213.04785, 324.50391);
            LineTo(268.91992, 417.52783);
            ClosePath();
            MoveTo(303.91211, 356.3999);
            LineTo(304.2002, 356.3999);
            LineTo(305.56787, 354.31201);
            LineTo(307.65625, 351.07178);
            LineTo(311.75977, 344.80811);
            LineTo(315, 339.76807);
            LineTo(316.72803, 337.17578);
            LineTo(318.88818, 333.93604);
            LineTo(312.12012, 329.90381);
            LineTo(309.09619, 335.23193);
            LineTo(303.91211, 334.94385);
            LineTo(303.91211, 339.83984);
            LineTo(306.79199, 340.05615);
            LineTo(303.91211, 345.74414);
            LineTo(303.91211, 345.67188);
            LineTo(303.91211, 356.3999);
            MoveTo(290.08789, 333.57617);
            LineTo(293.11182, 338.54395);
            LineTo(293.97607, 339.98389);
            LineTo(294.76807, 341.35205);
            LineTo(295.91992, 343.2959);
            LineTo(297.14404, 345.24023);
            LineTo(298.51221, 347.61621);
            LineTo(299.73584, 349.63184);
            LineTo(300.6001, 351.14404);
            LineTo(301.53613, 352.65625);
            LineTo(302.61621, 354.38379);
            LineTo(303.83984, 356.3999);
            LineTo(303.91211, 356.3999);
            LineTo(303.91211, 345.67188);
            LineTo(303.26416, 344.52002);
            LineTo(302.68799, 343.22412);
            LineTo(301.96777, 341.71191);
            LineTo(300.95996, 339.6958);
            LineTo(303.91211, 339.83984);
            LineTo(303.91211, 334.94385);
            LineTo(298.7998, 334.58398);
            LineTo(298.2959, 333.57617);
            LineTo(297.79199, 332.42383);
            LineTo(297.14404, 331.12793);
            LineTo(296.56787, 329.90381);
            LineTo(290.08789, 333.57617);
            ClosePath();
            MoveTo(330.26416, 355.24805);
            LineTo(330.19189, 349.34375);
            LineTo(330.12012, 347.04004);
            LineTo(330.12012, 344.52002);
            LineTo(330.12012, 342.43213);
            LineTo(330.12012, 336.88818);
            CurveTo(331.27197, 336.88818, 332.64014, 336.88818, 334.36816, 336.95996);
            CurveTo(336.09619, 337.03223, 337.17578, 337.03223, 337.75195, 337.03223);
            LineTo(337.75195, 330.6958);
            LineTo(335.08789, 330.76807);
            LineTo(330.62402, 330.91211);
            LineTo(325.43994, 330.98389);
            LineTo(322.34375, 330.98389);
            LineTo(322.34375, 333.50391);
            LineTo(322.41602, 336.31201);
            LineTo(322.41602, 342.64795);
            LineTo(322.34375, 355.24805);
            LineTo(330.26416, 355.24805);
            ClosePath();
            MoveTo(338.90381, 355.104);
            LineTo(341.49609, 354.95996);
            LineTo(344.73584, 354.88818);
            LineTo(348.19189, 354.88818);
            LineTo(351.35986, 354.88818);
            LineTo(352.72803, 354.88818);
            LineTo(353.95215, 354.88818);
            LineTo(356.32813, 354.88818);
            LineTo(357.55176, 354.88818);
            LineTo(358.63184, 354.95996);
            LineTo(361.58398, 355.104);
            LineTo(361.58398, 349.2002);
            LineTo(358.12793, 349.27197);
            LineTo(354.09619, 349.34375);
            LineTo(354.09619, 346.68018);
            LineTo(354.09619, 344.23193);
            LineTo(354.16797, 340.12793);
            LineTo(354.16797, 336.6001);
            LineTo(354.16797, 331.05615);
            LineTo(346.39209, 331.05615);
            LineTo(346.39209, 340.05615);
            LineTo(346.39209, 343.43994);
            LineTo(346.46387, 349.34375);
            LineTo(338.90381, 349.2002);
            LineTo(338.90381, 355.104);
            ClosePath();
            MoveTo(364.60791, 351.21582);
            CurveTo(365.61621, 352.22412, 367.05615, 353.1601, 369.07178, 354.09619);
            CurveTo(371.01611, 354.95996, 373.46387, 355.53613, 376.27197, 355.82422);
            LineTo(377.27979, 350.13574);
            CurveTo(376.41602, 350.13574, 375.76807, 350.13574, 375.33594, 350.06396);
            CurveTo(374.90381, 350.06396, 374.3999, 349.99219, 373.96777, 349.91992);
            CurveTo(373.46387, 349.84814, 373.03223, 349.77588, 372.81592, 349.7041);
            CurveTo(372.52783, 349.63184, 372.16797, 349.48779, 371.80811, 349.34375);
            CurveTo(371.16016, 349.05615, 370.87207, 348.55176, 370.87207, 347.97607);
            CurveTo(370.87207, 347.68799, 371.01611, 347.3999, 371.37598, 347.18408);
            CurveTo(371.73584, 346.896, 372.31201, 346.53613, 373.24805, 346.104);
            LineTo(373.96777, 345.74414);
            LineTo(374.54395, 345.38379);
            LineTo(375.04785, 345.09619);
            CurveTo(377.56787, 343.7998, 378.86426, 342.07178, 378.86426, 340.12793);
            LineTo(378.79199, 339.55176);
            LineTo(378.79199, 339.04785);
            CurveTo(378.57617, 337.96777, 378.14404, 336.95996, 377.42383, 336.02393);
            CurveTo(376.63184, 335.08789, 375.6958, 334.22412, 374.3999, 333.43213);
            CurveTo(373.104, 332.64014, 371.66406, 331.99219, 370.00781, 331.48779);
            CurveTo(369.21582, 331.27197, 368.35205, 331.05615, 367.48779, 330.83984);
            CurveTo(366.55176, 330.6958, 365.61621, 330.55176, 364.60791, 330.4082);
            LineTo(363.67188, 336.24023);
            CurveTo(365.47217, 336.24023, 367.12793, 336.45605, 368.49609, 336.81592);
            CurveTo(369.86426, 337.24805, 370.58398, 337.896, 370.58398, 338.61621);
            CurveTo(370.58398, 338.97607, 370.43994, 339.26416, 370.08008, 339.55176);
            CurveTo(369.72021, 339.83984, 369.35986, 340.05615, 369.07178, 340.2002);
            CurveTo(369, 340.34375, 368.64014, 340.48779, 368.13574, 340.77588);
            LineTo(366.26416, 341.92822);
            CurveTo(363.81592, 343.43994, 362.66406, 345.09619, 362.66406, 346.96777);
            CurveTo(362.66406, 347.75977, 362.87988, 348.55176, 363.24023, 349.34375);
            CurveTo(363.6001, 350.06396, 364.03223, 350.64014, 364.60791, 351.21582);
            ClosePath();
            MoveTo(395.42383, 350.42383);
            CurveTo(0, 0, 395.42383, 350.42383, 395.35205, 350.42383);
            LineTo(395.35205, 355.68018);
            CurveTo(395.42383, 355.68018, 395.42383, 355.68018, 395.42383, 355.68018);
            CurveTo(397.87207, 355.68018, 399.81592, 355.46387, 401.18408, 355.03223);
            CurveTo(402.62402, 354.6001, 403.84814, 354.02393, 404.85596, 353.3042);
            CurveTo(405.43213, 352.94385, 405.86426, 352.58398, 406.2959, 352.15186);
            CurveTo(406.65625, 351.72021, 407.01611, 351.28809, 407.37598, 350.71191);
            CurveTo(408.02393, 349.77588, 408.52783, 348.62402, 408.88818, 347.32813);
            CurveTo(409.24805, 345.95996, 409.39209, 344.5918, 409.39209, 343.22412);
            CurveTo(409.39209, 342.43213, 409.31982, 341.64014, 409.17578, 340.99219);
            CurveTo(409.03223, 340.27197, 408.74414, 339.47998, 408.38379, 338.61621);
            CurveTo(407.73584, 337.104, 406.87207, 335.73584, 405.64795, 334.58398);
            CurveTo(404.49609, 333.35986, 403.05615, 332.42383, 401.32813, 331.7041);
            CurveTo(400.39209, 331.34375, 399.45605, 331.05615, 398.52002, 330.83984);
            CurveTo(397.58398, 330.62402, 396.57617, 330.47998, 395.42383, 330.47998);
            CurveTo(0, 0, 395.42383, 330.47998, 395.35205, 330.47998);
            LineTo(395.35205, 335.73584);
            LineTo(395.42383, 335.73584);
            CurveTo(396.86426, 335.80811, 397.94385, 336.31201, 398.73584, 337.03223);
            CurveTo(399.6001, 337.82422, 400.17578, 338.68799, 400.53613, 339.76807);
            CurveTo(400.68018, 340.34375, 400.82422, 340.91992, 400.896, 341.49609);
            CurveTo(400.96777, 342, 401.04004, 342.57617, 401.04004, 343.22412);
            CurveTo(401.04004, 345.52783, 400.53613, 347.32813, 399.6001, 348.62402);
            CurveTo(398.66406, 349.84814, 397.36816, 350.42383, 395.78418, 350.42383);
            LineTo(395.42383, 350.42383);
            LineTo(395.35205, 350.42383);
            CurveTo(394.84814, 350.42383, 394.41602, 350.35205, 393.98389, 350.20801);
            CurveTo(393.55176, 350.06396, 393.04785, 349.77588, 392.61621, 349.41602);
            CurveTo(391.75195, 348.76807, 391.03223, 347.97607, 390.6001, 346.896);
            CurveTo(390.31201, 346.46387, 390.09619, 345.88818, 389.95215, 345.24023);
            CurveTo(389.80811, 344.66406, 389.73584, 344.01611, 389.73584, 343.22412);
            CurveTo(389.73584, 340.84814, 390.24023, 338.97607, 391.24805, 337.68018);
            CurveTo(392.25586, 336.38379, 393.47998, 335.73584, 394.99219, 335.73584);
            LineTo(395.35205, 335.73584);
            LineTo(395.35205, 330.47998);
            CurveTo(393.26416, 330.47998, 391.39209, 330.83984, 389.66406, 331.41602);
            CurveTo(387.93604, 331.99219, 386.42383, 332.85596, 385.2002, 333.93604);
            CurveTo(383.90381, 335.01611, 382.96777, 336.24023, 382.31982, 337.60791);
            CurveTo(382.03223, 338.25586, 381.81592, 338.97607, 381.6001, 339.76807);
            CurveTo(381.45605, 340.48779, 381.38379, 341.20801, 381.38379, 342);
            LineTo(381.45605, 343.22412);
            CurveTo(381.74414, 345.88818, 382.53613, 348.12012, 383.97607, 349.99219);
            CurveTo(385.34375, 351.93604, 387.07178, 353.3042, 389.16016, 354.24023);
            CurveTo(391.24805, 355.24805, 393.33594, 355.68018, 395.35205, 355.68018);
            LineTo(395.35205, 350.42383);
            ClosePath();
            MoveTo(414.28809, 355.24805);
            LineTo(420.91211, 355.39209);
            LineTo(429.12012, 355.68018);
            LineTo(429.26416, 350.13574);
            LineTo(421.7041, 349.91992);
            LineTo(421.7041, 344.5918);
            LineTo(425.16016, 344.87988);
            LineTo(428.54395, 345.02393);
            LineTo(428.68799, 339.6958);
            CurveTo(427.82422, 339.6958, 426.6001, 339.6958, 425.01611, 339.6958);
            CurveTo(423.43213, 339.6958, 422.35205, 339.6958, 421.7041, 339.6958);
            LineTo(421.77588, 331.05615);
            LineTo(414.28809, 331.05615);
            LineTo(414.28809, 335.01611);
            LineTo(414.35986, 337.75195);
            LineTo(414.35986, 340.77588);
            LineTo(414.35986, 344.37598);
            LineTo(414.28809, 355.24805);
            ClosePath();
            MoveTo(430.99219, 355.104);
            LineTo(433.51221, 354.95996);
            LineTo(436.75195, 354.88818);
            LineTo(440.27979, 354.88818);
            LineTo(443.37598, 354.88818);
            LineTo(444.74414, 354.88818);
            LineTo(445.96777, 354.88818);
            LineTo(448.34375, 354.88818);
            LineTo(449.56787, 354.88818);
            LineTo(450.72021, 354.95996);
            LineTo(453.6001, 355.104);
            LineTo(453.6001, 349.2002);
            LineTo(450.14404, 349.27197);
            LineTo(446.11182, 349.34375);
            LineTo(446.11182, 346.68018);
            LineTo(446.18408, 344.23193);
            LineTo(446.18408, 340.12793);
            LineTo(446.25586, 336.6001);
            LineTo(446.25586, 331.05615);
            LineTo(438.4082, 331.05615);
            LineTo(438.4082, 340.05615);
            LineTo(438.47998, 343.43994);
            LineTo(438.47998, 349.34375);
            LineTo(430.99219, 349.2002);
            LineTo(430.99219, 355.104);

            ClosePath();

            // Only a fill is painted here, so the stroke color set above does not mark the emblem.
            PaintPath(Dalronia.Drawing.PaintMode.Fill);
            RestoreTo(logoState);

            // These are the path's extreme x and y values in path units, the same space as the
            // drawing calls above. Mapping them through logoTransform gives the link area on the
            // page, so it stays aligned if scale or offsets change.
            BoundingBox logoBox = new BoundingBox(213.04785, 417.52783, 453.6001, 324.50391);
            // The Link's target text goes into the shared content cache, and the Link is added to
            // PathElements so VisitLinks reports it with the page's matrix.
            PathElements.Add(new Link(
                logoTransform.Transform(logoBox),
                null,
                Context.ContentCache.AddText("http://www.xml2pdf.example/", null, true, null),
                null
            ));

            double pageWidth = BBox.Width;
            double fontSize = 9;
            double linkHeight = fontSize + 4, footerWidth = 122;
            // The footer block is 122 wide and flush with the right edge, with the baseline 3
            // above the bottom. For example, with Left 0 and width 595, footerLeft is 473 and the
            // baseline is at Bottom + 3.
            double footerLeft = BBox.Left + pageWidth - footerWidth, baseline = BBox.Bottom + 3;
            double productWidth = 69, underlineWidth = 66;
            // The second text run starts 69 in from the right edge, and its underline runs 66 and
            // sits 1.5 below the baseline. With a width of 595 this gives productLeft 526,
            // underlineRight 592 and underline y Bottom + 1.5.
            double productLeft = footerLeft + footerWidth - productWidth, underlineRight = productLeft + underlineWidth, underlineY = baseline - 1.5;
            // Because footerLeft + footerWidth equals BBox.Right when width is Right - Left,
            // linkLeft equals productLeft. The link box is 66 wide and fontSize + 4 = 13 high,
            // starting at the page bottom.
            double linkLeft = BBox.Right - productWidth, linkBottom = BBox.Bottom;

            // A separate save around the footer keeps its colors and line width from leaking out,
            // and it is unwound at the end.
            int footerState = Save();
            Dalronia.Text.TextStyle footerStyle = new Dalronia.Text.TextStyle(new Dalronia.Fonts.FontDescriptor(
                    new Dalronia.Fonts.FontStack("Times New Roman"),
                    400,
                    Dalronia.Fonts.FontStyle.Normal,
                    100d,
                    Dalronia.Fonts.FontSmoothing.Normal,
                    Dalronia.Fonts.FontFamilyKind.Normal,
                    false
                ), fontSize);
            // The builder collects both runs in one text sequence, and the cursors taken between
            // appends mark where each run starts and ends.
            Dalronia.Text.TextLayoutBuilder builder = new Dalronia.Text.TextLayoutBuilder();
            Dalronia.Text.TextCursor producedStart = builder.Cursor;
            builder.AppendText("Produced by ", footerStyle);
            Dalronia.Text.TextCursor productStart = builder.Cursor;
            builder.AppendText("Dalronia XML2PDF", footerStyle);
            Dalronia.Text.TextCursor productEnd = builder.Cursor;
            SetFillColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 0 }));
            // The first run spans producedStart to productStart and is drawn in black at
            // footerLeft.
            DrawText(
                new Dalronia.Text.TextRange(producedStart, productStart),
                footerLeft, baseline, PathCommandKind.Horizontal
            );
            // The second run spans productStart to productEnd and gets the same dark red as the
            // underline, starting at productLeft.
            SetFillColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 0.3984375, 0, 0 }));
            DrawText(
                new Dalronia.Text.TextRange(productStart, productEnd),
                productLeft, baseline, PathCommandKind.Horizontal
            );
            SetStrokeColor(new ColorValue(SRgbColorSpace.Instance, new double[] { 0.3984375, 0, 0 }));
            SetLineWidth(.25);
            // The underline is a separate stroked path, 0.25 wide, under the second run only.
            MoveTo(productLeft, underlineY);
            LineTo(underlineRight, underlineY);
            StrokePath();
            builder.Build(0, false, Resources.Fonts);
            // This box is in page coordinates already, so no transform is applied, unlike the
            // emblem's link box.
            BoundingBox linkBox = new BoundingBox(linkLeft, linkBottom, linkLeft + underlineWidth, linkBottom + linkHeight);
            PathElements.Add(new Link(
                linkBox,
                null,
                Context.ContentCache.AddText("http://www.xml2pdf.example/", null, true, null),
                null
            ));
            // Restores to the footer's saved state. The emblem state was already restored above,
            // so both saves are balanced.
            RestoreTo(footerState);
        }

        #endregion

        #region Identity

        /// <summary>
        /// Set once in the constructor from the document counter. It is the only input to
        /// GetHashCode.
        /// </summary>
        private int id;

        public int NumberValue
        {
            get
            {
                return number.Value;
            }
        }

        #endregion

        #region NumberSequence, Number

        /// <summary>
        /// Reading gives the style of the current number. Writing reformats the same numeric value
        /// in the new style: a page valued 3 stays 3 and is only shown differently.
        /// </summary>
        public Number.NumberStyle NumberSequence
        {
            get
            {
                return number.Style;
            }
            set
            {
                // Reads number.Value before replacing number, so the value carries over to the new
                // style.
                number = value[number.Value];
            }
        }

        Number number;

        public Number Number
        {
            get
            {
                return number;
            }
        }

        #endregion

        #region annotations

        private List<Dalronia.Drawing.Shape> annotations;
        #endregion

        #region contentBuilt

        /// <summary>
        /// Set on the first BuildContent call and never cleared, so decorations are built once per
        /// page.
        /// </summary>
        private bool contentBuilt;
        #endregion

        #region FitPageToView

        /// <summary>
        /// Same once-only rule as contentBuilt, applied to FitPageToView.
        /// </summary>
        private bool fitted;

        public void FitPageToView()
        {
            if (fitted)
                return;

            // The source context is loaded from an embedded manifest resource only when Context
            // has none yet. It is then stored on Context, so later pages sharing that context
            // reuse it without reading the stream again.
            if (Context.workingContext == null)
                using (System.IO.Stream stream = typeof(Dalronia.Publisher.Rendering.PublishedPage).Assembly.GetManifestResourceStream("Aliases.dat"))
                    using (Dalronia.IO.Resource resource = new Dalronia.IO.Resource(stream, new Uri("http://www.xml2pdf.example"), null, null, "wtm", true, false, Context.resourceManager.Resolver))
                        Context.workingContext = Context.Append(resource, new Log(), null);
            // The last layer in enumeration order receives the drawing, and a layer keyed 1 is the
            // fallback when the page has no layers.
            GraphicsLayer targetLayer = null;
            foreach (GraphicsLayer layer in Layers)
                targetLayer = layer;
            if (targetLayer == null)
                targetLayer = Layers[new LayerKey(1d)];
            // Takes the current layer of the first page in the loaded context, so that context
            // must hold at least one page.
            GraphicsLayer source = Context.workingContext.Pages[0].Dest.CurrentLayer;
            // The smaller of the two ratios keeps the aspect ratio and fits the source inside 80%
            // of the page. For example, a 600 by 800 page and a 300 by 300 source give min(1.6,
            // 2.13) = 1.6.
            double scale = Math.Min(0.8 * BBox.Width / source.Parent.BBox.Width, 0.8 * BBox.Height / source.Parent.BBox.Height);
            // Centers the scaled source in the 80% area and adds the 10% border. With the example
            // above, marginX = (480 - 480) / 2 + 60 = 60 and marginY = (640 - 480) / 2 + 80 = 160,
            // giving a 480 by 480 target.
            double marginX = (0.8 * BBox.Width - source.Parent.BBox.Width * scale) / 2 + BBox.Width / 10;
            double marginY = (0.8 * BBox.Height - source.Parent.BBox.Height * scale) / 2 + BBox.Height / 10;
            BoundingBox target = new BoundingBox(BBox.Left + marginX, BBox.Bottom + marginY, BBox.Right - marginX, BBox.Top - marginY);
            // The source layer is drawn into the target rectangle on the chosen layer. Only after
            // this succeeds is the page marked as fitted.
            targetLayer.DrawLayer(source, target);
            fitted = true;
        }
        #endregion

        #region Object

        /// <summary>
        /// Equal ids give equal hash codes, and ids are distinct per document while the counter
        /// only moves forward.
        /// </summary>
        public override int GetHashCode()
        {
            return id;
        }

        /// <summary>
        /// The text shows the page number in its current style, so changing NumberSequence changes
        /// this output.
        /// </summary>
        public override String ToString()
        {
            return String.Format("page {0}", number);
        }

        #endregion
    }
}
