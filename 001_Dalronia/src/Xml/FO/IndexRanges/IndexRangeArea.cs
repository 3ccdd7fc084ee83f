/*
 * Serves as the layout area for index-range-begin and index-range-end elements: it takes no space,
 * draws nothing and has no children. Format captures the text shaper, arranges the placement from
 * the context's leading and records an inline offset. Complete is where the real work happens. On
 * a non-executing pass, a begin element is stored in the page index group named by its index-key,
 * under its id. An end element is matched to that stored begin through its ref-id, and both are
 * handed to the group together. Missing attributes or unmatched ids produce warnings instead of
 * exceptions.
 */
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Xml;

using Dalronia.Core;

using Dalronia.Drawing;
using Dalronia.Drawing.Fonts;
using Dalronia.Unicode;

using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Info = Dalronia.Xml.FO.Flow.Iterators.Info;

namespace Dalronia.Xml.FO.IndexRanges
{	
    using Alignment = Dalronia.Xml.FO.Flow.Iterators.Alignment;
    using AreaKind = Dalronia.Xml.PropertyName;
	/// <summary>
	/// Represents the area of an index range marker.
	/// </summary>
	internal class IndexRangeArea : FormattingObject, AreaBase, AlignmentContext 
	{
		/// <summary>
		/// Enclosing context; the constructor and BlockProgression dereference it, so it must be
		/// non-null when the area is built.
		/// </summary>
		private AlignmentContext parent;
		private BlockProperties properties;
		private BoxEdges edges;
		private Placement placement;
		private FoElement element;
        /// <summary>
        /// Inline start captured by Format, and readable or replaceable through AreaBase.Offset.
        /// </summary>
        private double xBase;
		/// <summary>
		/// Shaper taken from the layout state in Format; it stays null, and Shaper returns null,
		/// until Format has run.
		/// </summary>
		private TextShaper unicode;
		
		public IndexRangeArea(AlignmentContext aParent, FoElement block, FoDocumentRenderer reader)
		{
			parent    = aParent;
			element   = block;

            // The properties object receives this area itself as its owner.
            this.properties = new BlockProperties(this, reader);

			// Edges follow the parent's block progression, which is read here only once.
			edges = new BoxEdges(parent.BlockProgression);
            // Starts empty, so ContentArea, FlowRange and ClipRange report an empty placement
            // until Format arranges it.
            this.placement = Placement.CreateEmpty();
		}

        /// <summary>
        /// Factory with the element first, unlike the constructor; the renderer argument is taken
        /// from radio.State.
        /// </summary>
        public static AlignmentContext Create(FoElement block, AlignmentContext aParent, LayoutState radio) 
		{
			return new IndexRangeArea(aParent, block, radio.State);
		}	
		
        AlignmentContext AlignmentContext.Parent
		{
			set { parent = value; }
			get { return parent;  }
		}
		
		IAreaBehavior AlignmentContext.Behavior
		{
			get { return BreakKind.Anchor; }
		}

        AreaKind AlignmentContext.Display
		{
			get { return AreaClasses.AnyArea; }
		}

		Orientation AlignmentContext.BlockProgression 
		{
			get { return parent.BlockProgression; }
		}	

		bool AlignmentContext.IsFloating
		{
			get { return false; }
		}	

		bool AlignmentContext.IsRelative
		{
			get { return false; }
		}
		
		bool AlignmentContext.IsPositioned 
		{
			// Reported as positioned, but neither floating nor relative.
			get { return true; }
		}
		
		bool AlignmentContext.CanBreak
		{
			get { return true; }
		}

        BoxEdges AlignmentContext.Edges 
		{
			get { return edges; }
		}

        FlowBox AlignmentContext.ContentArea
		{
			get { return placement.FinalArea; }
		}

        /// <summary>
        /// FlowRange and ClipRange both expose the outer area, while ContentArea exposes the final
        /// area.
        /// </summary>
        FlowBox AlignmentContext.FlowRange
		{
			get { return placement.OuterArea; }
		}

        Placement AlignmentContext.Placement 
		{
			get { return placement; }
		}
		
		FoElement AlignmentContext.Element 
		{
			get { return element; }
		}

        FlowBox AlignmentContext.ClipRange
		{
			get { return placement.OuterArea; }
		}

