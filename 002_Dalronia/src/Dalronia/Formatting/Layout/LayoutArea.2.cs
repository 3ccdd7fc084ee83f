/*
 * Draws layout areas and fixes their positions: it places table cells and column sets, paints
 * backgrounds, table cell backgrounds and borders, and walks the area tree to draw each kind of
 * content. Process is the recursive entry point. It computes this area's origin, applies a
 * rotation and clip when not measuring, paints the background, hands off to the drawing routine
 * for the content kind, runs OnPainted, and then restores the canvas states in reverse order of
 * saving. PositionChildren must run before Process, because Process reads the Offset and Edges
 * values it sets. Table drawing works on the header, pending and footer bands of the grid model.
 */
using System; 
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Colors; 
using Dalronia.IO;
using Dalronia.Publisher; 
using Dalronia.Xml;
using Dalronia.Drawing.Fonts;

namespace Dalronia.Formatting.Layout
{ 
	using Edge = Dalronia.Side;
	using EdgeHelper = Dalronia.SideHelper;
	using MarginStack = Dalronia.TextData;
	using LayoutFrame = Dalronia.Formatting.Layout.Direction;
    using System.Diagnostics; 
    internal partial class LayoutArea : LayoutNode.ElementBase
    {
        #region Inherits
        #region DataByKeys

        [Dalronia.Annotations.InputMark]
        public virtual SideList<BoundaryEntry> BoundaryValues
        {
            get
            {
                // The value is created on first read and stored under the key, so later reads
                // return the same instance until the setter replaces it.
                var values = this.GetData<SideList<BoundaryEntry>>(AreaPropertyKeys.LineBreaks);
                if (values == null)
                {
                    this.SetData(AreaPropertyKeys.LineBreaks, values = CreateFrame());
                }
                return values;
            }
            set => this.SetData(AreaPropertyKeys.LineBreaks, value);
        }
      
        public virtual SideList<BoundaryEntry> CreateFrame()
        {
            // Both entries start as NaN, which marks them as not yet computed.
            return new SideSet<BoundaryEntry>(new BoundaryEntry(double.NaN), new BoundaryEntry(double.NaN));
        }

        public virtual System.Nullable<Location> Anchor2
        { get => this.GetNullable<Location>(AreaPropertyKeys.Anchor2); set => this.SetNullable(AreaPropertyKeys.Anchor2, value); }



        #endregion //DataByKeys

        #region Operations


        #region Draw
        /// <summary>
        /// Gets the segment list for one edge. Body and Table areas pass true as the third argument
        /// and other kinds pass false. Only Body also collapses the result at 0.
        /// </summary>
        public SegmentList Measure(Edge edge, bool inner)
        {
            SegmentList ca;
            switch (Behavior.Kind)
            {
                case ContentKind.Body:
                    ca = Edges.Measure(edge, inner, true);
                    ca.Collapse(0, true);
                    break;
                case ContentKind.Table:
                    ca = Edges.Measure(edge, inner, true);
                    break;
                default:
                    ca = Edges.Measure(edge, inner, false);
                    break;
            }
            return ca;
        }

        /// При расчетах размера контентной области 
        public virtual void PrepareSize                                (ref Index index)
        {

        }
        /// Вычисляем размер области  в прямом потоке. 
        public virtual void ApplyMargin                                (ref Index index)
        {

            // Only Line areas add anything, and only when extraMargin holds a value. Every other
            // kind leaves the index unchanged.
            switch(Behavior.Kind)
            {
                case ContentKind.Line:

                    {
                        var ca = extraMargin;
                        if (ca != null)
                            index.Add(ca.Value);
                    }
                    break;

            }
        }

        /// Вычисляем размер области в обратном потоке. 
        public virtual void FinishSize                                (ref Index index)
        {

        }
        public void UpdateBreaks()
        {

            // A Table area first copies its before/after segment lengths, scaled by Scale, into
            // stacked margins on the parent's start and end edges. Edges.UpdateBreaks then runs
            // for every kind.
            switch (Behavior.Kind)
            {
                case ContentKind.Table:
                    {
                        // The segment pair is looked up by the flags of the parent's start and end
                        // edges. A missing side leaves that margin unchanged.
                        var ea = TextFrames.Segments[EdgeFlags[Parent.Bounds.Start], EdgeFlags[Parent.Bounds.End]];
                        if (ea.Before != null)
                        {
                            Edges.Margins[Parent.Bounds.Start] = new StackedMargin(MarginStack.Create(ea.Before.GetLength(Scale), ea.Before.Priority, false));
                        }
                        if (ea.After != null)
                        {
                            Edges.Margins[Parent.Bounds.End] = new StackedMargin(MarginStack.Create(ea.After.GetLength(Scale), ea.After.Priority, false));
                        }
                    }
                    break;
            }
            Edges.UpdateBreaks(EdgeFlags);
        }

