/*
 * Paints a laid-out box tree onto the publisher's drawing surface, and also holds part of the
 * layout pass that creates, sizes and splits boxes. Process is the painting entry point. It may
 * swap in a background layer, fixes Origin, applies a rotation relative to the parent, draws the
 * box's own decoration and clip, then dispatches on Style.Kind to children, text, images, table
 * parts or form fields, and finally paints borders or the table. Every graphics state it saves is
 * held as an index, with -1 meaning none saved, and is restored in reverse order before the method
 * returns. On the layout side, LayoutChildren walks content positions and arranges one child box
 * per step, LayoutBlock and ApplyConstraints size a leaf box from its constraints, and SplitAt
 * moves trailing children into a clone at a break.
 */
using System;

namespace Dalronia.Formatting.Layout {
	using CellOffset = Dalronia.Vector;
	using Measure = Dalronia.SideHelper;
	using ArrangeRequest = Dalronia.Formatting.EdgeValues;
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using WidthMode = Dalronia.Formatting.FormatOption;
	using RangeItem = Dalronia.Interval;
	using SplitPoint = Dalronia.Formatting.Layout.SplitRequest;
	using Border2 = Dalronia.Xml.Styles.Style;
	using Measurement = Dalronia.Publisher.Rendering.LayerKey;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    internal partial class LayoutBox : FormatNode.AreaBase {

        #region Tree 
        /// <summary>
        /// The explicit cast throws if the base children field holds some other collection type, so
        /// boxes reached through Children must be built with a ChildCollection.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        internal ChildCollection Children {
            get { return (ChildCollection)children; }
        }
        #endregion  

        /// <summary>
        /// When set, Process discards the Origin it computed and uses the value this delegate
        /// returns for the box, the parent offset and the parent direction.
        /// </summary>
        public BlockBuilder LayoutCallback { get; set; }

        /// <summary>
        /// The box's writing mode as text alignment reads it: text-align left and right become start
        /// or end by Writing.IsReversed(Edges.Orientation).
        /// </summary>
        internal Direction Writing {
            // Returns the same value as Edges, so it changes whenever Edges does.
            get { return Edges; }
        }

        /// <summary>
        /// The base version returns null, so Process only swaps in a separate layer for subclasses
        /// that override this.
        /// </summary>
        protected virtual Measurement CreateBackground() {
            return null;
        }

        /// <summary>
        /// Fills the background color first, then draws each image layer in index order, so later
        /// layers paint over earlier ones. A null color or one with zero alpha skips the fill, and
        /// the fill rectangle is the box that background.Origin selects.
        /// </summary>
        protected void PaintBackground(CellOffset location, Border2 background) {
            if (background.Color != null && background.Color.Alpha != 0) {
                Publisher.Source.SetFillColor(background.Color);
                Publisher.Source.AddRectangle(Offsets.GetBox(background.Origin).ToRectangle(Origin, Edges));
                Publisher.Source.FillPath();
            }
            // With no layers, only the color fill above is drawn.
            if (background.LayerCount == 0)
                return;

            // The input file provider is passed to DataSource.TryCreate so that a layer's image
            // reference can be resolved.
            Dalronia.IO.FileProvider resolver = Options.Options.InputOptions;
            for (int i = 0; i < background.LayerCount; i++) {
                // The padding rectangle is used below only to count round-repeat tiles.
                BoundingBox paddingRect = Offsets.PaddingBox.ToRectangle(location, Edges);
                Dalronia.Xml.Styles.StyleLayer layer = background[i];
                // A layer with neither an image reference nor an inline image draws nothing.
                if (string.IsNullOrEmpty(layer.Image) && layer.InlineImage == null)
                    continue;

                Dalronia.IO.DataSource resource = null;
                if (!string.IsNullOrEmpty(layer.Image)) {
                    resource = Dalronia.IO.DataSource.TryCreate(
                        layer.Image, string.Empty, Options.Stream, string.Empty, resolver, Options.Renderer.Log);
                }
                // If the reference could not be turned into a resource and there is no inline
                // image to fall back on, the layer is skipped.
                if (resource == null && layer.InlineImage == null)
                    continue;

                Dalronia.Publisher.Layout.PageBuilder pages;
                if (resource != null) {
                    // When a layer has both an image reference and an inline image, the resolved
                    // reference is the one drawn.
                    pages = Publisher.Factory.Resources.GetOrAppend(resource, Publisher.Log, (BoundingBox)null);
                } else {
                    pages = Publisher.Factory.Resources.GetOrAppend(
                        layer.InlineImage, layer.InlineImage.Content.Owner, Publisher.Log, (BoundingBox)null,
                        (Dalronia.Publisher.Layout.PageBuilder)Options);
                }
                // A compact result is skipped, so nothing is drawn for this layer.
                if (pages.IsCompact)
                    continue;

                // The first block supplies both the drawing source and, through DefaultValue, the
                // intrinsic size used when width or height is unset.
                Dalronia.Publisher.Layout.PropertyBinding page = pages.Blocks[0];
                // clipState stays -1 unless a border or padding clip is pushed, so any other clip
                // value draws under whatever clip is already active. The state is restored at the
                // end of the loop body, so a clip never leaks into the next layer.
                int clipState = -1;
                switch (layer.Clip) {
                    case Dalronia.Xml.Css.Region2.Border:
                        clipState = Publisher.Source.SaveState();
                        Publisher.Source.AddRectangle(Offsets.BorderBox.ToRectangle(location, Edges));
                        Publisher.Source.IntersectClip();
                        break;
                    case Dalronia.Xml.Css.Region2.Padding:
                        clipState = Publisher.Source.SaveState();
                        Publisher.Source.AddRectangle(Offsets.PaddingBox.ToRectangle(location, Edges));
                        Publisher.Source.IntersectClip();
                        break;
                }

                // area is the box picked by the layer's origin keyword. Lengths for width and
                // height are resolved with originRect's width and height as their reference.
                ArrangeRequest area = Offsets.GetBox(layer.Origin).ToSides();
                BoundingBox originRect = area.ToRectangle(Origin, Edges);
                double width = layer.Width == null
                    ? double.NaN
                    : layer.Width.GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, null, originRect.Width);
                double height = layer.Height == null
                    ? double.NaN
                    : layer.Height.GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, null, originRect.Height);
                // When both sizes are unset, the intrinsic size is used. When only one is set, the
                // other keeps the aspect ratio: for an intrinsic 200×100 image with width 50, the
                // scale is 0.25 and the height becomes 25.
                if (double.IsNaN(width) && double.IsNaN(height)) {
                    width = page.DefaultValue.Width;
                    height = page.DefaultValue.Height;
                } else if (double.IsNaN(width)) {
                    double scale = height / page.DefaultValue.Height;
                    width = scale * page.DefaultValue.Width;
                } else if (double.IsNaN(height)) {
                    double scale = width / page.DefaultValue.Width;
                    height = scale * page.DefaultValue.Height;
                }

