using System;
using System.Text;
using Dalronia.Core.Codes;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.IO;
using Dalronia.Publisher.Layout;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
namespace Dalronia.Formatting.Layout {
	using PageBounds = Dalronia.BoundingBox;
	using Position = Dalronia.Vector;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using Span = Dalronia.Formatting.Layout.Direction;
	using Axes = Dalronia.SideHelper;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using Edge = Dalronia.Side;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using IResourceSet = Dalronia.Publisher.Rendering.LayerKey;
	using FillMode2 = Dalronia.Xml.Styles.BackgroundRepeatMode;
	using ClipMode = Dalronia.Xml.Css.Region2;
  /// <summary>
  /// Represents an universal printing stage.
  /// </summary>
  public partial class CellLayout : Track.ITrackOwner {
    /// <summary>
    /// Paints the background color and the background images of the stage.
    /// </summary>
    protected virtual void PaintBackground(Position location) {
      // A null decoration skips both the colour fill and the image loop.
      var decoration = BuildStyleBox();
      // draw background color
      if (decoration != null) {
        // A colour whose Alpha is zero is not painted at all, so nothing is filled.
        if (decoration.Color != null && decoration.Color.Alpha != 0d) {
          Canvas.Source.SetFillColor(decoration.Color);
          // The colour fill uses the box grown by the Origin extents. The images below use the
          // EmptyValues box instead.
          Canvas.Source.AddRectangle(Extents.GetValues(decoration.Origin).GetBoundingBox(Origin, Span));
          Canvas.Source.FillPath();
        }
        // draw backgrounds
        if (decoration.LayerCount > 0) {
          // construct the context
          var files = style.Document3.InputOptions;
          // case-by-case draw
          for (var i = 0; i < decoration.LayerCount; i++) {
            // determine the area
            var area = Extents.EmptyValues.GetBoundingBox(location, Span);
            // retrieve the background information
            var item = decoration[i];
            // if this is a supported image
            if (!string.IsNullOrEmpty(item.Image) || item.InlineImage != null) {
              // retrieve the image
              DataSource source = null;
              // An image path takes priority. InlineImage is used only when no path is given or the file
              // lookup returns null.
              if (!string.IsNullOrEmpty(item.Image))
                source = DataSource.TryCreate(item.Image, string.Empty, style.Stream, string.Empty, 
                files, style.Host.Log);
              // if the image was found or it was drawn as XML graphics
              if (source != null || item.InlineImage != null) {
                // declare the resource
                PageBuilder resource = null;
                // case-by-case select source
                if (source != null)
                  resource = Canvas.Factory.Resources.GetOrAppend(source, Canvas.Log, null);
                else
                  resource = Canvas.Factory.Resources.GetOrAppend(item.InlineImage, item.InlineImage.Content.Owner, Canvas.Log, null, style);
                // if the resource is OK
                if (!resource.IsCompact) {
                  // retrieve the format
                  var bmpFormat = resource.Blocks[0];
                  // check whether the clip path is necessary
                  var clipBegin = -1;
                  // SaveState saves the canvas state and returns a token. The clip stays in force
                  // until RestoreTo restores that token after the image is drawn. The value -1 means
                  // no clip was pushed, so nothing is restored.
                  switch (item.Clip) {
                    // intersect with the content
                    case ClipMode.Border:
                      clipBegin = Canvas.Source.SaveState();
                      Canvas.Source.AddRectangle(Extents.BaseValues.GetBoundingBox(location, Span));
                      Canvas.Source.IntersectClip();
                      break;
                    // intersect with the padding
                    case ClipMode.Padding:
                      clipBegin = Canvas.Source.SaveState();
                      Canvas.Source.AddRectangle(Extents.EmptyValues.GetBoundingBox(location, Span));
                      Canvas.Source.IntersectClip();
                      break;
                  }
                  // build the initial region
                  var initialRegion = Extents.GetValues(item.Origin).ToValues();
                  // calculate our size
                  var size = initialRegion.GetBoundingBox(Origin, Span);
                  // calculate the optimized size and constriant size
                  var widthOpt = item.Width == null ? double.NaN : item.Width.GetLength(AttributeKind.Absolute2, null, size.Width);
                  var heightOpt = item.Height == null ? double.NaN : item.Height.GetLength(AttributeKind.Absolute2, null, size.Height);
                  // adjust the allowed size using the real image size
                  if (double.IsNaN(widthOpt) && double.IsNaN(heightOpt)) {
                    // Neither dimension was requested, so the image keeps its natural size.
                    widthOpt = bmpFormat.DefaultValue.Width;
                    heightOpt = bmpFormat.DefaultValue.Height;
                  }
                  // by width
                  else if (double.IsNaN(widthOpt)) {
                    // Only the height is known, so the width keeps the aspect ratio. For a 100x200
                    // image at height 50, coef is 0.25 and the width is 25.
                    var coef = heightOpt / bmpFormat.DefaultValue.Height;
                    widthOpt = coef * bmpFormat.DefaultValue.Width;
                  }
                  // by height
                  else if (double.IsNaN(heightOpt)) {
                    // Only the width is known, so the height follows the width's ratio.
                    var coef = widthOpt / bmpFormat.DefaultValue.Width;
                    heightOpt = coef * bmpFormat.DefaultValue.Height;
                  }
                  // The layer's repeat per axis is its horizontal and vertical keyword (the style
                  // parser's background-repeat pairs: 1 no-repeat, 2 repeat, 3 space), read as the
                  // repeat mode; Proportional is the size's round flag.
                  // adjust image size if stretched in width
                  if (item.Proportional && ((FillMode2)item.HorizontalAlignment) == FillMode2.Round) {
                    // The tile shrinks so a whole number of tiles covers the area. For an area of
                    // 100 and a width of 30, count is 3, 90 < 100, so count becomes 4 and the
                    // width becomes 25. An exact fit is left unchanged.
                    var count = (int)(area.Width / widthOpt);
                    if (count * widthOpt < area.Width) {
                      count = count + 1;
                      widthOpt = area.Width / count;
                    }
                  }
                  // adjust image size if stretched in height
                  if (item.Proportional && ((FillMode2)item.VerticalAlignment) == FillMode2.Round) {
                    // This is the same whole-tile rounding as the width, applied to the height.
                    var count = (int)(area.Height / heightOpt);
                    if (count * heightOpt < area.Height) {
                      count = count + 1;
                      heightOpt = area.Height / count;
                    }
                  }
                  // create source area
                  var sourceArea = initialRegion.ToValues();
                  // The right and bottom slots hold the image size minus the leading offset. They
                  // have to be recomputed whenever the left or top value moves.
                  sourceArea[Span.Right] = widthOpt - sourceArea[Span.Left];
                  sourceArea[Span.Bottom] = heightOpt - sourceArea[Span.Top];
                  // build the shift
                  var shiftX = item.PositionX == null ? double.NaN : item.PositionX.GetLength(AttributeKind.Absolute2, null, initialRegion.GetValue(Span.Left) - widthOpt);
                  var shiftY = item.PositionY == null ? double.NaN : item.PositionY.GetLength(AttributeKind.Absolute2, null, initialRegion.GetValue(Span.Top) - heightOpt);
                  // A missing shift means no offset.
                  if (double.IsNaN(shiftX)) shiftX = 0d;
                  if (double.IsNaN(shiftY)) shiftY = 0d;
                  // move the source area by the shift
                  sourceArea[Span.Left] = sourceArea[Span.Left] - shiftX;
                  // The far edges are recomputed from the shifted near edges, so the image size is
                  // kept after the shift.
                  sourceArea[Span.Right] = widthOpt - sourceArea[Span.Left];
                  sourceArea[Span.Top] = sourceArea[Span.Top] - shiftY;
                  sourceArea[Span.Bottom] = heightOpt - sourceArea[Span.Top];
                  // if the target image filled as is, simply draw it
                  if ((((FillMode2)item.HorizontalAlignment) == FillMode2.NoRepeat && ((FillMode2)item.VerticalAlignment) == FillMode2.NoRepeat)
                    || (((FillMode2)item.HorizontalAlignment) == 0 && ((FillMode2)item.VerticalAlignment) == 0)) {
                    // draw the image itself
                    Canvas.Source.DrawSubContext(bmpFormat.Source, sourceArea.GetBoundingBox(location, Span));
                  }
                  // otherwise requires the fill
                  else {
                    // align the source horizontally
                    FitEdge(((FillMode2)item.HorizontalAlignment), initialRegion, sourceArea, Span.Left);
                    // align the source vertically
                    FitEdge(((FillMode2)item.VerticalAlignment), initialRegion, sourceArea, Span.Top);
                    // build the image
                    var bitmap = new PageBounds(bmpFormat.Source.Bounds.Left, bmpFormat.Source.Bounds.Top, bmpFormat.Source.Bounds.Right, bmpFormat.Source.Bounds.Bottom);
                    // create the pattern
                    var brush = Matrix2.FromRectangles(bitmap, sourceArea.GetBoundingBox(location, Span));
                    // create the brush
                    var tileBrush = new TileBrushColor(bmpFormat.Source, sourceArea.GetBoundingBox(location, Span), TileBrushColor.TileMode.Tile, brush);
                    // fill
                    Canvas.Source.SetFillColor(new ColorValue(tileBrush, new double[0]));
                    // The tiled brush fills the whole background region. The source area only
                    // anchors the tile grid.
                    Canvas.Source.AddRectangle(initialRegion.GetBoundingBox(location, Span));
                    Canvas.Source.FillPath();
                  }
                  // restore the clip path if it was changed
                  if (clipBegin != -1)
                    Canvas.Source.RestoreTo(clipBegin);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Aligns the value inside the specified sizes.
    /// </summary>
    private void FitEdge(FillMode2 mode, LayoutContent target, LayoutContent source, Edge side) {
      // opposite is the far edge that pairs with side on the same axis.
      var opposite = Axes.Opposite(side);
      switch (mode) {
        // leave as is
        default: return;
        // realign by padding
        case FillMode2.NoRepeat:
          // Both edges are capped by the source, so the fill never extends past the image bounds.
          target[side] = Math.Min(source[side], target[side]);
          target[opposite] = Math.Min(source[opposite], target[opposite]);
          break;
        // approach the center by whole image count
        case FillMode2.Space:
          // The ratio tells how many source lengths fit into the target on this axis.
          var ratio = target.GetValue(side) / source.GetValue(side);
          if (ratio >= 1d) {
            // The length is stretched so whole copies fill the target. For a target of 250 and a
            // source of 100, the ratio is 2.5, it truncates to 2, and the length is 125.
            var length = source.GetValue(side) * (ratio / ((int)ratio));
            target[side] = target[side];
            target[opposite] = length - source[opposite];
          } else {
            // When fewer than one copy fits, the target is centred on the source and then capped
            // to it.
            var sourceWidth = source.GetValue(Span.Left);
            target[side] = (sourceWidth + (target[side] - target[opposite])) / 2d;
            target[opposite] = sourceWidth - source[side];
            target[side] = Math.Min(source[side], target[side]);
            target[opposite] = Math.Min(source[opposite], target[opposite]);
          }
          break;
        // stretch
        case FillMode2.Round:
          // Stretch was already handled by the tile-count rounding in PaintBackground.
          break;
      }
    }

    /// <summary>
    /// Returns the vertical alignment or `NaN` for the specified edge.
    /// </summary>
    protected double GetChildEdge(Edge edge) {
      // if this is not our edge or we don't rely on this edge
      if (Span.Before != edge && Span.After != edge) return double.NaN;
      // if this is a leaf, simply return the position of the element
      if (Definition.Type == ElementKind.Page) return Extents[edge];
      // if this is a cell container
      var cells = childGrid as ElementCollection;
      // Only a cell container can report an edge from its children. Any other layout gives NaN.
      if (cells != null) {
        // double value
        var value = double.NaN;
        // check the top edge
        if (Span.Before == edge) {
          // for each cell from top to bottom
          for (var i = 0; i < cells.Count; i++) {
            // skip empty cell
            if (!cells[i].Definition.IsBlock) continue;
            // check the result
            if (!double.IsNaN(value = cells[i].GetChildEdge(edge)))
              return value + cells[i].Offset + cells[i].minimumHeight - cells[i].Extents[Span.Before];
          }
        }
        // check the bottom edge
        else {
          // (bottom to top)
          for (var i = cells.Count - 1; i >= 0; i--) {
            // skip empty cell
            if (!cells[i].Definition.IsBlock) continue;
            // check the result
            if (!double.IsNaN(value = cells[i].GetChildEdge(edge)))
              return (value + Extents.baseValues.GetValue(Span.After)) - cells[i].Offset - cells[i].minimumHeight - cells[i].Extents[Span.After];
          }
        }
        // if nothing suitable was found, mark negative
        return double.NaN;
      }
      // otherwise mark negative
      else return double.NaN;
    }

    /// <summary>
    /// Gets the clip to apply while the children are processed.
    /// </summary>
    protected virtual IResourceSet CreateTransform() {return null;}

    /// <summary>
    /// Processes the children of this stage.
    /// </summary>
    public virtual void Process(Position parentOrigin, Span cursor) {
      // backup the old clip
      var oldClip = CreateTransform();
      // Clip and transform changes apply only to the painting pass. The first pass only measures.
      if (!style.IsFirstPass && oldClip != null) {
        // SwapCurrent swaps the layer in and returns the previous one. The same call at the end swaps it
        // back.
        oldClip = style.Host.Source.SwapCurrent(oldClip);
        style.Host.Source.Current.Reset();
        style.Host.Source.Current.State.Context = null;
      }
      // check whether the element is visible
      var visible = IsVisible;
      // retrieve the helper data of the parent or default, if the parent is null
      var parentSpan = this.Parent == null ? Span.Default : this.Parent.Span;
      // update the position area
      if (this.Definition.IsAbsolute) {
        // For IsAbsolute definitions, MeasureLayout sets the origin instead of ComputeOrigin.
        MeasureLayout(null);
      } else {
        // The origin must be set before the rotation, background and border below, because they
        // all use Origin.
        this.Origin = ComputeOrigin(parentOrigin, cursor, parentSpan);
      }
      // declare transformation identifier
      var transform = -1;
      // re-create the position
      if (!style.IsFirstPass) {
        // calculate the restored rotation origin
        var rotation = Span.Create(this.Span.Orientation - parentSpan.Orientation,
          this.Span.Axis);
        // if the rotation is OK
        if (rotation.Orientation != 0) {
          // save data
          if (transform == -1) transform = style.Host.Source.SaveState();
          // calculate the matrix
          var matrix = Matrix2.CreateRotation(-rotation.Orientation * System.Math.PI / 180d, Origin.X, Origin.Y);
          // set the transform
          style.Host.Source.ConcatMatrix(matrix);
        }
      }
      // process empty areas
      if (!style.IsFirstPass) {
        // The layout must exist before the background and border read Extents.
        style.EnsureLayout();
      }
      // process backgrounds
      if (!style.IsFirstPass) {
        PaintBackground(Origin);
      }
      // declare new clip
      var clipState = -1;
      // process border
      if (!style.IsFirstPass) {
        // The outline clip is pushed after the background, so the background is not clipped by it.
        // It must be pushed before the children so they are clipped.
        var clip = CreateOutline(Origin);
        if (clip != null) {
          // The state is saved once, however many clip items are intersected.
          if (clipState == -1) clipState = style.Host.Source.SaveState();
          foreach (var k in clip.Items)
            style.Host.Source.IntersectClip(k);
        }
      }
      // process the stage
      switch (this.Definition.Type) {
          // it is a leaf
        case ElementKind.Page:
          PaintSegments();
          break;
          // it is a text editor
        case ElementKind.Wrapper:
          FinishArrange();
          break;
          // it is a grouping element
        case ElementKind.Field:
        case ElementKind.Container:
        case ElementKind.Row:
        case ElementKind.n5803:
        case ElementKind.n221B:
        case ElementKind.Block:
        case ElementKind.Root:
          // for each child stage in the collection
          foreach (CellLayout child in childGrid) {
            child.Process(Origin, Span.Create(0, this.Span.Axis));
          }
          break;
          // it is a finalizable paragraph
        case ElementKind.Fixed:
          // A Fixed stage draws the header rows (StartAnchor) before its own rows and the footer
          // rows (EndAnchor) after them. This is how the header and footer repeat on each
          // fragment.
          var table = (TableContent)Content2.Children2;
          // if there is a before border
          if (table.HeaderRows > 0) {
            // for each child stage in the collection
            foreach (CellLayout child in table.TableLayoutContentData.StartAnchor) {
              child.Process(Origin, Span.Create(0, this.Span.Axis));
            }
          }
          // for each child stage in the collection
          foreach (CellLayout child in childGrid) {
            child.Process(Origin, Span.Create(0, this.Span.Axis));
          }
          // if there is an after border
          if (table.FooterRows > 0) {
            // for each child stage in the collection
            foreach (CellLayout child in table.TableLayoutContentData.EndAnchor) {
              child.Process(Origin, Span.Create(0, this.Span.Axis));
            }
          }
          break;
          // image
        case ElementKind.Image:
          DrawImage();
          break;
          // text
        case ElementKind.Text:
          FlushLine(visible);
          break;
          // tab
        case ElementKind.Tab:
          RenderTab();
          break;
      }
      // draw the border if remains in our region
      if (!style.IsFirstPass)
        PaintBorders(Origin, visible, cursor, parentSpan);
      // restore the clip
      if (clipState != -1)
        style.Host.Source.RestoreTo(clipState);
      // restore transformation
      if (transform != -1)
        style.Host.Source.RestoreTo(transform);
      // restore the old clip
      if (oldClip != null && !style.IsFirstPass)
        oldClip = style.Host.Source.SwapCurrent(oldClip);
    }

    /// <summary>
    /// Draw border if remains in our region
    /// </summary>
    protected virtual void PaintBorders(Position location, bool visible,
      Span cursor, Span parentSpan) {
      // if this stage is visible
      if (visible) {
        // if this is not a grouping stage and this is not a cell-paragraph, draw the border
        if (!Extents.IsFixed) {
          // if the parent is not finalizable content holder paragraph, draw the border
          if (Parent == null || Parent.Definition.Type != ElementKind.Fixed) {
            // A stage inside a Fixed parent does not draw its own border here. The table path
            // handles it.
            PaintConnectors(location);
            return;
          }
        }
        // if this is a contentholder paragraph and it doesn't have a column parent
        if (Definition.Type == ElementKind.Fixed) {
          // For a Fixed stage, PaintBorders draws the table borders.
          PaintBorders(location, cursor, parentSpan);
        }
      }
    }
    
    /// <summary>
    /// Specifies whether the end borders in <see cref="Extents"/> of this stage are
    /// drawn on the mirrored side (`true`) or not (`false`).
    /// </summary>
    protected virtual bool IsMirrored { get { return false; } }

    /// <summary>
    /// Draws the border for the element that doesn't have a table parent.
    /// </summary>
    protected void PaintConnectors(Position location) {
      // retrieve border points
      var edges = new SideMap<BorderDrawing.BorderEdge>();
      // Only sides that have a non-empty border get an edge. The other sides stay unset in the
      // map.
      foreach (Edge i in Axes.All) {
        if (!Border.IsNullOrEmpty(Extents.GetInsets(i))) {
          // the end edges may be drawn on the mirrored side
          if (i == Span.End || i == Span.After)
            edges[i] = new BorderDrawing.BorderEdge(Extents.GetInsets(i), 0, IsMirrored ? Axes.Opposite(i) : i, Span, i);
          else
            edges[i] = new BorderDrawing.BorderEdge(Extents.GetInsets(i), 0, i, Span, i);
        }
      }
      // create the matrix
      var cells = new BorderCell[2, 2];
      // retrieve the size
      var coordinates = (OffsetCoordinates)Extents.BaseValues;
      // now distribute each
      foreach (Edge edge in Axes.All) {
        // retrieve the point from the corresponding pair
        var crossEdge = Span.Orthogonal(edge);
        // retrieve the corresponding point
        var point = location + Axes.ToPoint(edge, coordinates.baseCoordinates[edge] + 0.5d * coordinates.offsets[edge]) + Axes.ToPoint(crossEdge, coordinates.baseCoordinates[crossEdge] + 0.5d * coordinates.offsets[crossEdge]);
        // create the data matrix
        var corner = new SideMap<BorderDrawing.BorderEdge>();
        // assign into proper values
        corner[Axes.Opposite(edge)] = edges[crossEdge];
        corner[Axes.Opposite(crossEdge)] = edges[edge];
        // assign into corresponding place
        if (edge == Span.End) cells[0, 1] = new BorderCell(point, corner);
        else if (edge == Span.Before) cells[0, 0] = new BorderCell(point, corner);
        else if (edge == Span.Start) cells[1, 0] = new BorderCell(point, corner);
        else if (edge == Span.After) cells[1, 1] = new BorderCell(point, corner);
        else throw new InvalidOperationException();
      }
      // paint the table
      BorderCell.Paint(cells, Span, Canvas.Source);
    }

    /// <summary>
    /// Calculates the coordinates of the element in a document, regarding the specified stage
    /// coordinates.
    /// </summary>
    public virtual Position ComputeOrigin(
      Position parentOrigin,
      Span cursor,
      Span parentSpan) {
      // specify that the parent position could be calculated
      var result = parentOrigin; // parent coordinate by default
      // if the position of the child determines the position of parent
      if (Definition.IsInline) {
        // The child's offset is measured from the parent's start inset, so that inset is
        // subtracted.
        result += Axes.ToPoint(cursor.End, Offset + this.minimumHeight - this.Parent.Extents[parentSpan.Start]);
        var alignment = Align;
        if (alignment != null) {
          result += Axes.ToPoint(cursor.Before, alignment.Offset);
        }
      }
      if (Definition.IsFloat) {
        if (Definition.IsBlock) {
          // For IsBlock, the offset is recomputed from the cell weight before it is used below.
          Offset = CellSpec.Weight + Extents[CellSpec.Cell.Span.Before];
        }
        // IsFloat replaces the accumulated result with the owning cell's origin.
        result = CellSpec.Cell.Origin;
      }
      if (Definition.IsBlock) {
        result += Axes.ToPoint(cursor.After, Offset + minimumHeight - Parent.Extents[parentSpan.Before]);
      }
      // return the calculated position
      return result;
    }

    /// <summary>
    /// Gets or sets the data which is used by tab stages.
    /// </summary>
    public Behavior2 Behavior {
      get { return GetData<Behavior2>(DataKey.Clip, null); }
      set { SetData<Behavior2>(DataKey.Clip, value); }
    }

    /// <summary>
    /// Creates the data which is used by tab stages.
    /// </summary>
    protected virtual Behavior2 CreateTabState(LayoutState state) { throw new InvalidOperationException(); }

    /// <summary>
    /// Returns the nearest parent stage of the specified kind, or `null` if the parent was not found.
    /// </summary>
    [FieldMarker]
    public CellLayout GetParent(ElementKind kind) {
      var parent = this.Parent;
      while (parent != null && parent.Definition.Type != kind) parent = parent.Parent;
      return parent;
    }

    /// <summary>
    /// Retrieves the parent <see cref="ElementKind.Page"/> for us.
    /// </summary>
    [FieldMarker]
    protected CellLayout GetPage() { return GetParent(ElementKind.Page); }

    /// <summary>
    /// Lays out the tab stage between the specified positions and aligns the previous
    /// tab stage of the page. Returns <see cref="LayoutResult.Done"/> if there is nothing to load.
    /// </summary>
    protected virtual LayoutResult LayoutTab(LayoutState state,
      LeafPosition position,
      LeafPosition limit) {
      // whether the stage contents belongs to position
      if (position.Overlaps(limit)) {
        // retrieve the column
        var column = GetPage();
        // apply the alignment rules for previous element if needed
        if (column.Anchor != null) {
          // The previous tab on the page is aligned first. Its alignment depends on the content
          // that followed it, which is now complete.
          column.Anchor.AlignTabs(state);
        }
        // we will use this data part
        Behavior2 behavior = Behavior = CreateTabState(state);
        // The owner is the top stage at this point. AlignTabs later moves this stage's content.
        behavior.Owner = state.Kind.TopStage;
        switch (Behavior.Alignment) {
          case Alignment2.Start:
            // Start-aligned tabs advance to the stop at once. Centre and end tabs wait for
            // AlignTabs to measure the content that follows.
            state.Kind.TopStage.Content.Append(behavior.Start2 - behavior.Extent, false);
            break;
          case Alignment2.Center: case Alignment2.End:
            state.Kind.TopStage.Content.Append(0d, false);
            break;
          case Alignment2.Fill:
            state.Kind.TopStage.Content.AppendLength(behavior.Rect.min, behavior.Rect.Value, behavior.Rect.max);
            break;
        }
        position.Apply(limit);
        if (behavior.HeightMode == HeightMode.Content && (state.mode == 0)) {
          // Content-height tabs are measured in a separate, unbounded stack. The real layout is
          // not disturbed, and the result is kept in Measure.
          ContentPosition segments = new ContentPosition(this.Content2, (System.Collections.Generic.List<ContentElement>)this.Content2.Children2);
          var splitData = state.Clone(false);
          splitData.Kind = new StageStack(double.PositiveInfinity, true);
          splitData.Kind.Begin(this, this.Span.End);
          ProcessSegments(splitData, segments, null, true);
          splitData.Kind.End(this);
          splitData.Kind.Trim(0d);
          behavior.Measure = splitData.Kind;
        }
        // This stage becomes the anchor that the next tab on the same page aligns.
        column.Anchor = this;
        // construct the state
        return state.Kind.Stop ?
          // if the stop flag was specified, emit it too
          LayoutResult.Stopped | LayoutResult.Handled : LayoutResult.Done
          // otherwise, continue splitting
          | LayoutResult.Handled;
      } else return LayoutResult.Done;
    }

    /// <summary>
    /// Applies alignment rules for previous element to it.
    /// </summary>
    protected virtual void AlignTabs(
      LayoutState state) {
      // calculate indent
      double indent;
      switch (Behavior.Alignment) {
        default:
          return;
        case Alignment2.Center:
          // Centre alignment places the midpoint of the following content at Start2. For Start2
          // 120, measured content 40 and Extent 10, the indent is 120 - 20 - 5 = 95.
          indent = Behavior.Start2 - state.Kind.MeasureSpan(0d) / 2d - Behavior.Extent / 2d;
          break;
        case Alignment2.End:
          // End alignment makes the following content end at Start2.
          indent = Behavior.Start2 - state.Kind.MeasureSpan(0d);
          break;
        case Alignment2.Fill:
          return;
      }
      // we have the indent, no need in checks
      var owner = Behavior.Owner;
      owner.Content.Append(indent, false);
      var buff = owner;
      // The new size bubbles up through every resolved ancestor. At each level, the later siblings
      // are restacked after the changed one.
      while (buff.Parent != null && buff.IsResolved) {
        buff.Extent = new Range(buff.Content, buff.OwnSide != buff.Parent.OwnSide);
        buff.Extent.Prepend(buff.Get(Axes.Opposite(buff.Parent.OwnSide), false), true);
        buff.Extent.Append(buff.Get(buff.Parent.OwnSide, false), false);
        var offset = new Range(buff.Offset, false);
        offset.Append(buff.Extent, false);
        if (buff.Parent.Children.Count > 0)
          for (var i = buff.Parent.Children.IndexOf(buff) + 1; i < buff.Parent.Children.Count; i++) {
            // Each later sibling starts where the previous one ends.
            buff.Parent.Children[i].Offset = new Range(offset, false);
            offset.Append(buff.Parent.Children[i].Extent, false);
          }
        buff.Parent.Content = offset;
        buff = buff.Parent;
      }
    }

    /// <summary>
    /// Processes the current tabulation stage by its type, adjusting its width 
    /// if necessary.
    /// </summary>
    private void RenderTab(){
      // This method is valid only for Tab stages.
      if (this.Definition.Type != ElementKind.Tab)
        throw new System.InvalidOperationException();
      // Leaders are drawn only in the painting pass. On that pass, Behavior has already been set
      // by LayoutTab.
      if (style.IsFirstPass) return;
      var behavior = GetData<Behavior2>(DataKey.Clip, null);
      switch (behavior.HeightMode) {
        default: return;
        case HeightMode.Content:
          // after this
          var currPos = 0d;
          // The leader pitch is the measured content length, unless an explicit spacing overrides
          // it.
          var one = behavior.Measure.RootStage.Content[false,false].GetLength(0d);
          if (!double.IsNaN(behavior.Spacing))
            one = behavior.Spacing;
          if (!(one > 0d)) break;
          var two = 0d;
          if (behavior.Parent != null) {
            two = behavior.Parent.Origin[Span.Start] + behavior.Parent.Extents[Span.Start] - this.Origin[Span.Start] - Extents[Span.Start];
            while (currPos < two) currPos += one;
          }
          // check for remaining
          if (currPos + one - two < Extents.baseValues.GetValue(Span.End)) {
            // Chech for optimization
            if (ChildSegments.Count == 1 && ChildSegments[0].Definition.Type == ElementKind.Text && ChildSegments[0].CurrentLine.ToString().Length == 1) {
              // Use normal char
              var leaderChar = ChildSegments[0].CurrentLine.ToString()[0];
              // Create start point
              var startPoint = this.Origin + Axes.ToPoint(Span.Start, Extents[Span.Start] - (currPos - two));
              // Starting group
              var leaderText = new System.Text.StringBuilder();
              // Form chars
              while (currPos + one - two < Extents.baseValues.GetValue(Span.End)){
                // Charge data
                leaderText.Append(leaderChar);
                currPos += one;
              }
              // Create buffer
              var leaderLayout = new TextLayout();
              // Remember start point
              var startCursor = leaderLayout.Cursor;
              leaderLayout.AppendText(leaderText.ToString(), ChildSegments[0].Content2.Run);
              var endCursor = leaderLayout.Cursor;
              // Reformat document
              leaderLayout.Layout(0, false, this.Canvas.Factory.Resources.Resolver);
              // Process chars immediately
              style.Host.Source.enabled = true;
              ChildSegments[0].ResetColor();
              var glyphWidth = endCursor.FontSize * endCursor.Element.Style.Width(Span.Default) * endCursor.Scale;
              // Shift text to remainder
              TextCursor.SetCharSpacing(one-glyphWidth, startCursor, endCursor);
              // Draw text with proper position
              var drawnText = style.Host.Source.DrawText(new TextRange(startCursor, endCursor), startPoint.X, startPoint.Y, Span.Progression);
              // The drawn width is forced to a whole number of pitches, so the measured glyph
              // width does not change it.
              drawnText.Width = one * leaderText.Length;
            } else {
              // for each new child
              foreach(CellLayout c in childGrid){
                // The children start at the first grid position. Each repeat then moves them
                // forward by one pitch.
                c.Offset += currPos - two;
              }
              var oldState = Span.Create(0, Span.Axis);
              // render all the children
              while (currPos + one - two < Extents.baseValues.GetValue(Span.End)) {
                foreach (CellLayout c in childGrid) {
                  c.Process(Origin, oldState);
                  c.Offset += one;
                }
                currPos += one;
              }
            }
          }
          break;
        case HeightMode.Fixed:
          // The Fixed mode draws a single rule between two corner cells along the Before side.
          var cells = new BorderCell[1, 2];
          var edge = new BorderDrawing.BorderEdge(new Border(behavior.BorderWidth, behavior.BorderColor, behavior.BorderStyle, false), 0, Span.Before, Span, Span.Before);
          var start = this.Origin + Axes.ToPoint(Span.Start, Extents[Span.Start]);
          cells[0, 0] = new BorderCell(start, SideMap<BorderDrawing.BorderEdge>.FromStartEnd(Span, null, null, null, edge));
          var end = this.Origin + Axes.ToPoint(Span.End, Extents[Span.End]);
          cells[0, 1] = new BorderCell(end, SideMap<BorderDrawing.BorderEdge>.FromStartEnd(Span, null, null, edge, null));
          BorderCell.Paint(cells, Span, Canvas.Source);
          break;
      }
    }

    #region Table support
    /// <summary>
    /// Retrieves the data which is used by tables.
    /// </summary>
    public ParagraphInfo Paragraph {
      get {
        if (Definition.Type != ElementKind.Field)
          throw new System.InvalidOperationException();
        // The paragraph data is created on the first access and stored in PassState. This is valid
        // only for Field stages.
        return (ParagraphInfo)(PassState ?? (PassState = CreateParagraph()));
      }
    }

    /// <summary>
    /// Returns the table specific split data.
    /// </summary>
    protected virtual ParagraphInfo CreateParagraph() { return new ParagraphInfo(); }
    #endregion

    /// <summary>
    /// Lays out the child stages between the specified positions.
    /// </summary>
    public virtual LayoutResult LayoutChildren([FieldMarker] LayoutState state,
      [FieldMarker] IndexedContentPosition position,
      [Children] IndexedContentPosition limit){
      // retrieve the table data
      ParagraphInfo currTableData = this.Paragraph;
      // all of the data must remain
      currTableData.MinSpan = state.Kind.Points.Count - 1;
      // tag this stage to remember it
      state.textStyle = position.source;
      // The source buffer is stored on the stage so later passes can find it.
      SetData<TextBuffer>(DataKey.TextStyle, position.source);
      // the children stage counter
      var rows = 0;
      // load from limit to position
      if (position.Overlaps(limit)) {
        do {
          // emit one new child
          var child = Content2.Tree.BuildLayout(null, this, state, position, ElementKind.Page);
          // Each child works on a cloned state, so a failed split does not change the shared
          // state.
          var childState = state.Clone(false);
          // split it on two parts
          var result = child.ArrangeBlock(childState, position, limit);
          // if the content has changed, add the splitted part
          if ((result & LayoutResult.Handled) != 0 && (state.mode == 0)) {
            // Children are kept only in mode 0. Other modes lay out without collecting.
            ChildSegments.Add(child);
          }
          // if a row continuation is requested, and it required more rows, continue
          if ((result & LayoutResult.Stopped) != 0) {
            rows++;
            // A row break stops the loop once the header and footer row counts are exceeded, or
            // when the content is used up.
            if (currTableData.DefaultColumns + currTableData.DefaultRows - 2 < rows || (!position.Overlaps(limit)))
              return result | LayoutResult.Handled;
          }
          // if a document finish is requested, return it
          if ((result & LayoutResult.BreakLoop) != 0) {
            return result | LayoutResult.Handled;
          }
        } while (position.Overlaps(limit));
      }
      // if the loaded state is empty (no blocks found), finish
      else if (position.items.Count == 0)
        position.Apply(limit);
      // return splitting process was succeeded and all elements were loaded
      return LayoutResult.Done | LayoutResult.Handled;
    }

    /// <summary>
    /// Reassembles the table if needed.
    /// </summary>
    protected bool MarkOverflow([FieldMarker] Track track,
      [FieldMarker] LayoutState state) {
      if (Definition.Type != ElementKind.Field)
        throw new System.InvalidOperationException();
      // ensure that the stage is correct
      if (!object.ReferenceEquals(this, track.Owner))
        throw new System.ArgumentException("Wrong split stage.", "paragraphStage");
      // retrieve the table data
      var info = (ParagraphInfo)PassState;
      var first = info.MinSpan;
      var count = state.Kind.Points.Count;
      // hide non-needed rows
      for (var i = first + 1; i < count; i++) {
        // Rows among the first DefaultRows after MinSpan, and rows past count - DefaultColumns,
        // are flagged with IsSuppressed. Every other row has the flag cleared. For first 2, count 10,
        // DefaultRows 3 and DefaultColumns 2, rows 3, 4 and 9 are flagged.
        if (i < first + info.DefaultRows || i > count - info.DefaultColumns)
          state.Kind.Points[i].Sizing.IsSuppressed = true;
        else
          state.Kind.Points[i].Sizing.IsSuppressed = false;
      }
      // check whether the count of rows is still greater than the repetition
      return count - first > info.DefaultRows + info.DefaultColumns;
    }

    /// <summary>
    /// Returns the settings of table rows.
    /// </summary>
    public LayoutPass LineState { get { return (LayoutPass)this.PassState; } }
  }
}