        /// <summary>
        /// Sets this area's Offset and its before/after edges for the given flow direction, in a
        /// different way for each content kind. Table areas also lay out every cell of the header,
        /// pending and footer bands.
        /// </summary>
        public virtual void PositionChildren                            (double position, double before, double after, Edge direction, double scale)
        {
            // A scale of -1 keeps the current Scale. Nested cell calls below pass -1 so that they
            // inherit it.
            Scale = scale == -1 ? Scale : scale;
            switch (Behavior.Kind)
            {
                case ContentKind.Line:
                    // A line's offset includes its own before edge, while most other kinds take
                    // the position as it is.
                    Offset = position + Edges[Bounds.Before];
                    break;
                case ContentKind.Table:
                    Offset = position;

                    // before goes on the side opposite the flow direction and after goes on the
                    // flow side.
                    Edges[EdgeHelper.Opposite(direction)] = before;
                    Edges[direction] = after;

                    
                    Contents.GridModel xCLI;
                    xCLI = (Contents.GridModel)Content.Model;

                    double y;

                    // y is the running before-edge position of the current row. It starts at minus
                    // the header offset, so the header rows end up above zero and the body starts
                    // after them.
                    y = 0;                    
                    y = y - xCLI.Layout.HeaderOffset;

                    AreaBand[] collection;
                    // Bands are laid out in order: header, then the pending body rows, then
                    // footer. A null band is skipped and does not advance y.
                    collection = new AreaBand[] { xCLI.Layout.Header, PendingView, xCLI.Layout.Footer };
                    for (int u = 0; u < collection.Length; u++)
                    {
                        if (collection[u] != null)
                        {
                            AreaBand band = collection[u];

                            for (int i = band.FirstRow; i < band.FirstRow + band.RowCount; i++)
                             {
                                for (int j = 0; j < band.Columns; j++)
                                {
                                    SpanEntry<LayoutArea> ea;

                                    ea = band[i, j];

                                    // A spanning cell appears in every grid slot it covers. Only
                                    // its anchor slot (its own row and column) is handled, so each
                                    // cell is placed once.
                                    if (ea != null && ea.Row == i && ea.Column == j)
                                    {
                                        var setter = ea.Item.GetData<AreaCursor>(AreaPropertyKeys.Cursor);

                                        // The cell cursor is reset so that the frame lengths read
                                        // below describe the cell's full content.
                                        setter.Reset(0);
                                        double h = 0;
                                        // h is the total height of the rows the cell spans. For
                                        // example, rows of 20 and 30 with RowSpan 2 give h = 50.
                                        for (int c = ea.Row; c < ea.Row + ea.RowSpan; c++)
                                        {
                                            h += band.RowHeight(c);
                                        }
                               
                                        // The free space is the spanned height minus the content
                                        // length. GetBorderSpace turns it into a vertical shift
                                        // that depends on alignment.
                                        double s = GetBorderSpace(ea, h - setter.Frames.Segments.GetLength());
                                        if (s > 0)
                                        {/// сдвиг по высоте 
                                            // Only block-flow children are moved down. Inline
                                            // children follow their line.
                                            foreach (var item in ea.Item.Kids)
                                            {
                                                if (item.Behavior.IsBlockFlow)
                                                {
                                                    item.Offset += s;
                                                }
                                            }
                                        }

                                        // Cells that flow in the table's direction are positioned
                                        // recursively with their borders removed from the
                                        // before/after values. Other cells have only their after
                                        // edge stretched to fill h and their offset set.
                                        if (ea.Item.Bounds.After == Bounds.After)
                                        {
                                            ea.Item.PositionChildren(y, ea.Item.Edges[Bounds.Before] - ea.Item.Edges.BorderRect[Bounds.Before], h + ea.Item.Edges[Bounds.After] - ea.Item.Edges.BorderRect[Bounds.After], Bounds.After, -1);
                                        }
                                        else
                                        {
                                            ea.Item.Edges[Bounds.After] = h + ea.Item.Edges[Bounds.After] - ea.Item.Edges.BorderRect.SizeAlong(Bounds.After);
                                            ea.Item.Offset = y + ea.Item.Edges.BorderRect[Bounds.Before];
                                        }
                                    }
                                }
                                // y advances by each row's height once all its columns are done,
                                // so the next row starts below it.
                                y += band.RowHeight(i);

                            }
                        }
                    }
                    break;
                case ContentKind.Container:
                    {
                        Offset = position;

                        // Edges are taken from the caller only when the container flows in the
                        // given direction or sits inside a table.
                        if (Bounds.After == direction || Parent.Behavior.Kind == ContentKind.Table)
                        {
                            Edges[EdgeHelper.Opposite(direction)] = before;
                            Edges[direction] = after;
                        }
                        // A container that flows across the direction adds its opposite-side edge
                        // to Offset and returns at once. It skips the shared break.
                        if (Bounds.After != direction)                           /// Левый 
                        {
                            Offset += Edges[EdgeHelper.Opposite(direction)];
                            return;
                        }
                        else
                        {
                            break;
                        }
                    }
                case ContentKind.ColumnSet:
                    {
                        Offset = position;

                        Edges[EdgeHelper.Opposite(direction)] = before;
                        Edges[direction] = after;

      
                        // For each column, the table entry cursor is reset, the child's before
                        // edge is set to 0, and its after edge is set to the length of that
                        // column's frames. The index i pairs table.Entries with ChildElements.
                        for (int i = 0; i < ChildElements.Count; i++)
                        {
                            table.Entries[i].Cursor.Reset(0);
                            ChildElements[i].Edges[Bounds.Before] = 0;

                            ChildElements[i].Edges[Bounds.After] = table.Entries[i].Cursor.Frames.Segments[true, true].GetLength(0);
                        }

                    }
                    break;
                default:
                    Offset = position;

                    Edges[EdgeHelper.Opposite(direction)] = before;
                    Edges[direction] = after;

                    break;
            }
        }