        BlockProperties AlignmentContext.Properties 
		{
			get { return properties; }
		}		
		
		/// <summary>
		/// Cursor creation is left to the element itself.
		/// </summary>
		ContentCursor AlignmentContext.CreateCursor(LayoutState context, ContentCursor data)
		{
            return element.CreateLayoutItem(context, data);
		}

		/// <summary>
		/// Formats in a single call: the cursor is marked consumed and the result is always
		/// Completed, so this area never requests a break.
		/// </summary>
		BreakFlag AlignmentContext.Format(LayoutState context, ContentCursor result)
		{
			(result as LayoutCursor).Consumed = true;
			
			unicode = context.Breaker;

            // Passes a clone rather than the context's own leading object to Arrange.
            this.placement.Arrange(context.Leading.Clone(), this);

            // Offset is the current Add plus the minimum of the current value; for example, Add 10
            // and Minimum 5 give xBase 15.
            this.xBase = context.Current.Add + context.Current.Value.Minimum;

			return BreakFlag.Create(true, FormatResultType.Completed);
		}

        /// <summary>
        /// Index bookkeeping runs only when execute is false, but both passes end in
        /// RegisterIndexEntries.
        /// </summary>
        bool AlignmentContext.Complete(LayoutState context, bool execute)
		{
            if (!execute)
            {
                // A begin entry needs both index-key and id. The group is fetched by the key's
                // value and the entry is stored under the id text. A repeated id keeps the first
                // entry and adds a warning.
                if (element.Name.Name == "index-range-begin")
                {
                    KeywordAttribute rid = element[XslFoSchema.IndexKeyAttribute] as KeywordAttribute;
                    ImageMarker collection = element[XslFoSchema.IdAttribute] as ImageMarker;

                    if (rid != null && collection != null)
                    {
                        Info.IndexGroup info = context.State.PageInfo[rid.Value];

                        if (!info.byName.Contains(collection.ToString()))
                            info.byName.Add(collection.ToString(), new Info.Index(context, element));
                        else context.State.Progress.Warnings.Add(
                                new Warning("Opening non-closed index range.", "FO", ErrorLocation.Create(element)));
                    }
                    else
                    {
                        // The two checks are independent, so a begin lacking both attributes
                        // yields two warnings.
                        if(collection == null)
                            context.State.Progress.Warnings.Add(
                                new Warning("Unspecified id.", "FO", ErrorLocation.Create(element)));
                        if (rid == null)
                            context.State.Progress.Warnings.Add(
                                new Warning("Unspecified index-key", "FO", ErrorLocation.Create(element)));
                    }
                }
                else if (element.Name.Name == "index-range-end")
                {
                    // An end element names its begin through ref-id rather than id.
                    ImageMarker collection = element[XslFoSchema.RefIdAttribute] as ImageMarker;                    

                    if (collection != null)
                    {
                        // The begin element is looked up in the flow object registry. If it is
                        // missing or is not an index-range-begin, nothing happens and no warning
                        // is given.
                        FoElement target = context.State.Factory.FlowObjectRegistry[collection.ToString()] as FoElement;
                        if (target != null && target.Name.Name == "index-range-begin")
                        {
                            KeywordAttribute rid = target[XslFoSchema.IndexKeyAttribute] as KeywordAttribute;
                            // A begin without an index-key is also skipped silently, because the
                            // group cannot be chosen.
                            if (rid != null)
                            {
                                Info.IndexGroup info = context.State.PageInfo[rid.Value];
                                if (info.byName.Contains(collection.ToString()))
                                {
                                    // Passes the stored begin entry, a new end entry for this
                                    // context and the ref-id attribute's local name to the group;
                                    // the stored begin stays in byName afterwards.
                                    info.Add((Info.Index)info.byName[collection.ToString()],
                                        new Info.Index(context, element), collection.Name.Name);
                                }
                                else context.State.Progress.Warnings.Add(new Warning(
                                    "Corresponding fo:index-range-begin not found.", "FO", ErrorLocation.Create(element)));
                            }                                                                                
                        }
                    }
                    else context.State.Progress.Warnings.Add(
                                new Warning("Unspecified ref-id.", "FO", ErrorLocation.Create(element)));

                }
            }

            // The helper's result becomes the result of Complete on both passes.
            return LayoutHelper.RegisterIndexEntries(this, context, execute);
		}	

