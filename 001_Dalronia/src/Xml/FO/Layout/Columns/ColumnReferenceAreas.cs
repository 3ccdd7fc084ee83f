/*
 * Models three reference areas of a page region and a small column descriptor. The before-float
 * and footnote areas each keep a private LayoutState and a MultiWidthChain of float entries. Each
 * constructor optionally formats a separator taken from the parent element's child whose flow-name
 * matches. LayoutContent then stacks content boxes after that separator, and Split cuts trailing
 * children off into the flow's marker state before AdjustForSplit rebases the remaining offsets.
 * The main-reference container formats successive column sets from a buffered iterator and grows
 * its after edge by their extent. When it sits in a BalancedColumnArea, it shifts by that area's
 * before-float extent.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;
	using Dalronia.Core;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
	using Dalronia.Xml.FO.Core.PageMasters;
	using Dalronia.Xml.FO.Flow.Iterators;
	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Formatting.Elements;

	/// <summary>
	/// Reference area that collects before-float content under an optional separator, using its own
	/// layout state rather than the caller's. Content is added only through LayoutContent; the
	/// AlignmentContext formatting entry points throw.
	/// </summary>
	internal class BeforeFloatArea : AreaBase, AlignmentContext
	{
		/// <summary>
		/// Cross extent of the formatted separator; it stays 0 when there is no separator or when
		/// formatting it reported clearing.
		/// </summary>
		double separatorHeight;

		Placement placement;
		BlockProperties properties;
		BoxEdges borders;
		Orientation writingMode;
		AlignmentContext  parent;
		FoElement element;
		System.Collections.ArrayList children;
		/// <summary>
		/// Private layout state built once in the constructor and threaded through every
		/// LayoutContent call, so successive boxes stack on each other.
		/// </summary>
		LayoutState  state;

		/// <summary>
		/// Copies the element and block progression from the parent and arranges an empty placement
		/// over a clone of the parent's flow range. It then builds the layout state and lays out
		/// the separator if one exists, so the state must be fully set before the separator is
		/// formatted.
		/// </summary>
		public BeforeFloatArea(AlignmentContext  parentArea, FoDocumentRenderer documentRenderer)
		{
			parent = parentArea;
			element = parentArea.Element;

			writingMode = parentArea.BlockProgression;
			properties = new BlockProperties(this, documentRenderer);

			placement = Placement.CreateEmpty();
			borders = new BoxEdges(writingMode);

			children = new System.Collections.ArrayList();
			// Cloned so arranging this area and seeding the state cannot change the parent's flow
			// range; leading and trailing get further separate clones.
			FlowBox box = parent.FlowRange.Clone();
			placement.Arrange(box, this);

			state = new LayoutState(documentRenderer);
			state.Leading = box.Clone();
			state.Trailing = box.Clone();
			state.Current = new SpaceSpecifier();
			state.Initial = new SpaceSpecifier();
			state.Working = new SpaceSpecifier();
			state.Final = new SpaceSpecifier();
			// The running float bounds start at negative infinity in all three values, and the
			// chain gets one seed entry owned by this area, so LayoutContent always finds a Last
			// item to work from.
			state.Run = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			state.Floats = new BreakChain.MultiWidthChain(double.NaN);
			state.Floats.Add(state.Run, null, this);
			// Before-float areas start pending; the footnote area starts with this flag false.
			state.IsPending = true;

			FoElement separatorContent = null;
			ImageMarker flowName;
			// Takes only the first child whose flow-name attribute reads exactly
			// "xsl-before-float-separator"; children without that attribute are skipped.
			foreach(FoElement node in element.Contents)
			{
				flowName = node[ElementNames.FlowNameAttribute] as ImageMarker;
				if(flowName != null && flowName.ToString() == "xsl-before-float-separator")
				{
					separatorContent = node;
					break;
				}
			}

			if(separatorContent != null)
			{
				AlignmentContext separator = new SeparatorArea(this,documentRenderer);
				// A clearing result leaves the constructor early, so the separator is neither kept
				// as a child nor counted in separatorHeight.
				if(separator.Format(state,separatorContent.CreateLayoutItem(state,null)).IsClearing)
				{
					separator = null;
					return;
				}
				children.Add(separator);
				separatorHeight = separator.ContentArea.CrossExtent;
			}
		}

		public double FloatHeight
		{
			get
			{
				return separatorHeight;
			}
		}

		/// <summary>
		/// The chain is stored in the state under a more general type and cast back here;
		/// AdjustForSplit reads its BaseWeight through this property.
		/// </summary>
		public BreakChain.MultiWidthChain Floats
		{
			get
			{
				return (BreakChain.MultiWidthChain)state.Floats;
			}
		}

		/// <summary>
		/// Adds one content box. A null cursor or a cursor that yields no box does nothing. The box
		/// is first formatted against a clone of the state, so a disabled result leaves the real
		/// state and children untouched. Otherwise it is laid out twice against the real chain:
		/// first with the Initial space into the previous item's MaximumLength, then with the Final
		/// space into the last item's ResolvedLength.
		/// </summary>
		public void LayoutContent(ContentCursor cursor)
		{
			if(cursor == null)
				return;
			AlignmentContext  area = cursor.CreateBox(this,state);
			if(area == null)
				return;
			LayoutState  trial = state.Clone();
			LayoutItem lastItem = state.Floats.Last;
			// Captures the last item's constraint before the trial format so it can be put back
			// before the real layout pass.
			FloatBounds savedRun = state.Floats.Last.Constraint;				
			BreakFlag result = area.Format(trial,cursor);
			if(!result.Enabled)
				return;

			AreaBase  areaBase = area as AreaBase;
			lastItem.Constraint.Restore(ref savedRun);
			areaBase.Layout(state.Initial,ref lastItem.Constraint,true,ref lastItem.MaximumLength,true,state);
			// If laying out did not append a chain item, a new one is added for this box;
			// otherwise the item it appended is tagged with this box as its source.
			if(state.Floats.Last == lastItem)
			{
				state.Floats.Add(state.Run,area,null);
			}
			else
			{
				state.Floats.Last.Source = areaBase;
			}
			// The new last item starts from the running bounds before the second layout pass
			// writes its resolved length.
			state.Floats.Last.Constraint.Restore(ref state.Run);
			areaBase.Layout(state.Final,ref state.Floats.Last.Constraint,true,ref state.Floats.Last.ResolvedLength,false,state);

			// If the box absorbs the pending space, its after-edge space is merged into Current.
			// Otherwise Current restarts as a non-conditional space at the box's offset plus
			// content cross end, carrying its after-edge space, and Initial is replaced by
			// Working.
			if(areaBase.Adjust(state.Current.IsConditional,state.Current.Value,true))
			{
				areaBase.IsDirty = true;
				state.Current.MergeLength(area.Edges.AfterEdge.Space);
			}
			else
			{
				state.IsPending = true;
				state.Current.Add = areaBase.Offset + area.ContentArea.CrossEnd;
				state.Current.IsConditional = false;
				state.Current.Value = area.Edges.AfterEdge.Space;				
				state.Initial = state.Working;
			}
			// The box is kept whichever branch ran; only a disabled trial format skips it.
			children.Add(area);
		}

		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.BeforeFloatReference;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		bool AlignmentContext.CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return borders;
			}
		}

		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return placement.FinalArea;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		Placement AlignmentContext.Placement
		{
			get
			{
				return placement;
			}
		}

		FoElement AlignmentContext.Element
		{
			get
			{
				return element;
			}
		}

		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// This area is never formatted, measured or asked for a cursor through the interface;
		/// callers must use LayoutContent instead.
		/// </summary>
		ContentCursor AlignmentContext.CreateCursor(LayoutState  state,ContentCursor cursor)
		{
			throw new System.Exception("Invalid call");
		}

		BreakFlag AlignmentContext.Format(LayoutState state, ContentCursor cursor)
		{
			throw new System.Exception("Invalid call");
		}

		/// <summary>
		/// When the children are all separators, including when there are none, the list is cleared
		/// first, so a separator is never completed or rendered on its own. Then every remaining
		/// child is completed, and the result is false if any child returns false.
		/// </summary>
		bool AlignmentContext.Complete(LayoutState state,bool force)
		{
			bool onlySeparators = true;
			foreach(AlignmentContext node in children)
			{
				if(!(node is SeparatorArea))
				{
					onlySeparators = false;
				}
			}
			if(onlySeparators)
			{
				children.Clear();
			}
			bool result = true;
			foreach(AlignmentContext node in children)
			{
				if(!node.Complete(state,force))
				{
					result = false;
				}
			}
			return result;
		}
		
		bool AlignmentContext.Width(LayoutState state, ContentCursor cursor, bool measureOnly)
		{
			throw new System.Exception("Invalid call");
		}

		void AlignmentContext.Process(AreaRenderer renderer, Point2D origin)
		{
			renderer.Render(this, origin);
		}

		void AlignmentContext.PaintBackground(BackgroundPainter painter, Point2D origin)
		{
		}

		void AlignmentContext.DrawCellBorder(BorderRenderer painter, Point2D origin)
		{
		}

		System.Collections.ICollection AlignmentContext.Children
		{
			get
			{
				return children;
			}
		}

		double AlignmentContext.FontSize
		{
			get
			{
				return element.ComputeFontSize(properties.Configuration.Fonts.FontSize);
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return element.Font2;
			}
		}

		int AlignmentContext.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Offset AlignmentContext.RelativeOffset
		{
			get
			{
				return null;
			}
		}

		FlowBox AlignmentContext.ToOuter(FlowBox box)
		{
			return box;
		}

		FlowBox AlignmentContext.ToInner(FlowBox box)
		{
			return box;
		}

		/// <summary>
		/// Moves each block child that is an AreaBase back by the chain's BaseWeight. The after
		/// edge is then set to the measured split width plus the separator height minus the before
		/// edge. For example, a width of 200 with a 10 separator and before edge 30 gives an after
		/// edge of 180.
		/// </summary>
		public void AdjustForSplit(Split split)
		{
			foreach(AlignmentContext node in children)
			{
				if(node.Behavior.IsBlock && node is AreaBase)
				{
					(node as AreaBase).Offset -= Floats.BaseWeight;
				}
			}
			placement.AfterEdge = Split.MeasureWidth((AlignmentContext)this, ref split) + separatorHeight - placement.BeforeEdge;
		}

		#region Clear
		
		public virtual double Clear
		{
			get { return 0; }
			set { }
		}

		#endregion // Clear
		#region AreaBase
		
		/// <summary>
		/// The layout hooks do nothing here; spacing for this area is handled by its own state in
		/// LayoutContent.
		/// </summary>
		void AreaBase.Layout(SpaceSpecifier space, ref FloatBounds bounds, bool isBefore, ref double value, bool isFirst, LayoutState state)
		{
		}

		void AreaBase.ApplySpace(SpaceSpecifier space, bool flag)
		{
		}

		/// <summary>
		/// Keeps the children up to and including lastArea and removes the rest. When the current
		/// flow has a content marker state, the removed elements and a cursor from nextArea are
		/// stored as its trailing content. With children [separator, A, B, C] and lastArea A, start
		/// is 2, so B and C move out. A null nextArea only clears the trailing marker.
		/// </summary>
		AreaBase AreaBase.Split(AlignmentContext lastArea, AlignmentContext nextArea, int level)
		{
			MarkerState.ContentMarkerState markers = properties.Context.CurrentFlow as MarkerState.ContentMarkerState;
			if(nextArea != null)
			{
				// If lastArea is not a child, IndexOf yields -1 and start becomes 0, so every
				// child is moved out.
				int start = children.IndexOf(lastArea)+1;
				if(markers != null)
				{
					markers.trailingContent = new System.Collections.ArrayList();
					for(int i = start; i < children.Count; i++)
					{
						markers.trailingContent.Add((children[i] as AlignmentContext).Element);
					}
					markers.trailingMarker = nextArea.CreateCursor(state,null);
				}
				children.RemoveRange(start,children.Count-start);
			}
			else if(markers !=null)
				markers.trailingMarker = null;
			// No continuation area is returned; the removed content reaches the next page only
			// through the marker state.
			return null;
		}

		void AreaBase.FillLevels(LevelTable table)
		{
		}

		double AreaBase.GetLevelHeight(double length, LevelTable table, int level)
		{
			return 0;
		}

		bool AreaBase.Adjust(bool conditional, FuzzyNumber length, bool isFirst)
		{
			return false;
		}

		/// <summary>
		/// Always reports not dirty and ignores writes; Offset below likewise always reads 0.
		/// </summary>
		bool AreaBase.IsDirty
		{
			get
			{ 
				return false; 
			}
			set 
			{ 
			}
		}

		double AreaBase.Offset
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		#endregion // AreaBase
	}

	/// <summary>
	/// Plain holder for the column boxes, the gap between them and whether they are balanced.
	/// </summary>
	internal class ColumnInfo
	{
		public FlowBox[]  Columns;
		public double ColumnGap;
		public bool IsBalanced;
	}

	/// <summary>
	/// Footnote counterpart of BeforeFloatArea with the same state setup and LayoutContent steps.
	/// It differs in the separator name, the initial pending flag, the separator height pre-added
	/// to Current, and in storing split content as leading rather than trailing marker content.
	/// </summary>
	internal class FootnoteArea : AreaBase, AlignmentContext
	{
		double separatorHeight;

		Placement placement;
		BlockProperties properties;
		BoxEdges borders;
		Orientation writingMode;
		AlignmentContext  parent;
		FoElement element;
		System.Collections.ArrayList children = new System.Collections.ArrayList();
		LayoutState  state;
		public FootnoteArea(AlignmentContext  parentArea, FoDocumentRenderer documentRenderer)
		{
			parent = parentArea;
			element = parentArea.Element;

			writingMode = parentArea.BlockProgression;
			properties = new BlockProperties(this, documentRenderer);

			placement = Placement.CreateEmpty();
			borders = new BoxEdges(writingMode);

			children = new System.Collections.ArrayList();
			FlowBox box = parent.FlowRange.Clone();
			placement.Arrange(box, this);

			state = new LayoutState(documentRenderer);
			state.Leading = box.Clone();
			state.Trailing = box.Clone();
			state.Current = new SpaceSpecifier();
			state.Initial = new SpaceSpecifier();
			state.Working = new SpaceSpecifier();
			state.Final = new SpaceSpecifier();
			state.Run = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			state.Floats = new BreakChain.MultiWidthChain(double.NaN);
			state.Floats.Add(state.Run, null, this);
			// Footnote areas start not pending, unlike the before-float area.
			state.IsPending = false;

			FoElement separatorContent = null;
			ImageMarker flowName;
			foreach(FoElement node in element.Contents)
			{
				flowName = node[ElementNames.FlowNameAttribute] as ImageMarker;
				if(flowName != null && flowName.ToString() == "xsl-footnote-separator")
				{
					separatorContent = node;
					break;
				}
			}

			if(separatorContent != null)
			{
				AlignmentContext separator = new SeparatorArea(this,documentRenderer);
				if(separator.Format(state,separatorContent.CreateLayoutItem(state, null)).IsClearing)
				{
					separator = null;
					return;
				}
				separatorHeight = separator.ContentArea.CrossExtent;
				// The separator height is added to Current before any content, so the first box
				// laid out starts below the separator.
				state.Current.Add += separatorHeight;
				children.Add(separator);
			}
		}			

		public double FloatHeight
		{
			get
			{
				return separatorHeight;
			}
		}

		public BreakChain.MultiWidthChain Floats
		{
			get
			{
				return (BreakChain.MultiWidthChain)state.Floats;
			}
		}

		/// <summary>
		/// Same steps as BeforeFloatArea.LayoutContent: a trial format on a cloned state, two
		/// layout passes against the float chain, then either merging or restarting the Current
		/// space.
		/// </summary>
		public void LayoutContent(ContentCursor cursor)
		{
			if(cursor == null)
				return;
			AlignmentContext  area = cursor.CreateBox(this,state);
			if(area == null)
				return;
			LayoutState  trial = state.Clone();
			LayoutItem lastItem = state.Floats.Last;
			FloatBounds savedRun = state.Floats.Last.Constraint;				
			BreakFlag result = area.Format(trial,cursor);
			if(!result.Enabled)
				return;

			AreaBase  areaBase = area as AreaBase;
			lastItem.Constraint.Restore(ref savedRun);
			areaBase.Layout(state.Initial,ref lastItem.Constraint,true,ref lastItem.MaximumLength,true,state);
			if(state.Floats.Last == lastItem)
			{
				state.Floats.Add(state.Run,area,null);
			}
			else
			{
				state.Floats.Last.Source = areaBase;
			}
			state.Floats.Last.Constraint.Restore(ref state.Run);
			areaBase.Layout(state.Final,ref state.Floats.Last.Constraint,true,ref state.Floats.Last.ResolvedLength,false,state);

			if(areaBase.Adjust(state.Current.IsConditional,state.Current.Value,true))
			{
				areaBase.IsDirty = true;
				state.Current.MergeLength(area.Edges.AfterEdge.Space);
			}
			else
			{
				state.IsPending = true;
				state.Current.Add = areaBase.Offset + area.ContentArea.CrossEnd;
				state.Current.IsConditional = false;
				state.Current.Value = area.Edges.AfterEdge.Space;				
				state.Initial = state.Working;
			}
			children.Add(area);			
		}

		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.FootnoteReference;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		bool AlignmentContext.CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return borders;
			}
		}

		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return placement.FinalArea;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		Placement AlignmentContext.Placement
		{
			get
			{
				return placement;
			}
		}

		FoElement AlignmentContext.Element
		{
			get
			{
				return element;
			}
		}

		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		ContentCursor AlignmentContext.CreateCursor(LayoutState  state,ContentCursor cursor)
		{
			throw new System.Exception("Invalid call");
		}

		BreakFlag AlignmentContext.Format(LayoutState state, ContentCursor cursor)
		{
			throw new System.Exception("Invalid call");
		}

		/// <summary>
		/// Drops a separator-only or empty child list, then completes each remaining child. The
		/// loop passes the field named state, not the layoutState argument.
		/// </summary>
		bool AlignmentContext.Complete(LayoutState layoutState,bool force)
		{
			bool onlySeparators = true;
			foreach(AlignmentContext node in children)
			{
				if(!(node is SeparatorArea))
				{
					onlySeparators = false;
				}
			}
			if(onlySeparators)
			{
				children.Clear();
			}
			bool result = true;
			foreach(AlignmentContext node in children)
			{
				if(!node.Complete(state,force))
				{
					result = false;
				}
			}
			return result;
		}
		
		bool AlignmentContext.Width(LayoutState state, ContentCursor cursor, bool measureOnly)
		{
			throw new System.Exception("Invalid call");
		}

		void AlignmentContext.Process(AreaRenderer renderer, Point2D origin)
		{
			renderer.Render(this, origin);
		}

		void AlignmentContext.PaintBackground(BackgroundPainter painter, Point2D origin)
		{
		}

		void AlignmentContext.DrawCellBorder(BorderRenderer painter, Point2D origin)
		{
		}

		System.Collections.ICollection AlignmentContext.Children
		{
			get
			{
				return children;
			}
		}

		double AlignmentContext.FontSize
		{
			get
			{
				return element.ComputeFontSize(properties.Configuration.Fonts.FontSize);
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return element.Font2;
			}
		}

		int AlignmentContext.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Offset AlignmentContext.RelativeOffset
		{
			get
			{
				return null;
			}
		}

		FlowBox AlignmentContext.ToOuter(FlowBox box)
		{
			return box;
		}

		FlowBox AlignmentContext.ToInner(FlowBox box)
		{
			return box;
		}

		/// <summary>
		/// Block children are moved back by BaseWeight minus the separator height; with BaseWeight
		/// 30 and a separator of 5 each moves back by 25. The before edge is shifted by the same
		/// amount, then overwritten by the measured split width minus the after edge.
		/// </summary>
		public void AdjustForSplit(Split split)
		{
			placement.BeforeEdge -= Floats.BaseWeight - separatorHeight;
			foreach(AlignmentContext node in children)
			{
				if(node.Behavior.IsBlock && node is AreaBase)
				{
					(node as AreaBase).Offset -= Floats.BaseWeight - separatorHeight;
				}
			}
			placement.BeforeEdge = Split.MeasureWidth((AlignmentContext)this, ref split) - placement.AfterEdge;
		}

		#region Clear
		
		public virtual double Clear
		{
			get { return 0; }
			set { }
		}

		#endregion // Clear
		#region AreaBase
		
		void AreaBase.Layout(SpaceSpecifier space, ref FloatBounds bounds, bool isBefore, ref double value, bool isFirst, LayoutState state)
		{
		}

		void AreaBase.ApplySpace(SpaceSpecifier space, bool flag)
		{
		}

		/// <summary>
		/// Mirrors BeforeFloatArea's Split but records the removed elements and the nextArea cursor
		/// as leading content and marker; a null nextArea only clears the leading marker.
		/// </summary>
		AreaBase AreaBase.Split(AlignmentContext lastArea, AlignmentContext nextArea, int level)
		{
			MarkerState.ContentMarkerState markers = properties.Context.CurrentFlow as MarkerState.ContentMarkerState;
			if(nextArea != null)
			{
				int start = children.IndexOf(lastArea)+1;
				if(markers != null)
				{
					markers.leadingContent = new System.Collections.ArrayList();
					for(int i = start; i < children.Count; i++)
					{
						markers.leadingContent.Add((children[i] as AlignmentContext).Element);
					}
					markers.leadingMarker = nextArea.CreateCursor(state,null);
				}
				children.RemoveRange(start,children.Count-start);
			}
			else if(markers != null)
				markers.leadingMarker = null;
			return null;
		}

		void AreaBase.FillLevels(LevelTable table)
		{
		}

		double AreaBase.GetLevelHeight(double length, LevelTable table, int level)
		{
			return 0;
		}

		bool AreaBase.Adjust(bool conditional, FuzzyNumber length, bool isFirst)
		{
			return false;
		}

		bool AreaBase.IsDirty
		{
			get
			{ 
				return false; 
			}
			set 
			{ 
			}
		}

		double AreaBase.Offset
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		#endregion // AreaBase
	}

	/// <summary>
	/// Main reference area that turns buffered flow content into stacked column sets and tracks
	/// their total extent in its placement.
	/// </summary>
	internal class LayoutContainer : AlignmentContext
	{
		FoElement mainFlow;

		Placement placement;
		BlockProperties properties;
		BoxEdges borders;
		Orientation writingMode;
		AlignmentContext  parent;
		FoElement element;
		System.Collections.ArrayList children;

		public LayoutContainer(AlignmentContext  parentArea, FoDocumentRenderer documentRenderer, FoElement flow)
		{
			parent = parentArea;
			element = parentArea.Element;
			// Stored when constructed but not read by any member of this class.
			mainFlow = flow;
			writingMode = parentArea.BlockProgression;
			properties = new BlockProperties(this,documentRenderer);

			placement = Placement.CreateEmpty();
			borders = new BoxEdges(writingMode);

			children = new System.Collections.ArrayList();
		}

		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.MainReference;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		bool AlignmentContext.CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return borders;
			}
		}

		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return placement.FinalArea;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		public Placement Placement
		{
			get
			{
				return placement;
			}
		}

		FoElement AlignmentContext.Element
		{
			get
			{
				return element;
			}
		}

		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		ContentCursor AlignmentContext.CreateCursor(LayoutState  state,ContentCursor cursor)
		{
			throw new System.Exception("Invalid call");
		}

		/// <summary>
		/// While the cursor reports IsFinished, it wraps the cursor in a column-set position,
		/// builds a column set and formats it. The placement is arranged from the state's leading
		/// box only on first use. A clearing result returns at once. If the cursor does not report
		/// IsFinished on entry, it is skipped and Completed is returned.
		/// </summary>
		public BreakFlag Format(LayoutState state, ContentCursor cursor)
		{
			if(cursor.IsFinished())
			{
				while(cursor.IsFinished())
				{
					// The cursor is cast to a buffered iterator; a cursor of any other type
					// reaches Position as null.
					ContentCursor position = new ColumnSetFormatter.Position(cursor as ContentIterator.BufferedContentIterator, state);
					ColumnSetFormatter columnSet = position.CreateBox(this, state) as ColumnSetFormatter;
					if(placement.OuterArea == null)
					{
						placement.Arrange(state.Leading.Clone(),this);
					}
					BreakFlag result = columnSet.Format(state,position);
					if(result.Enabled)
					{
						children.Add(columnSet);
						// Only enabled column sets are kept and advance Current.Add by their cross
						// extent.
						state.Current.Add += (columnSet as AlignmentContext).ContentArea.CrossExtent;
					}
					// Recomputed after every column set, kept or not: with Current.Add at 360 and
					// before edge 10 the after edge becomes 350.
					placement.AfterEdge = state.Current.Add - placement.BeforeEdge;
					if(result.IsClearing)
					{
						return result;
					}
				}
			}
			else
			{
				cursor.Skip();
			}
			return BreakFlag.Create(true,FormatResultType.Completed);
		}

		bool AlignmentContext.Complete(LayoutState state,bool force)
		{
			bool result = true;
			foreach(AlignmentContext node in children)
			{
				if(!node.Complete(state,force))
				{
					result = false;
				}
			}
			return result;
		}
		
		bool AlignmentContext.Width(LayoutState state, ContentCursor cursor, bool measureOnly)
		{
			throw new System.Exception("Invalid call");
		}

		/// <summary>
		/// When the parent is a BalancedColumnArea with before-float content, the origin moves
		/// along the writing mode's end vector by that content's cross extent, so the container is
		/// drawn past the before-float area.
		/// </summary>
		void AlignmentContext.Process(AreaRenderer renderer, Point2D origin)
		{
			BalancedColumnArea columns = parent as BalancedColumnArea;
			if(columns != null && columns.HasBeforeFloat)
			{
				origin += (columns.BeforeFloat as AlignmentContext).ContentArea.CrossExtent * writingMode.EndVector;
			}
			renderer.Render(this, origin);
		}

		void AlignmentContext.PaintBackground(BackgroundPainter painter, Point2D origin)
		{
		}

		void AlignmentContext.DrawCellBorder(BorderRenderer painter, Point2D origin)
		{
		}

		public System.Collections.ICollection Children
		{
			get
			{
				return children;
			}
		}

		double AlignmentContext.FontSize
		{
			get
			{
				return element.ComputeFontSize(properties.Configuration.Fonts.FontSize);
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return element.Font2;
			}
		}

		int AlignmentContext.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Offset AlignmentContext.RelativeOffset
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns a shifted clone and leaves the caller's box unchanged. With a before-float
		/// extent of 40, a box spanning 100 to 500 becomes 140 to 460; without one the clone keeps
		/// its bounds.
		/// </summary>
		FlowBox AlignmentContext.ToOuter(FlowBox box)
		{
			double offset = 0;
			BalancedColumnArea columns = parent as BalancedColumnArea;
			if(columns != null && columns.HasBeforeFloat)
			{
				offset += (columns.BeforeFloat as AlignmentContext).ContentArea.CrossExtent;
			}
			box = box.Clone();
			box.CrossStart += offset;
			box.CrossEnd -= offset;
			return box;
		}

		/// <summary>
		/// Reverses ToOuter on a clone: with an extent of 40, 140 to 460 widens back to 100 to 500.
		/// </summary>
		FlowBox AlignmentContext.ToInner(FlowBox box)
		{
			double offset = 0;
			BalancedColumnArea columns = parent as BalancedColumnArea;
			if(columns != null && columns.HasBeforeFloat)
			{
				offset += (columns.BeforeFloat as AlignmentContext).ContentArea.CrossExtent;
			}
			box = box.Clone();
			box.CrossStart -= offset;
			box.CrossEnd += offset;
			return box;
		}
	}
}