                // Подгоняем размер так, чтобы уложилось целое число повторов.
                // The layer's repeat per axis is its horizontal and vertical keyword (the style
                // parser's background-repeat pairs), Proportional the size's round flag.
                if (layer.Proportional && ((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.HorizontalAlignment) == Dalronia.Xml.Styles.BackgroundRepeatMode.Round) {
                    // For round repeat, the tile shrinks so that a whole number of tiles fills the
                    // padding box. With a padding width of 100 and a tile of 30, count is 3 and 90
                    // < 100, so count becomes 4 and the width becomes 25. An exact fit keeps the
                    // size.
                    int count = (int)(paddingRect.Width / width);
                    if (count * width < paddingRect.Width) {
                        count++;
                        width = paddingRect.Width / count;
                    }
                }
                // The same rounding on the vertical axis, using the padding height.
                if (layer.Proportional && ((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.VerticalAlignment) == Dalronia.Xml.Styles.BackgroundRepeatMode.Round) {
                    int count = (int)(paddingRect.Height / height);
                    if (count * height < paddingRect.Height) {
                        count++;
                        height = paddingRect.Height / count;
                    }
                }

                // Starting from the area's sides, Right and Bottom are set so that Left+Right
                // equals the tile width and Top+Bottom equals the tile height.
                ArrangeRequest imageSides = area.ToSides();
                imageSides[Edges.Right] = width - imageSides[Edges.Left];
                imageSides[Edges.Bottom] = height - imageSides[Edges.Top];
                // The free space, the area extent minus the tile size, is passed as the reference
                // length, so a position of 50% on a 100 wide area with a 40 wide tile gives 30.
                double x = layer.PositionX == null
                    ? double.NaN
                    : layer.PositionX.GetLength(
                        Dalronia.Xml.Attributes.AttributeKind.Scale, null, area.GetExtent(Edges.Left) - width);
                double y = layer.PositionY == null
                    ? double.NaN
                    : layer.PositionY.GetLength(
                        Dalronia.Xml.Attributes.AttributeKind.Scale, null, area.GetExtent(Edges.Top) - height);
                // An unset position places the tile at offset zero on that axis.
                if (double.IsNaN(x))
                    x = 0;
                if (double.IsNaN(y))
                    y = 0;
                // Left and Top move by the position, and Right and Bottom are recomputed so that
                // the sums still equal the tile width and height.
                imageSides[Edges.Left] = imageSides[Edges.Left] - x;
                imageSides[Edges.Right] = width - imageSides[Edges.Left];
                imageSides[Edges.Top] = imageSides[Edges.Top] - y;
                imageSides[Edges.Bottom] = height - imageSides[Edges.Top];

                // && binds tighter than ||, so a single draw happens when both axes are NoRepeat
                // or both repeat values are the raw value 0. Any other combination is filled as a
                // tiled pattern.
                if (((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.HorizontalAlignment) == Dalronia.Xml.Styles.BackgroundRepeatMode.NoRepeat &&
                    ((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.VerticalAlignment) == Dalronia.Xml.Styles.BackgroundRepeatMode.NoRepeat ||
                    ((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.HorizontalAlignment) == 0 && ((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.VerticalAlignment) == 0) {
                    Publisher.Source.DrawSubContext(page.Source, imageSides.ToRectangle(location, Edges));
                } else {
                    // May narrow area on each axis before the pattern fill. Modes without a case
                    // in ApplyRepeatMode leave area unchanged.
                    ApplyRepeatMode(((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.HorizontalAlignment), area, imageSides, Edges.Left);
                    ApplyRepeatMode(((Dalronia.Xml.Styles.BackgroundRepeatMode)layer.VerticalAlignment), area, imageSides, Edges.Top);
                    // The matrix maps the source's own bounds onto the tile rectangle, so one
                    // pattern cell is drawn exactly the size and place of one tile.
                    BoundingBox bounds = new BoundingBox(
                        page.Source.Bounds.Left, page.Source.Bounds.Top, page.Source.Bounds.Right, page.Source.Bounds.Bottom);
                    Dalronia.Drawing.Matrix2 matrix = Dalronia.Drawing.Matrix2.FromRectangles(
                        bounds, imageSides.ToRectangle(location, Edges));
                    var pattern = new Dalronia.Drawing.Colors.TileBrushColor(
                        page.Source, imageSides.ToRectangle(location, Edges),
                        Dalronia.Drawing.Colors.TileBrushColor.TileMode.Tile, matrix);
                    Publisher.Source.SetFillColor(new Dalronia.Drawing.Colors.ColorValue(pattern, new double[0]));
                    // The pattern fills the whole area rectangle, so tiles repeat from the placed
                    // tile out in every direction until the area edge.
                    Publisher.Source.AddRectangle(area.ToRectangle(location, Edges));
                    Publisher.Source.FillPath();
                }
                // Pops only the clip this layer pushed.
                if (clipState != -1)
                    Publisher.Source.RestoreTo(clipState);
            }
        }

        /// <summary>
        /// Adjusts area along one axis for the given repeat mode. NoRepeat clamps both sides of the
        /// axis to the tile's sides. Space divides the area extent by the tile extent. When at
        /// least one tile fits, the tile extent is scaled by ratio/(int)ratio, so an area of 100
        /// with a tile of 30 gives ratio 3.33 and an extent of 33.33, and three such periods span
        /// the area. When less than one tile fits, the area is centred and then clamped to the
        /// tile. Every other mode returns without change.
        /// </summary>
        private void ApplyRepeatMode(
            Dalronia.Xml.Styles.BackgroundRepeatMode mode, ArrangeRequest area, ArrangeRequest image, Side side) {
            Side opposite = Measure.Opposite(side);
            switch (mode) {
                case Dalronia.Xml.Styles.BackgroundRepeatMode.NoRepeat: {
                    area[side] = Math.Min(image[side], area[side]);
                    area[opposite] = Math.Min(image[opposite], area[opposite]);
                    return;
                }
                case Dalronia.Xml.Styles.BackgroundRepeatMode.Space: {
                    double ratio = area.GetExtent(side) / image.GetExtent(side);
                    if (ratio >= 1) {
                        double extent = image.GetExtent(side) * (ratio / (int)ratio);
                        area[opposite] = extent - image[opposite];
                        return;
                    }
                    double imageExtent = image.GetExtent(Edges.Left);
                    area[side] = (imageExtent + (area[side] - area[opposite])) / 2;
                    area[opposite] = imageExtent - image[side];
                    area[side] = Math.Min(image[side], area[side]);
                    area[opposite] = Math.Min(image[opposite], area[opposite]);
                    return;
                }
                default:
                    return;
            }
        }

        /// <summary>
        /// Measures a distance on the Before or After side only, and returns NaN for any other
        /// side. Inline boxes answer with their own offset. Other boxes ask the first child (for
        /// Before) or the last child (for After) that accepts children and gives a non-NaN answer,
        /// recursing down the tree, and convert that answer into this box's coordinates.
        /// </summary>
        protected double MeasureSide(Side side) {
            if (side != Edges.Before && side != Edges.After)
                return double.NaN;
            if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline)
                return Offsets[side];

            // A box whose children are not a ChildCollection, or whose children never give a
            // value, yields NaN.
            ChildCollection list = children as ChildCollection;
            if (list != null) {
                double value;
                if (Edges.Before == side) {
                    for (int i = 0; i < list.Count; i++) {
                        if (list[i].Style.AcceptsChildren && !double.IsNaN(value = list[i].MeasureSide(side))) {
                            // The child's value is shifted by the child's spacing and its Before
                            // offset: a child answer of 5, with ExtraSpacing 10, TrailingSpace 2
                            // and a Before offset of 3, gives 14.
                            return value + list[i].ExtraSpacing + list[i].TrailingSpace - list[i].Offsets[Edges.Before];
                        }
                    }
                } else {
                    for (int i = list.Count - 1; i >= 0; i--) {
                        if (list[i].Style.AcceptsChildren && !double.IsNaN(value = list[i].MeasureSide(side))) {
                            // On the After side, the value is measured back from the content
                            // extent, so the child's spacing and After offset are subtracted
                            // rather than added.
                            return value + Offsets.content.GetExtent(Edges.After)
                                - list[i].ExtraSpacing - list[i].TrailingSpace - list[i].Offsets[Edges.After];
                        }
                    }
                }
                return double.NaN;
            }
            return double.NaN;
        }

        /// <summary>
        /// Drawing calls run only when Options.IsPreliminary is false, but the Style.Kind dispatch
        /// below runs in both cases, so a preliminary pass still recurses through children and
        /// table parts. Children always receive this box's Origin and a direction of orientation 0,
        /// because any rotation is already in the current matrix.
        /// </summary>
        public virtual void Process(CellOffset offset, Direction direction) {
            Measurement layer = CreateBackground();
            // SwapCurrent returns the previous layer, which is kept in layer so the same call at
            // the end of the method puts it back. Reset and a null context start the new layer
            // from a fresh state.
            if (Options.IsPreliminary == false && layer != null) {
                layer = Options.Renderer.Source.SwapCurrent(layer);
                Options.Renderer.Source.Current.Reset();
                Options.Renderer.Source.Current.State.Context = null;
            }

            bool isVisible = IsVisible;
            Direction parentDirection = Parent == null ? Direction.Default : Parent.Edges;
            // Deferred boxes arrange their content here instead of deriving Origin from the parent
            // offset.
            if (Style.IsDeferred) {
                ArrangeContent(null);
            } else {
                Origin = ComputeLocation(offset, direction, parentDirection);
            }
            if (LayoutCallback != null)
                Origin = LayoutCallback(this, offset, direction);

            int transformState = -1;


            if (Options.IsPreliminary == false) {
                // Поворот относительно начала блока.
                Direction relative = Direction.Create(Edges.Orientation - parentDirection.Orientation, Edges.Mode);
                if (relative.Orientation != 0) {
                    if (transformState == -1)
                        transformState = Options.Renderer.Source.SaveState();
                    Dalronia.Drawing.Matrix2 rotation = Dalronia.Drawing.Matrix2.CreateRotation(
                        -relative.Orientation * Math.PI / 180, Origin.X, Origin.Y);
                    Options.Renderer.Source.ConcatMatrix(rotation);
                }
            }

            if (Options.IsPreliminary == false) {
                // Text state is prepared before the box's own decoration is drawn.
                Options.PrepareText();
                // Boxes directly inside a Placeholder parent skip their own drawing here.
                // FinishProcessing applies the same test before painting borders.
                if (Parent == null || Parent.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Placeholder) {
                    // Отрисуем фон и бордюр.
                    Draw(Origin, Direction.Create(0, Edges.Mode));
                }
            }

            int clipState = -1;
            if (Options.IsPreliminary == false) {
                // Обрезка областей.
                Dalronia.Drawing.Graphics.ClipRegion clip = CreateGraphic(Origin);
                if (clip != null) {
                    if (clipState == -1)
                        clipState = Options.Renderer.Source.SaveState();
                    foreach (Dalronia.Drawing.Graphics.ClipPath<double> path in clip.Items) {
                        Options.Renderer.Source.IntersectClip(path);
                    }
                }
            }


            // Only the Frame case sets scaleState.
            int scaleState = -1;
            switch (Style.Kind) {
                case Dalronia.Formatting.Layout.ContentKind.Inline: {
                    RenderPage();
                    break;
                }

                case Dalronia.Formatting.Layout.ContentKind.Frame: {
                    if (Content2 != null && Content2.Data != null) {
                        // The unboxing cast requires Data to hold a boxed double. The scale
                        // matrix, with a translation taken from the content box's left and top
                        // edges, stays in effect for FlushPending and is popped at the end of the
                        // method.
                        double scale = (double)Content2.Data;
                        double left = Offsets.content[Edges.Left];
                        double top = Offsets.content[Edges.Top];
                        scaleState = Options.Renderer.Source.SaveState();
                        Options.Renderer.Source.ConcatMatrix(
                            new Dalronia.Drawing.Matrix2(scale, 0, 0, scale, left * scale - left, top - top * scale));
                    }
                    FlushPending();
                    break;
                }


                case Dalronia.Formatting.Layout.ContentKind.Block2: case Dalronia.Formatting.Layout.ContentKind.Container:
                case Dalronia.Formatting.Layout.ContentKind.Group: case Dalronia.Formatting.Layout.ContentKind.Block:
                case Dalronia.Formatting.Layout.ContentKind.Page:
                // These container kinds just recurse into each child in order.
                case Dalronia.Formatting.Layout.ContentKind.Ancestor: case Dalronia.Formatting.Layout.ContentKind.Cell: {
                    // Нарисуем детей.
                    foreach (LayoutBox child in children)
                        child.Process(Origin, Direction.Create(0, Edges.Mode));
                    break;
                }

                case Dalronia.Formatting.Layout.ContentKind.Placeholder: {
                    // A Placeholder paints header rows, then its own children as body, then footer
                    // rows. When IsFlagged(this) is true, the header or footer is laid out again,
                    // and each new row copies its Before and After content offsets and
                    // ExtraSpacing from the previous row at the same index, pairing rows by order.
                    TableContent table = (TableContent)Content2.Children3;

                    Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition position = null;
                    // The shared position object is created only when a header or footer exists to
                    // lay out.
                    if (table.HeaderCount > 0 || table.FooterCount > 0)
                        position = new Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition(Content2);
                    if (table.HeaderCount > 0) {
                        if (IsFlagged(this)) {
                            TableLayoutState previous = Cells.Header;
                            double headerHeight;

                            Cells.Header = LayoutPart(
                                Dalronia.Formatting.Contents.ContentLayout.Header, position, Cells.Context, out headerHeight);
                            var previousRows = previous.GetEnumerator();
                            var newRows = Cells.Header.GetEnumerator();
                            previousRows.MoveNext();
                            while (newRows.MoveNext()) {
                                newRows.Current.Offsets.content[Edges.Before] = previousRows.Current.Offsets.content[Edges.Before];
                                newRows.Current.Offsets.content[Edges.After] = previousRows.Current.Offsets.content[Edges.After];
                                newRows.Current.ExtraSpacing = previousRows.Current.ExtraSpacing;
                                previousRows.MoveNext();
                            }
                        }
                        foreach (var postnote in Cells.Header) {
                            postnote.Process(Origin, Direction.Create(0, Edges.Mode));
                        }
                    }
                    // Body boxes are drawn between header and footer, so they paint over the
                    // header and under the footer where they overlap.
                    foreach (LayoutBox footnote in children) {
                        footnote.Process(Origin, Direction.Create(0, Edges.Mode));
                    }

                    if (table.FooterCount > 0) {
                        if (IsFlagged(this)) {
                            TableLayoutState previous = Cells.Footer;
                            double footerHeight;

                            Cells.Footer = LayoutPart(
                                Dalronia.Formatting.Contents.ContentLayout.Footer, position, Cells.Context, out footerHeight);
                            var previousRows = previous.GetEnumerator();
                            var newRows = Cells.Footer.GetEnumerator();
                            previousRows.MoveNext();
                            while (newRows.MoveNext()) {
                                newRows.Current.Offsets.content[Edges.Before] = previousRows.Current.Offsets.content[Edges.Before];
                                newRows.Current.Offsets.content[Edges.After] = previousRows.Current.Offsets.content[Edges.After];
                                newRows.Current.ExtraSpacing = previousRows.Current.ExtraSpacing;
                                previousRows.MoveNext();
                            }
                        }

                        foreach (var endnote in Cells.Footer) {
                            endnote.Process(Origin, Direction.Create(0, Edges.Mode));
                        }

                    }
                    break;
                }

                case Dalronia.Formatting.Layout.ContentKind.Image: {
                    ArrangeImage();
                    break;
                }


                case Dalronia.Formatting.Layout.ContentKind.Text: {
                    // Uses the visibility value captured before any state changes in this method.
                    RenderLine(isVisible);
                    break;
                }


                case Dalronia.Formatting.Layout.ContentKind.Tab: {
                    RenderDecorations();
                    break;
                }


                case Dalronia.Formatting.Layout.ContentKind.Section: {
                    // A Section box becomes a form-field annotation covering the parent's content
                    // box. The cast of Renderer.Source to Page throws if the source is not a page.
                    // A text field gets its content and font from nested boxes through
                    // ApplyFieldContent. Any other field type has no case here and adds nothing.
                    Dalronia.Drawing.ContentKind fieldType = GetFormFieldType();
                    switch (fieldType) {
                        case Dalronia.Drawing.ContentKind.Graphic: {
                            ((Dalronia.Publisher.Rendering.Page)Options.Renderer.Source).Annotations.Add(
                                new Dalronia.Drawing.Shape(GetFieldName(),
                                    Parent.Offsets.ContentBox.ToRectangle(Origin, Edges),
                                    new Dalronia.Drawing.AffineMatrix(), null, null,
                                    fieldType));
                            break;
                        }
                        case Dalronia.Drawing.ContentKind.Text: {
                            var textField = new Dalronia.Drawing.Shape(GetFieldName(),
                                Parent.Offsets.ContentBox.ToRectangle(Origin, Edges),
                                new Dalronia.Drawing.AffineMatrix(), null, null,
                                fieldType);
                            foreach (LayoutBox nestedArea in children) {
                                ApplyFieldContent(nestedArea, ref textField);
                            }

                            ((Dalronia.Publisher.Rendering.Page)Options.Renderer.Source).Annotations.Add(textField);

                            break;
                        }
                    }
                    break;
                }
            }

            if (Options.IsPreliminary == false) {
                // Runs while the clip, scale and rotation are still active, so borders and table
                // parts are drawn in the box's own frame.
                FinishProcessing(Origin, isVisible, direction, parentDirection);
            }
            // Восстанавливаем ранее сохраненное состояние.
            if (scaleState != -1)
                Options.Renderer.Source.RestoreTo(scaleState);
            // States are restored in reverse order of saving: scale, then clip, then rotation.
            if (clipState != -1)
                Options.Renderer.Source.RestoreTo(clipState);
            {
                if (transformState != -1)
                    Options.Renderer.Source.RestoreTo(transformState);
            }

            // Puts back the layer that was current before this box, matching the swap at the
            // start.
            if (layer != null && Options.IsPreliminary == false) {
                layer = Options.Renderer.Source.SwapCurrent(layer);
            }
        }

        /// <summary>
        /// Обработка.
        /// </summary>
        protected virtual void FinishProcessing(CellOffset location, bool visible, Direction direction, Direction parentDirection) {
            // A visible box that cannot split, and whose parent is not a Placeholder, paints its
            // borders and returns at once. Only a Placeholder that does not take that path reaches
            // LayoutTable.
            if (visible && !Offsets.CanSplit) {
                if (Parent == null || Parent.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Placeholder) {
                    PaintBorders(location);
                    return;
                }
            }
            if (visible && Style.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder) {
                LayoutTable(location, direction, parentDirection);
            }
        }
        /// <summary>
        /// When true, End and After border segments are built as if on the opposite side. The base
        /// class returns false.
        /// </summary>
        protected virtual bool UseOppositeEdge {
            get { return false; }
        }

        /// <summary>
        /// Отрисовать границы.
        /// </summary>
        protected void PaintBorders(CellOffset location) {
            // Builds a segment for each side with a non-empty border, then builds four corners.
            // Each corner point lies in the middle of the border stroke on both of its sides (base
            // edge plus half the border offset), and it pairs the two borders that meet there. The
            // corners go into a 2×2 grid: Before at [0,0], End at [0,1], Start at [1,0], After at
            // [1,1]. Any side matching none of these throws.
            var borders = new SideMap<BorderLines.BorderSegment>();
            foreach (Side side in Measure.AllSides) {
                if (!Border.IsNullOrEmpty(Offsets.GetBorder(side))) {
                    if (side == Edges.End || side == Edges.After) {
                        borders[side] = new BorderLines.BorderSegment(
                            Offsets.GetBorder(side), 0, 
                            UseOppositeEdge ? Measure.Opposite(side) : side, Edges, side);
                    } else {
                        borders[side] = new BorderLines.BorderSegment(Offsets.GetBorder(side), 0, side, Edges, side);
                    }
                }
            }

            var positions = new CellBorders[2, 2];
            var borderBox = (OffsetBox)Offsets.BorderBox;
            foreach (Side side in Measure.AllSides) {
                Side ortho = Edges.Orthogonal(side);
                var corner = location + Measure.Along(side, borderBox.baseBox[side] + .5 * borderBox.offset[side]) +
                    Measure.Along(ortho, borderBox.baseBox[ortho] + .5 * borderBox.offset[ortho]);

                var cornerBorders = new SideMap<BorderLines.BorderSegment>();
                // Each border is stored under the opposite key so that, from the corner's point of
                // view, a border runs away from it.
                cornerBorders[Measure.Opposite(side)] = borders[ortho];
                cornerBorders[Measure.Opposite(ortho)] = borders[side];
                if (side == Edges.End) {
                    positions[0, 1] = new CellBorders(corner, cornerBorders);
                } else if (side == Edges.Before) {
                    positions[0, 0] = new CellBorders(corner, cornerBorders);
                } else if (side == Edges.Start) {
                    positions[1, 0] = new CellBorders(corner, cornerBorders);
                } else if (side == Edges.After) {
                    positions[1, 1] = new CellBorders(corner, cornerBorders);
                } else
                    throw new System.InvalidOperationException();
            }

            CellBorders.Paint(positions, Edges, Publisher.Source);
        }

        #region Dimensions computation
        /// <summary>
        /// Подготовка смещения для дочернего элемента.
        /// </summary>
        /// <param name="offset">Родительское смещение.</param>
        /// <param name="direction">Ориентация родителя.</param>
        /// <param name="range">Ориентация потомка.</param>
        public virtual CellOffset ComputeLocation(CellOffset offset, Direction direction, Direction range) {
            // Positioned boxes move along End by their spacing minus the parent's Start offset,
            // then along Before by any alignment offset. Terminal boxes replace the location with
            // the constraint owner's Origin, discarding that shift. Boxes that accept children
            // then move along After; with ExtraSpacing 12, TrailingSpace 0 and a parent Before
            // offset of 2, the shift is 10.
            CellOffset location = offset;
            if (Style.Positioned) {
                location += Measure.Along(direction.End, ExtraSpacing + TrailingSpace - Parent.Offsets[range.Start]);
                Alignment align = Align;
                if (align != null) {
                    location += Measure.Along(direction.Before, align.Offset);
                }
            }

            if (Style.IsTerminal) {
                if (Style.AcceptsChildren) {
                    // For a terminal box that accepts children, ExtraSpacing is set from the
                    // constraint before the After shift below uses it.
                    ExtraSpacing = Constraint.Offset + Offsets[Constraint.Owner.Edges.Before];
                }
                location = Constraint.Owner.Origin;
            }

            if (Style.AcceptsChildren) {
                location += Measure.Along(direction.After, ExtraSpacing + TrailingSpace - Parent.Offsets[range.Before]);
            }
            return location;
        }
        #endregion

        /// <summary>
        /// Searches depth-first for the box that holds the target's content and returns the first
        /// match, or null. The target must be special, which is checked again at every level of
        /// recursion. Inline boxes match through the id list stored under DataKeys.ContainedIds.
        /// Placeholder boxes are not searched at all.
        /// </summary>
        public LayoutBox FindContaining(LayoutBox target) {
            if (!target.Options.IsSpecial(target.Content2)) {
                throw new System.InvalidOperationException();
            }
            if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline) {
                var ids = this.GetData<System.Collections.Generic.List<int>>(DataKeys.ContainedIds, null);
                if (ids != null && ids.Contains(target.Content2.Id)) {
                    return this;
                }
            } else if (Style.Kind != Dalronia.Formatting.Layout.ContentKind.Placeholder) {
                foreach (LayoutBox child in Children) {
                    LayoutBox found = child.FindContaining(target);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the subtree depth-first. Each child whose content Kind is 0 overwrites the field's
        /// text, trimmed at both ends, and its font, so the last such leaf in traversal order wins.
        /// The same field that was passed by ref is returned.
        /// </summary>
        public Dalronia.Drawing.Shape ApplyFieldContent(LayoutBox box, ref Dalronia.Drawing.Shape field) {
            foreach (LayoutBox child in box.children) {
                if (child.Content2 != null && child.Content2.Kind == 0) {
                    field.Content = child.Content2.ToString();
                    field.Content = field.Content.TrimStart();
                    field.Content = field.Content.TrimEnd();
                    field.Font = new Dalronia.Drawing.Shape.FontSpec(child.Content2.Layout.FontSize, child.GetColorComponents());
                } else {
                    ApplyFieldContent(child, ref field);
                }
            }
            return field;
        }

        public string GetFieldName() {
            // Process uses this value as the annotation name for both form-field kinds.
            return SourceElement.Attributes[3537].ToString();
        }

        public Dalronia.Drawing.ContentKind GetFormFieldType() {
            // Maps the name id of the source element's first child to the field kind. Any other id
            // throws, so a Section box needs a source element whose first child is one of these
            // two kinds.
            switch (SourceElement.Children[0].Name.LocalName.Id) {
                case 6130:
                    return Dalronia.Drawing.ContentKind.Graphic;
                case 6129:
                    return Dalronia.Drawing.ContentKind.Text;
                default:
                    throw new System.InvalidOperationException("Wrong FormField type");
            }
        }

        public override string ToString() {
            if (Content2 != null)
                return string.Format("Area: {0}", Content2);
            return string.Format("Area: @{0}", Style.Type);
        }

        public virtual ArrangeResult LayoutChildren(
            [Dalronia.CodeMarkers.Tracked] ArrangeContext context, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.Positions.ContainerPosition position,
            [Dalronia.CodeMarkers.Untracked] Dalronia.Formatting.Contents.Positions.ContainerPosition limit, bool aligned) {
            // Each step creates one child box and arranges it with the method that fits its style.
            // The largest offset reached is copied back into the parent context. Children are kept
            // only in a Normal-mode pass. A result with a Break bit (overflow, retry, ...) stops the loop
            // right away and marks the result as handled.
            while (position.IsBefore(limit)) {
                // Resets the context's range to this box's edges on every step, in case arranging
                // a child changed it.
                context.range = Edges;
                Dalronia.Formatting.Contents.Positions.Fo.ContentPosition end;
                Dalronia.Formatting.Contents.Positions.Fo.ContentPosition next;
                // Next returns the start of the next child's content and sets end to where that
                // child's content stops. A null start means nothing is left before the limit.
                next = position.Next(limit, out end, context);
                if (next == null) break;
                var hasNewScope = false;
                switch (Style.Kind) {
                    case Dalronia.Formatting.Layout.ContentKind.Container: case Dalronia.Formatting.Layout.ContentKind.Frame: {
                        hasNewScope = true;
                        break;
                    }
                }
                // Container and Frame boxes open a new scope in the cloned context given to the
                // child.
                ArrangeContext childContext = context.Clone(hasNewScope);

                // In Estimate mode, a new scope with no Container ancestor keeps the parent's
                // current element instead of whatever the clone set.
                if (context.mode == WidthMode.Estimate) {
                    if (hasNewScope && GetParent(Dalronia.Formatting.Layout.ContentKind.Container) == null) {
                        childContext.currentElement = context.currentElement;
                    }                    
                }
                

                var child = next.CreateBox(this, childContext);
                // In an aligned pass, children that accept children are rejected. In a normal
                // pass, positioned children are rejected. Either case throws.
                if (aligned && child.Style.AcceptsChildren ||
                    !aligned && child.Style.Positioned) {
                    throw new System.InvalidOperationException();
                }

                ArrangeResult result;
                // Arranging is chosen by the first test that matches, in this order: terminal
                // (non-aligned only), deferred, non-aligned, aligned.
                if (!aligned && child.Style.IsTerminal) {
                    result = child.Arrange2(childContext, next, end);
                } else if (child.Style.IsDeferred) {
                    result = child.ArrangeFixed(childContext, next, end);
                } else if (!aligned) {
                    result = child.Arrange(childContext, next, end);
                } else {
                    result = child.LayoutAligned(childContext, next, end);
                }
                // The parent context keeps the largest offset any child reached.
                if (context.offset < childContext.offset) {
                    context.offset = childContext.offset;
                }

                if ((result & ArrangeResult.Handled) != 0 && context.mode == WidthMode.Normal)
                    Children.Add(child);

                if ((result & ArrangeResult.Break) != 0)
                    return result | ArrangeResult.Handled;

            }
            // When the position gained no children during the loop, it is moved to the limit so
            // that the caller sees the range as consumed.
            if (position.Children.Count == 0) {
                position.AssignFrom(limit);
            }
            return ArrangeResult.Stop | ArrangeResult.Handled;
        }
        /// <summary>
        /// Only adds the box to the new parent's list. The caller must take it out of the old list,
        /// which SplitAt does with RemoveRange.
        /// </summary>
        private void SetParent(LayoutBox newParent) {
            newParent.Children.Add(this);
            Parent = newParent;
        }
        /// <summary>
        /// Создать клон после точки разрыва.
        /// </summary>
        /// <param name="split">Точка разрыва.</param>
        protected internal virtual LayoutBox SplitAt(SplitPoint split) {
            // The clone takes every child after the break. With children [A,B,C,D], a Before owner
            // B and an After owner B2 that is not C, the clone gets B2, C and D, and the original
            // keeps A and B. A Before owner that is not a direct child throws.
            LayoutBox clone = Clone();
            clone.IsDeferred = false;
            IsReversed = false;
            ChildCollection list = Children;
            int index = list.Items.IndexOf((LayoutBox)split.Before.Owner);
            if (index == -1) {
                throw new System.InvalidOperationException();
            }
            // An After owner that is not simply the next child is reparented first, so it leads
            // the clone's list.
            if (index == list.Items.Count - 1 || list.Items[index + 1] != split.After.Owner) {
                if (split.After.Owner is LayoutBox)
                    ((LayoutBox)split.After.Owner).SetParent(clone);
            }
            for (int i = index + 1; i < list.Items.Count; i++) {
                list[i].SetParent(clone);
            }
            if (index + 1 < list.Items.Count)
                list.Items.RemoveRange(index + 1, list.Items.Count - index - 1);

            return clone;
        }

        /// <summary>
        /// Expresses each axis's min and max as multiples of that axis's MinHeight unit and
        /// combines them into its Rounding. When the state is locked, the horizontal range is also
        /// combined with the vertical one, and the smaller candidate is used for both axes.
        /// Example: a unit of 10 and a range of 25 to 60 give 2.5 to 6. If PickCandidate returns 4,
        /// the reference width is 40.
        /// </summary>
        protected virtual void ApplyConstraints(LayoutState state, IMutableSideValues<RangeItem> constraints) {

            state.Segments[Edges.Left].Rounding.Combine(
                constraints[Edges.Left].min / state.Segments[Edges.Left].MinHeight, constraints[Edges.Left].max / state.Segments[Edges.Left].MinHeight);
            state.Segments[Edges.Top].Rounding.Combine(
                constraints[Edges.Top].min / state.Segments[Edges.Top].MinHeight, 
                constraints[Edges.Top].max / state.Segments[Edges.Top].MinHeight);
            if (state.IsLocked) {
                state.Segments[Edges.Left].Rounding.Combine(state.Segments[Edges.Top].Rounding);
            }
            {
                double width = state.Segments[Edges.Left].PickCandidate(), height = state.Segments[Edges.Top].PickCandidate();

                if (state.IsLocked)
                    height = width = Math.Min(height, width);

                // The reference rectangle starts at 0,0 and converts the picked multiples back
                // into lengths by multiplying by each axis's unit.
                state.Reference = ArrangeRequest.FromLeftTop(
                    Edges, 0, 0, width * state.Segments[Edges.Left].MinHeight, height * state.Segments[Edges.Top].MinHeight);
            }
        }

        /// <summary>
        /// Вычислить размер.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="position">CurrentPosition.</param>
        /// <param name="limit">BreakPosition.</param>
        /// <returns>Результат размещения.</returns>
        public virtual ArrangeResult LayoutBlock(
            [Dalronia.CodeMarkers.Tracked] ArrangeContext context,
            [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.Positions.LeafContentPosition position,
            [Dalronia.CodeMarkers.Untracked] Dalronia.Formatting.Contents.Positions.LeafContentPosition limit) {
            // Sizes a leaf box as a whole. The position jumps straight to the limit, so the leaf
            // is never split. When the position is not before the limit, it returns Stop without
            // Handled, so LayoutChildren does not keep the box.
            if (position.IsBefore(limit)) {
                var constraints = Constraints;
                
                var state = CreateLayoutState(constraints);

                
                ApplyConstraints(state, constraints);

                if (Style.Positioned) {
                    // Positioned boxes take Before and After offsets from the reference rectangle.
                    // Other boxes put the whole extent on the After side and shift by the Start
                    // extent.
                    Offsets[Edges.Before] = state.Reference[Edges.Before];
                    Offsets[Edges.After] = state.Reference[Edges.After];
                } else {
                    Offsets[Edges.Before] = 0;
                    Offsets[Edges.After] = state.Reference.GetExtent(Edges.After);
                    AdjustPosition(context, state.Reference.GetExtent(Edges.Start));
                }

                if (context.mode == WidthMode.Normal || Style.Positioned) {
                    // The document stage advances by the reference extent along its current side,
                    // but only in a Normal pass or for a positioned box.
                    context.document.Current.Advance(state.Reference.GetExtent(context.document.currentStage.Side), false);
                }
                position.AssignFrom(limit);

                // In a Normal pass, a stop set on the document while advancing is reported as
                // overflow.
                if (context.mode == WidthMode.Normal && context.document.Stop) {
                    return ArrangeResult.Overflow | ArrangeResult.Handled;
                }
                return ArrangeResult.Stop | ArrangeResult.Handled;
            }
            return ArrangeResult.Stop;
        }
        protected CellOffset ComputeOrigin() {
            // Requires a positioned or inline parent and throws otherwise.
            if (Parent.Style.Positioned == false && Parent.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Inline)
                throw new System.InvalidOperationException();

            // Climbs from this box toward an inline ancestor. At each level it looks for the
            // nearest earlier positioned sibling. If one is found, the origin is just past that
            // sibling's End offset. If the walk reaches the inline ancestor, the origin is at its
            // Start offset. Both results add the block parent's Before offset.
            LayoutBox current = this;
            LayoutBox blockParent = FindBlockParent();
            while (current.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Inline) {
                int index = current.Parent.Children.Items.IndexOf(current) - 1;
                for (; index >= 0; index--) {
                    if (current.Parent.Children.Items[index].Style.Positioned)
                        break;
                }
                if (index >= 0) {
                    current = current.Parent.Children.Items[index];
                    return current.Origin +
                            Measure.Along(current.Edges.End, current.Offsets[current.Edges.End])
                        + Measure.Along(blockParent.Edges.Before, blockParent.Offsets[blockParent.Edges.Before]);
                }
                current = current.Parent;
            }
            return current.Origin +
                    Measure.Along(current.Edges.Start, current.Offsets[current.Edges.Start])
                    + Measure.Along(blockParent.Edges.Before, blockParent.Offsets[blockParent.Edges.Before]);
        }
        /// <summary>
        /// Acts only for deferred boxes. They are sized with NaN ranges on both axes, and that size
        /// fills in only the width or height that is still NaN, so explicit values are kept.
        /// </summary>
        private void ResolveAutoSize(IMutableSideValues<RangeItem> constraints, ArrangeContext context) {
            if (Style.IsDeferred) {
                var unbounded = new SideMap<RangeItem>(new RangeItem(Double.NaN), new RangeItem(Double.NaN));
                LayoutState state = CreateLayoutState(unbounded);
                ApplyConstraints(state, unbounded);
                if (Double.IsNaN(constraints[Edges.Left].Value)) {
                    constraints[Edges.Left].Value = state.Reference.GetExtent(Edges.Left);
                }
                if (Double.IsNaN(constraints[Edges.Top].Value)) {
                    constraints[Edges.Top].Value = state.Reference.GetExtent(Edges.Top);
                }
            }
        }
    }
}