		bool AlignmentContext.Width(LayoutState context, ContentCursor hints, bool pass)
		{
			// Always reports false, so this area offers no width of its own.
			return false;
		}

		/// <summary>
		/// Process, PaintBackground and DrawCellBorder are empty, so nothing is painted for this
		/// area.
		/// </summary>
		void AlignmentContext.Process(AreaRenderer canvas, Point2D origin)
		{
		}

        void AlignmentContext.PaintBackground(BackgroundPainter canvas, Point2D origin)
		{
		}
		
		void AlignmentContext.DrawCellBorder(BorderRenderer canvas, Point2D origin)
		{
		}

		System.Collections.ICollection AlignmentContext.Children
		{
			// Returns null instead of an empty collection, while ChildCount reports 0, so callers
			// must check for null.
			get { return null; }
		}
		
		double AlignmentContext.FontSize
		{
			// Font size is computed by the element from the configured default font size.
			get { return element.ComputeFontSize(properties.Configuration.Fonts.FontSize); }
		}

        IFont AlignmentContext.Font
        {
            get { return element.Font2; }
        }

        int AlignmentContext.ChildCount
        {
            get { return 0; }
        }

        Offset AlignmentContext.RelativeOffset
        {
            get { return null; }
        }

        /// <summary>
        /// ToOuter and ToInner return the box unchanged; the edges are not applied.
        /// </summary>
        FlowBox AlignmentContext.ToOuter(FlowBox box)
        {
            return box;
        }

        FlowBox AlignmentContext.ToInner(FlowBox box)
        {
            return box;
        }

        bool AlignmentContext.CanStretch
        {
            get { return false; }
        }

        TextShaper FormattingObject.Shaper
        {
            get { return this.unicode; }
        }

        /// <summary>
        /// The alignment, justification, break and decoration hooks are no-ops because the area
        /// holds no content.
        /// </summary>
        void FormattingObject.SetIndents(ScaledLength anchor, double x, double y)
        {            
        }

        void FormattingObject.Align(Alignment position, ref double value, ref double x, ref double y, 
            ref double eHeight, ref double eWidth, double cHeight, double cWidth, int depth)
        {            
        }

        void FormattingObject.Justify(ScaledLength anchor, ref double x, ref double y, int ePosition, int eLevel, double cHeight)
        {            
        }

        void FormattingObject.AddBreaks(BreakChain canvas)
        {
        }

        System.Collections.ArrayList FormattingObject.GetLines(bool aLayout)
        {
            // No lines exist, so null is returned rather than an empty list.
            return null;
        }

        void FormattingObject.ApplyDecorations(DecorationBuilder annot, double x, double y, double depth)
        {
        }        

		/// <summary>
		/// Clear always reads 0, and assignments to it are discarded.
		/// </summary>
		public virtual double Clear
		{
			get { return 0; }
			set {}
		}

        void AreaBase.Layout(SpaceSpecifier element, ref FloatBounds rect, bool pass, ref double eLimit, bool aLayout, LayoutState radio)
        {
        }
        
        void AreaBase.ApplySpace(SpaceSpecifier element, bool aLayout)
        {
        }
        
        /// <summary>
        /// Splitting yields null; with CanBreak true and a single Completed format, there is
        /// nothing to divide.
        /// </summary>
        AreaBase AreaBase.Split(AlignmentContext start, AlignmentContext end, int depth)
        {
            return null;
        }
		
        void AreaBase.FillLevels(LevelTable move)
        {
        }

        double AreaBase.GetLevelHeight(double containerBase, LevelTable move, int level)
        {
            return 0;
        }
        
        bool AreaBase.Adjust(bool b, FuzzyNumber proposed, bool pass)
        {
            // Any proposed adjustment is accepted without changing anything.
            return true;
        }

        bool AreaBase.IsDirty
		{
			// Always reports dirty, and assignments to it are ignored.
			get { return true; }
			set {}
		}
		
		/// <summary>
		/// Writing Offset replaces the value that Format computed.
		/// </summary>
		double AreaBase.Offset
		{
			get { return this.xBase; }
			set { this.xBase = value; }
		}
    }
}