        /// <summary>
        /// Returns how far down to shift a cell's block content. It is 0 when the cell reserves no
        /// space, a positive FixedShift if one is set, half the free space for Middle, all of it
        /// for Bottom, and 0 otherwise. For example, freeSpace 20 with Middle gives 10.
        /// </summary>
        private double GetBorderSpace(SpanEntry<LayoutArea> cell, double freeSpace)
        {
            if (!cell.Item.ReservesSpace)
            {
                return 0;
            }
            if (cell.FixedShift > 0)
            {
                return cell.FixedShift; 
            }
            if (cell.VerticalAlign == Contents.CellAlignment.Middle)
            {
                return freeSpace / 2;
            }

            if (cell.VerticalAlign == Contents.CellAlignment.Bottom)
            {
                return freeSpace;
            }
            return 0;
        }

        /// Ставим  новое поределение для офсетов области 
        public void SetScale (double scale)
        {
            // The value is stored with no -1 check, unlike PositionChildren.
            Scale = scale;
        }

        #endregion //Draw
        #region Process
        #region Content

        #region Service 
        public Dalronia.Publisher.Documents.IPublisherCanvas Canvas
        { get { return Options.Output; } } 
        #endregion //Service
       
        protected virtual bool IsVisible
        { get { return true; } } 


        #endregion //Content
        #region Virtual


        #region Service 
        /// <param name="origin">X and Y of top left corner.</param>
        /// <returns>Path that area has clipping</returns>
        protected virtual Dalronia.Drawing.Graphics.ClipRegion GetClipShapes(Location origin)
        { return null; }




        protected virtual Dalronia.Xml.Formatting.Decoration GetDecoration()
        {
            return null;
        }
        #endregion //Service
        #region Operations
        /// <summary>
        /// Runs after content has been painted. A visible area with a border draws its frame,
        /// unless its parent is a table. A visible table draws its table borders.
        /// </summary>
        protected virtual void OnPainted(Location origin, bool visible, LayoutFrame parentFrame, LayoutFrame ownerFrame)
        {

            if (visible && !Edges.IsBorderless)				  /// Любой Area  кроме Table
            {
                if (Parent == null || Parent.Behavior.Kind != ContentKind.Table)
                {
                    // The return stops a bordered area from also reaching the table-border branch.
                    PaintFrame(origin);
                    return;
                }
            }
            if (visible && Behavior.Kind == ContentKind.Table)        /// Area для Таблиц.
            {
                PaintTableBorders(origin, parentFrame, ownerFrame);
            }
        }
        /// <summary>
        /// Paints the background of every cell in the header, pending and footer bands. For each
        /// cell it uses the first decoration found in this order: the cell itself, its row, its row
        /// group, its column definition, its column group.
        /// </summary>
        private void PaintCells (Location origin, LayoutFrame parentFrame)
        {
           var xCLI = (Dalronia.Formatting.Contents.GridModel)Content.Model;


                var r = new AreaBand[] { xCLI.Layout.Header, PendingView, xCLI.Layout.Footer };
                // These are the starting row indexes of each band in the grid model's row arrays:
                // header at 0, body after the header rows, footer after header and body rows. With
                // 2 header rows and 5 body rows this gives 0, 2, 7.
                var ys = new int[] { 0, xCLI.HeaderRows, xCLI.HeaderRows + xCLI.BodyRows };
                for (int g = 0; g < r.Length; g++)
                { 
                    var u = r[g];
                    if(u != null)
                    {
                        var h = ys[g];
                        for (int i = u.FirstRow; i < u.FirstRow + u.RowCount; i++)
                        {
                            for (int j = 0; j < u.Columns; j++)
                            {
                                SpanEntry<LayoutArea> ah;
                                ah = u[i, j];



                                if (ah != null)
                                {
                                    var ak = ah.Item.ComputeOrigin(origin, parentFrame, Bounds);
                                    ah.Item.Origin = ak;
                                    int yx = -1;
                                    // A cell whose orientation differs from the table's gets a
                                    // rotation about its origin. The state is saved first so that
                                    // every exit path below can restore it.
                                    LayoutFrame xa = LayoutFrame.Create(ah.Item.Bounds.Orientation - Bounds.Orientation, ah.Item.Bounds.WritingMode);

                                    if (xa.Orientation != 0)
                                    {
                                        yx = Options.Output.Dest.Save();
                                       
                                        // The angle is turned from degrees to radians and negated.
                                        // For example, 90 becomes -π/2.
                                        var em = AffineTransform.Rotation(-xa.Orientation * Math.PI / 180d, ah.Item.Origin.X, ah.Item.Origin.Y);
                                        Options.Output.Dest.Transform(em);
                                    }

                                    var t = ah.Item.GetDecoration();
                                    if (t != null)
                                    {
                                        ah.Item.PaintBackground(ak, t);
                                        if (yx > -1)
                                        {
                                            Options.Output.Dest.Restore(yx);
                                        }
                                        // continue skips the lower-priority sources once one
                                        // decoration has been painted. Each path restores the
                                        // rotation before it leaves.
                                        continue;
                                    }

                                    // h + i maps the band-local row to an index in the model's row
                                    // collections.
                                    var tr = xCLI.Rows[h + i];
                                    if (tr != null)
                                    {
                                        t = tr.GetDecoration(Options);
                                        if (t != null)
                                        {
                                            ah.Item.PaintBackground(ak, t);
                                            if (yx > -1)
                                            {
                                                Options.Output.Dest.Restore(yx);
                                            }
                                            continue;
                                        }
                                    }

                                    var tre = xCLI.RowGroups[h + i];

                                    if (tre != null)
                                    {
                                        t = tre.GetDecoration(Options);
                                        if (t != null)
                                        {
                                            ah.Item.PaintBackground(ak, t);
                                            if (yx > -1)
                                            {
                                                Options.Output.Dest.Restore(yx);
                                            }
                                            continue;
                                        }
                                    }

                                    var dre = xCLI.ColumnDefs[j];



                                    if (dre != null)
                                    {
                                        t = dre.GetDecoration(Options);
                                        if (t != null)
                                        {
                                            ah.Item.PaintBackground(ak, t);
                                            if (yx > -1)
                                            {
                                                Options.Output.Dest.Restore(yx);
                                            }
                                            continue;
                                        }
                                    }
                                    var dra = xCLI.ColumnGroups[j];
                                    if (dra != null)
                                    {
                                        t = dra.GetDecoration(Options);
                                        if (t != null)
                                        {
                                            ah.Item.PaintBackground(ak, t);
                                            if (yx > -1)
                                            {
                                                Options.Output.Dest.Restore(yx);
                                            }
                                            continue;
                                        }
                                    }
                                    // No decoration was found, but a saved rotation still has to
                                    // be restored.
                                    if (yx > -1)
                                    {
                                        Options.Output.Dest.Restore(yx);
                                    }

                                }
 
                            }
                        }
                    }

                }
            
        }
      
        /// Область Border Background 
        protected virtual void PaintBackground                            (Location origin, LayoutFrame parentFrame)
        {
            // The area's own decoration is painted first. Table areas then paint their cell
            // backgrounds over it.
            Xml.Formatting.Decoration xr = GetDecoration();
            if (xr != null)
            {
                PaintBackground                                (origin, xr);
            }
            if (Behavior.Type == ContentKind.Table)
            {
                PaintCells(origin, parentFrame);
            }
        }
        /// <summary>
        /// Fills the decoration color, if it has one that is not fully transparent. Then it draws
        /// each background layer in order: it loads the image, clips it, sizes and positions it,
        /// and draws it once or tiles it.
        /// </summary>
        protected void PaintBackground (Location origin, Xml.Formatting.Decoration decoration)
        {
            if (decoration.Color != null && decoration.Color.Alpha != 0)
            {
                Canvas.Dest.SetFill(decoration.Color);
                Canvas.Dest.Rect(Edges.GetBox(decoration.ColorBox).ToRect(Origin, Bounds));
                Canvas.Dest.FillPath();
            }
            if (decoration.LayerCount == 0)
            {
                return;
            }

            var z = Options.Settings.Resolver;
            for (int k = 0; k < decoration.LayerCount; k++)
            {
                // ct is the padding box in page coordinates. It is used as the area that Round
                // repeat divides.
                var ct = Edges.PaddingRect.ToRect(origin, Bounds);
                Xml.Formatting.BackgroundLayer cf = decoration[k];

                // A layer needs either an image path or a source. A path that cannot be resolved
                // and has no source is skipped without drawing anything.
                if (!string.IsNullOrEmpty(cf.Image) || cf.Source != null)
                {
                    InputFile au = null;
                    if (!string.IsNullOrEmpty(cf.Image))
                    {
                        au = InputFile.Resolve(cf.Image, string.Empty, Options.SourceFile, string.Empty, z, Options.Output.Log);
                    }
                    if (au != null || cf.Source != null)
                    {
                        Publisher.Rendering.RenderOptions uj;
                        if (au != null)
                        {
                            uj = Canvas.Document.Resources.Load(au, Canvas.Log, null);
                        }
                        else
                        {
                            uj = Canvas.Document.Resources.Load(cf.Source, cf.Source.Owner.BaseUri, Canvas.Log, null, (Publisher.Rendering.RenderOptions)Options);
                        }
                        // A failed load skips the layer. Otherwise only the first page of the
                        // loaded resource is drawn.
                        if (!uj.IsFailed)
                        {

                            Publisher.Rendering.RenderPage rta = uj.Pages[0];

                            int lrt = -1;
                            // Border and Padding clips save the canvas state and intersect the
                            // clip with that box. Any other clip value leaves lrt at -1, so
                            // nothing is restored later.
                            switch (cf.Clip)
                            {
                                case Xml.Formatting.BackgroundClip.Border:
                                    lrt = Canvas.Dest.Save();
                                    Canvas.Dest.Rect(Edges.BorderRect.ToRect(origin, Bounds));
                                    Canvas.Dest.IntersectClip();
                                    break;
                                case Xml.Formatting.BackgroundClip.Padding:
                                    lrt = Canvas.Dest.Save();
                                    Canvas.Dest.Rect(Edges.PaddingRect.ToRect(origin, Bounds));
                                    Canvas.Dest.IntersectClip();
                                    break;
                            }
                            // rqh is a copy of the box the layer is positioned in. It is copied so
                            // that the edits below do not change the area's own edges.
                            EdgeValues rqh = Edges.GetBox(cf.Origin).Clone();
                            ExportOptions qwt = rqh.ToRect(Origin, Bounds);

                            var wete = cf.Width == null ? double.NaN : cf.Width.GetLength(Xml.Attributes.LengthUnit.Point, null, qwt.Width);
                            var fue = cf.Height == null ? double.NaN : cf.Height.GetLength(Xml.Attributes.LengthUnit.Point, null, qwt.Height);
                            // When neither size is given, the image's own bounding box is used.
                            // When only one is given, the other is scaled to keep the aspect
                            // ratio. For example, width 100 on a 50×25 image gives height 50.
                            if (double.IsNaN(wete) && double.IsNaN(fue))
                            {
                                wete = rta.BBox.Width;
                                fue = rta.BBox.Height;

                            }
                            else if (double.IsNaN(wete))
                            {
                                double fwe = fue / rta.BBox.Height;
                                wete = fwe * rta.BBox.Width;
                            }
                            else if (double.IsNaN(fue))
                            {
                                double f = wete / rta.BBox.Width;
                                fue = f * rta.BBox.Height;
                            }
                            // Round changes the tile width so that a whole number of tiles fills
                            // the box. For example, a box of 250 and a tile of 100 give 2 tiles,
                            // 200 < 250, so 3 tiles are used and the width becomes 83.33.
                            if (cf.IsRepeated && cf.RepeatX == Xml.Formatting.RepeatMode.Round)
                            {
                                int rewq = (int)(ct.Width / wete);
                                if (rewq * wete < ct.Width)
                                {
                                    rewq++;
                                    wete = ct.Width / rewq;
                                }

                            }
                            if (cf.IsRepeated && cf.RepeatY == Xml.Formatting.RepeatMode.Round)
                            {
                                int uje = (int)(ct.Height / fue);
                                if (uje * fue < ct.Height)
                                {
                                    uje++;
                                    fue = ct.Height / uje;
                                }
                            }
                            var ut = rqh.Clone();
                            // The tile's far edges are set so that the tile spans wete by fue from
                            // its near edges.
                            ut[Bounds.Right] = wete - ut[Bounds.Left];
                            ut[Bounds.Bottom] = fue - ut[Bounds.Top];



                            // Position lengths are taken against the space left over after the
                            // tile, the same basis percentages use. A missing position becomes 0.
                            var ryt = cf.PositionX == null ? double.NaN : cf.PositionX.GetLength(Xml.Attributes.LengthUnit.Point, null, rqh.SizeAlong(Bounds.Left) - wete);
                            var wqe = cf.PositionY == null ? double.NaN : cf.PositionY.GetLength(Xml.Attributes.LengthUnit.Point, null, rqh.SizeAlong(Bounds.Top) - fue);

                            if (double.IsNaN(ryt)) ryt = 0;
                            if (double.IsNaN(wqe)) wqe = 0;

                            // The near edges are moved by the position offset and the far edges
                            // are then recomputed, so the tile keeps its size at the new place.
                            ut[Bounds.Right] = wete - (ut[Bounds.Left] -= ryt);
                            ut[Bounds.Bottom] = fue - (ut[Bounds.Top] -= wqe);


                            // The layer is drawn once when both axes are NoRepeat or both have the
                            // enum's zero value. Otherwise it is tiled as a pattern fill.
                            if ((cf.RepeatX == Xml.Formatting.RepeatMode.NoRepeat && cf.RepeatY == Xml.Formatting.RepeatMode.NoRepeat)
                                ||
                                ((cf.RepeatX == 0) && (cf.RepeatY == 0))
                                )
                            {
                                Canvas.Dest.DrawForm(rta.Dest, ut.ToRect(origin, Bounds));
                            }
                            else
                            {
                                // AlignAxis adjusts the fill box rqh on each axis by repeat mode
                                // before the pattern fills it.
                                AlignAxis(cf.RepeatX, rqh, ut, Bounds.Left);
                                AlignAxis(cf.RepeatY, rqh, ut, Bounds.Top);



                                var qwdt = new ExportOptions(rta.Dest.BBox.Left, rta.Dest.BBox.Top, rta.Dest.BBox.Right, rta.Dest.BBox.Bottom);
                                // This maps the image bounding box onto the tile rectangle, so
                                // that the pattern draws one tile in each cell of the grid.
                                var sqe = AffineTransform.Map(qwdt, ut.ToRect(origin, Bounds));

                                var rt = new PatternBrush(rta.Dest, ut.ToRect(origin, Bounds), PatternBrush.TileMode.Tile, sqe);
                                Canvas.Dest.SetFill(new ColorValue(rt));


                                Canvas.Dest.Rect(rqh.ToRect(origin, Bounds));
                                Canvas.Dest.FillPath();
                            }

                            if (lrt != -1)
                            {
                                Canvas.Dest.Restore(lrt);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Changes the fill area on one axis for a repeat mode. NoRepeat limits both edges to those
        /// of the tile. Space, when at least one tile fits, sets the far edge from the tile size
        /// times the ratio of fit to whole fit. Round and other modes leave the area unchanged,
        /// since Round has already resized the tile.
        /// </summary>
        private void AlignAxis(Xml.Formatting.RepeatMode mode, EdgeValues area, EdgeValues tile, Edge edge)
        {
            Edge tt = EdgeHelper.Opposite(edge);
            switch (mode)
            {
                case Xml.Formatting.RepeatMode.NoRepeat:

                    area[edge] = Math.Min(tile[edge], area[edge]);
                    area[tt] = Math.Min(tile[tt], area[tt]);
                    break;
                case Xml.Formatting.RepeatMode.Space:

                    var rta = (area.SizeAlong(edge)) / tile.SizeAlong(edge);
                    if (rta >= 1)
                    {
                        var h = tile.SizeAlong(edge) * (rta / (int)rta);
                        area[edge] = area[edge];
                        area[tt] = h - tile[tt];
                    }
                    else
                    {
                        var z = tile.SizeAlong(Bounds.Left);
                        area[edge] = (z + (area[edge] - area[tt])) / 2;
                        area[tt] = z - tile[edge];
                        // If less than one tile fits, the code falls through to the NoRepeat clamp
                        // after its own changes.
                        goto case Xml.Formatting.RepeatMode.NoRepeat;
                    }

                    break;
                case Xml.Formatting.RepeatMode.Round:
                    break;
                default:
                    break;
            }

        }
        #region Baseline
        /// <summary>Baseline offset for child area.</summary>
        protected double FindOffset               (Edge edge)
        {
            if (Bounds.Before != edge)
            {
                return double.NaN;
            }
            if (Behavior.Kind == ContentKind.Line)
            {
                return Edges[edge];
            }
            {
                // Areas whose children are not an AreaRows collection have no baseline and return
                // NaN.
                var rows = children as AreaRows;
                if (rows != null)
                {

                    double offset;
                    if (Bounds.Before == edge)
                    {
                        for (int i = 0; i < rows.Count; i++)
                        {
                            if (rows[i].Behavior.IsBlockFlow)
                            {
                                if (!double.IsNaN(offset = rows[i].FindOffset(edge)))
                                {
                                    // The row's baseline is moved into this area's frame by adding
                                    // the row's offset and padding and taking away its before
                                    // edge. The search is recursive, so a baseline in nested rows
                                    // is found.
                                    return offset + rows[i].Offset + rows[i].Padding - rows[i].Edges[Bounds.Before];
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            if (rows[i].Behavior.IsBlockFlow)
                            {
                                if (!double.IsNaN(offset = rows[i].FindOffset(edge)))
                                {
                                    return offset + Edges.ContentRect.SizeAlong(Bounds.After) - rows[i].Offset - rows[i].Padding - rows[i].Edges[Bounds.After];
                                }
                            }
                        }
                    }
                    return double.NaN;
                }
                else
                {
                    return double.NaN;
                }
            }
        }
        #endregion //Baseline
        #endregion //Operations
        #endregion //Virtual
        #endregion //Process
        #region Global

        #region Constructors 
        /// <summary>
        /// Returns no transform by default. In that case Process neither swaps transforms nor
        /// resets the canvas state.
        /// </summary>
        protected virtual LayoutTransform GetCachedLayout()
        {
            return default(LayoutTransform);
        }
        #endregion //Constructors 

        #region Size
        #region Test
        [Dalronia.Annotations.OutputMark]
        protected virtual Alignment ContentAlignment
        { get => this.GetData<Alignment>(AreaPropertyKeys.ContentAlignment); set => this.SetData(AreaPropertyKeys.ContentAlignment, value); }
        #endregion
        /// <summary>
        /// When set, this delegate's result replaces the origin that Process computed.
        /// </summary>
        public LayoutArea.LayoutHandler Layouter
        {
            get;
            set;
        } 
        #endregion

        #region Operations
        /// <summary>
        /// Lays out and draws this area and its subtree. The origin is computed first. When not
        /// measuring, a rotation, the background and the clip are applied before the content is
        /// drawn. The canvas states are restored in reverse order afterwards.
        /// </summary>
        public virtual void Process(Location parentOrigin, LayoutFrame parentFrame)
        {
            var q = GetCachedLayout();
            // A cached transform is swapped in only when actually drawing. The canvas state matrix
            // is cleared so that later transforms start from the swapped one.
            if (Options.IsMeasuring == false && q != null)
            {
                q = Options.Output.Dest.SwapTransform(q);


                Options.Output.Dest.State.Reset();
                Options.Output.Dest.State.Current.Matrix = null;
            }

            var qwdqw = IsVisible;

            var ownerFrame = (Parent == null) ? LayoutFrame.Default : Parent.Bounds;

            // Deferred areas are placed through PlaceDeferred and do not use ComputeOrigin.
            if (Behavior.IsDeferred)
            {
                PlaceDeferred(null);
            }
            else
            {
                Origin = ComputeOrigin(parentOrigin, parentFrame, ownerFrame);
            }

            if (Layouter != null)
                Origin = Layouter(this, parentOrigin, parentFrame);



            int restore = -1;

            if (Options.IsMeasuring == false)
            {
                // The rotation uses the orientation relative to the owner, so an area turned the
                // same way as its parent is not rotated again.
                var tq = LayoutFrame.Create(Bounds.Orientation - ownerFrame.Orientation, Bounds.WritingMode);
                if (tq.Orientation != 0)
                {
                    if (restore == -1)
                    {
                        restore = Options.Output.Dest.Save();
                    }

                   
                    var fh = AffineTransform.Rotation(-tq.Orientation * Math.PI / 180d, Origin.X, Origin.Y);

                    Options.Output.Dest.Transform(fh);
                }
            }

            if(Options.IsMeasuring == false)
            {
                 Options.BeginArea();
                // Cells inside a table are skipped here because the table paints their backgrounds
                // through PaintCells.
                if (Parent == null || Parent.Behavior.Kind != ContentKind.Table)
                {
                    PaintBackground(Origin, LayoutFrame.Create(0, Bounds.WritingMode));
                }
            }

            int restoreCount = -1;
            if (Options.IsMeasuring == false)
            {
                var cikhDrawClip = GetClipShapes(Origin);
                if (cikhDrawClip != null)
                {
                    if (restoreCount == -1)
                    {
                        restoreCount = Options.Output.Dest.Save();
                    }
                    // Each clip shape is intersected in turn, so the result is the overlap of all
                    // of them.
                    foreach (var area in cikhDrawClip.Items)
                    {
                        Options.Output.Dest.IntersectClip(area);
                    }

                }
            }

            Contents.GridModel rca;
            int rc = -1;
            switch (Behavior.Kind)
            {
            case ContentKind.Line:

                    PaintLine();
                
                break;
            case ContentKind.Graphic:

                    if (Content != null)
                    {
                        if (Content.Zoom != null)
                        {
                            var d = (double)Content.Zoom;

                            var x = Edges.ContentRect[Bounds.Left];
                            var y = Edges.ContentRect[Bounds.Top];

                            rc = Options.Output.Dest.Save();
                                          
                            // This scales by the zoom about the top-left of the content box. The
                            // translation x − x·d keeps that point fixed. For example, d = 2 and x
                            // = 10 give a translation of −10, and 10·2 − 10 = 10.
                            Options.Output.Dest.Transform(new AffineTransform(d, 0, 0, d, x - x * d, y - y * d));
                        }
                    }
                 PaintGraphic();
                break;
            case ContentKind.Body:
            case ContentKind.Container:
            case ContentKind.Group:
            case ContentKind.Region:
            case ContentKind.Page: 
            case ContentKind.Flow:
            case ContentKind.ColumnSet:
                // Container-like kinds draw each child with a frame of orientation 0 and this
                // area's writing mode.
                foreach (var ar in children)
                {
                    ar.Process(Origin, LayoutFrame.Create(0, Bounds.WritingMode));
                }

                break;
            case ContentKind.Table:
         
                rca = (Dalronia.Formatting.Contents.GridModel)Content.Model;

                Dalronia.Formatting.Contents.Positions.ArrangedPosition arranged = null;

                // The arranged position is created only when there are header or footer rows. It
                // is used only in the branches that measure them.
                if (rca.HeaderRows > 0 || rca.FooterRows > 0)
                    arranged = new Dalronia.Formatting.Contents.Positions.ArrangedPosition(Content);

                if (rca.HeaderRows > 0)
                {
                    // When the table continues from an earlier part, the header is measured again
                    // and its offsets and content edges are copied element by element. header
                    // holds the band as it was before the measure call.
                    if (IsContinued(this))
                    {
                        var header = rca.Layout.Header;
                        MeasurePart(Dalronia.Formatting.Contents.PartKind.Header, arranged, arranged.Table.Layout.Cells);
                        var g = header.GetEnumerator();
                        var h = rca.Layout.Header.GetEnumerator();

                        g.MoveNext();
                        while (h.MoveNext())
                        {
                            h.Current.Edges.ContentRect[Bounds.Before] = g.Current.Edges.ContentRect[Bounds.Before];
                            h.Current.Edges.ContentRect[Bounds.After] = g.Current.Edges.ContentRect[Bounds.After];
                            h.Current.Offset = g.Current.Offset;
                            g.MoveNext();
                        }
                    }

                    // Each header cell's cursor is reset before it is processed, so it draws from
                    // the start of its content.
                    foreach (var ar in rca.Layout.Header)
                    {
                        ar.GetData<AreaCursor>(AreaPropertyKeys.Cursor).Reset(0);

                        ar.Process(Origin, LayoutFrame.Create(0, Bounds.WritingMode));
                    }
                }



                foreach (var ar in children)
                {
                    ar.Process(Origin, LayoutFrame.Create(0, Bounds.WritingMode));
                }

                if (rca.FooterRows > 0)
                {
                    if (IsContinued(this))
                    {
                        var footer = rca.Layout.Footer;

                        MeasurePart(Dalronia.Formatting.Contents.PartKind.Footer, arranged, arranged.Table.Layout.Cells);
                        var g = footer.GetEnumerator();
                        var h = rca.Layout.Footer.GetEnumerator();                       
                        g.MoveNext();
                        while (h.MoveNext())
                        {
                            // For footer cells, values are copied only to cells whose frame
                            // matches this table's frame. The g enumerator still moves forward for
                            // every element to stay in step.
                            if (h.Current.Bounds == Bounds)
                            {
                                h.Current.Offset = g.Current.Offset;
                                h.Current.Edges.ContentRect[Bounds.Before] = g.Current.Edges.ContentRect[Bounds.Before];
                                h.Current.Edges.ContentRect[Bounds.After] = g.Current.Edges.ContentRect[Bounds.After];
                            }                            
                            g.MoveNext();
                        }
                    }
                    
                    foreach (var ar in rca.Layout.Footer)
                    {
                        ar.GetData<AreaCursor>(AreaPropertyKeys.Cursor).Reset(0);

                        ar.Process(Origin, LayoutFrame.Create(0, Bounds.WritingMode));
                    }

                }
                break;

            case ContentKind.Image:
                PaintImage();
                break;
            case ContentKind.Text:
                DrawSegment(qwdqw);
                break;
            case ContentKind.Tab:
                PaintTab();
                break;
            }
            // OnPainted runs after the children, so borders are drawn over the content and
            // backgrounds.
            if (!Options.IsMeasuring)
            {
                OnPainted(Origin, qwdqw, parentFrame, ownerFrame);
            }

            // The zoom, clip and rotation states are restored in this order, the reverse of how
            // they were saved.
            if (rc != -1)
            {
                Options.Output.Dest.Restore(rc);
            }

            if (restoreCount != -1)
            {
                Options.Output.Dest.Restore(restoreCount);
            }
            if (restore != -1)
            {
                Options.Output.Dest.Restore(restore);
            }

            // The second swap puts back the transform that was replaced at the start.
            if (q != null && Options.IsMeasuring == false)
            {
                q = Options.Output.Dest.SwapTransform(q);
            }


        }

        protected virtual bool UsesReverseEdges
        {
            get { return false; }
        }
        /// <summary>
        /// Builds a border edge for every side whose border is set, then builds one corner piece
        /// for each side where it meets the next side, and paints them together.
        /// </summary>
        protected void PaintFrame(Location origin)
        {
            SideSet<BorderGeometry.BorderEdge> borderEdges = new SideSet<BorderGeometry.BorderEdge>();


            foreach (var item in EdgeHelper.All)
            {
                if (!Border.IsNullOrEmpty(Edges.GetBorder(item)))
                {
                    // When UsesReverseEdges is set, end and after borders are built with the
                    // opposite side as their direction.
                    if (item == Bounds.End || item == Bounds.After)
                    {
                        borderEdges[item] = new BorderGeometry.BorderEdge(Edges.GetBorder(item), 0, UsesReverseEdges ? EdgeHelper.Opposite(item) : item, Bounds, item);
                    }
                    else
                    {
                        borderEdges[item] = new BorderGeometry.BorderEdge(Edges.GetBorder(item), 0, item, Bounds, item);
                    }
                }
            }
            CornerPiece[,] eee = new CornerPiece[2, 2];


            for (int i = 0; i < EdgeHelper.All.Count; i++)
            {
                // Corner points lie on the center line of each border: the side's offset plus half
                // its width, on both meeting sides.
                var sideOffset = ((BorderMetrics)Edges.BorderRect).Offsets[EdgeHelper.All[i]] + 0.5 * ((BorderMetrics)Edges.BorderRect).Widths[EdgeHelper.All[i]];
                var nextSide = Bounds.NextEdge(EdgeHelper.All[i]);
                var nextOffset = ((BorderMetrics)Edges.BorderRect).Offsets[nextSide] + 0.5 * ((BorderMetrics)Edges.BorderRect).Widths[nextSide];
                var corner = origin + EdgeHelper.Vector(EdgeHelper.All[i], sideOffset) + EdgeHelper.Vector(nextSide, nextOffset);


                var cornerEdges = new SideSet<BorderGeometry.BorderEdge>();
                // Each corner records the two borders that meet there, each keyed by the side
                // opposite the other border.
                cornerEdges[EdgeHelper.Opposite(EdgeHelper.All[i])] = borderEdges[nextSide];
                cornerEdges[EdgeHelper.Opposite(nextSide)] = borderEdges[EdgeHelper.All[i]];


                // Each corner is placed in the 2×2 grid by the side it starts from: Before →
                // [0,0], End → [0,1], Start → [1,0], After → [1,1]. A side that matches none of
                // these throws.
                if (EdgeHelper.All[i] == Bounds.End)
                {
                    eee[0, 1] = new CornerPiece(corner, cornerEdges);
                }
                else
                    if (EdgeHelper.All[i] == Bounds.Before)
                {
                    eee[0, 0] = new CornerPiece(corner, cornerEdges);
                }
                else
                        if (EdgeHelper.All[i] == Bounds.Start)
                {
                    eee[1, 0] = new CornerPiece(corner, cornerEdges);
                }

                else
                            if (EdgeHelper.All[i] == Bounds.After)
                {
                    eee[1, 1] = new CornerPiece(corner, cornerEdges);
                }
                else
                                throw new InvalidOperationException();
            }
            CornerPiece.Paint(eee, Bounds, Canvas.Dest);
        }
        /// <summary>Calculates reference point for this area.</summary>
        /// <param name="parentOrigin">Reference point of parent area.</param>
        /// <param name="parentFrame">Orientation of parent area.</param>
        /// <param name="parentGlobalFrame">Parent orientation concerning entire document.</param>
        public virtual Location ComputeOrigin(Location parentOrigin, LayoutFrame parentFrame, LayoutFrame parentGlobalFrame)
        {
            // The result is built by moving the parent origin along the parent's axes by this
            // area's offset and padding, less the parent's edge.
            var rwq = parentOrigin;
            if (Behavior.IsInlineFlow)
            {
                // Inline areas move along the parent's End direction, and then along Before by the
                // content alignment shift if one is set.
                rwq += EdgeHelper.Vector(parentFrame.End, Offset + Padding - Parent.Edges[parentGlobalFrame.Start]);

                var j = ContentAlignment;
                if (j != null)
                {
                    rwq += EdgeHelper.Vector(parentFrame.Before, j.Shift);
                }


            }
            // Anchored areas replace the point computed so far with the target's origin.
            // Block-flow anchored areas also take their Offset from the anchor position plus their
            // before edge in the target's frame.
            if (Behavior.IsAnchored)
            {
                if (Behavior.IsBlockFlow)
                {
                    Offset = Anchor.Position + Edges[Anchor.Target.Bounds.Before];
                }
                rwq = Anchor.Target.Origin;
            }

            // Block-flow areas then move along the parent's After direction, using the Offset that
            // may have just been set from the anchor.
            if (Behavior.IsBlockFlow)
            {
                rwq += EdgeHelper.Vector(parentFrame.After, Offset + Padding - Parent.Edges[parentGlobalFrame.Before]);
            }
            return rwq;
        }

        public override string ToString()
        {
            // The content is shown when there is one. Otherwise the behavior type is shown, after
            // an @.
            if (Content != null)
            {
                return string.Format("Area: {0}", Content);
            }
            return string.Format("Area: @{0}", Behavior.Type);
        }

        public virtual DecorationSource CreateTracker()
        {
            return null;
        }
        #endregion //Operations
        #endregion //Global
        #endregion //Operations
        #endregion //Inherits
    }
}
