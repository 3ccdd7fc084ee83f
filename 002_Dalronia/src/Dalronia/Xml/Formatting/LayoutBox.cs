/*
 * Adapts the generic cell layout to element trees whose formatting comes from named attributes.
 * Nearly every member casts `style` to FoLayoutBuilder, reads effective attribute values through
 * its name table (Styles), and turns them into engine structures: line alignment metrics,
 * tab/leader state, float placement and clearance, table and list grids, image scaling, anchor
 * offsets, hyphenation and clip outlines. Line alignment runs in two phases. OnAlignmentApplied
 * builds and caches an Alignment in Align and merges its extents into the outer one.
 * OnAlignmentSet then places that cached alignment inside the outer line. Process registers named
 * destinations and link areas around base.Process, with different work on the first pass and on
 * later passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalronia.Xml.Formatting
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using AxisLength = Dalronia.Interval;
	using CssAttribute = Dalronia.Xml.IAttribute;
	using Layout2 = Dalronia.TextData;
    /// <summary>
    /// Класс блока форматирования.
    /// </summary>
    internal class LayoutBox : Dalronia.Formatting.Layout.CellLayout
    {
        #region Переменные
        /// <summary>
        /// Bitmask with the four low bits set (binary 1111). CreateOptions XORs it with one side
        /// flag to clear that side's bit, so a side flag of 2 gives 15 ^ 2 = 13.
        /// </summary>
        const int AllSides = 15;

        /// <summary>
        /// Frame элемента ячейка.
        /// </summary>        
        Dalronia.Formatting.Contents.TableContent.CellBorder emptyCellBorder = new Dalronia.Formatting.Contents.TableContent.CellBorder(new SingleValue<Dalronia.Formatting.Border>(Dalronia.Formatting.Border.Empty));
        #endregion
       
        #region Конструкторы
        /// <summary>
        /// Конструктор объекта Formatter.
        /// </summary>
        /// <param name="source">Элемент.</param>        
        protected internal LayoutBox(LayoutBox source): base(source)
        {
        }
        
        /// <summary>
        /// Конструктор объекта Formatter.
        /// </summary>
        /// <param name="style">Среда форматирования.</param>
        /// <param name="parent">Родительский блок форматирования.</param>
        /// <param name="content">Активный элемент.</param>
        /// <param name="xmlSource">Активный блок.</param>
        /// <param name="span">Зона форматирования.</param>
        /// <param name="state">Параметры генерации.</param>        
        protected internal LayoutBox(
            FoLayoutBuilder style, 
            Dalronia.Formatting.Layout.BaseMarginFormatter definition, LayoutBox parent, 
            Dalronia.Formatting.Contents.ContentElement content, IXmlNode xmlSource, 
            SideNames span, Dalronia.Formatting.LayoutState state
        ) : base(style, definition, parent, content, xmlSource, span, state)
        {
        }
               
        /// <summary>
        /// Clones through the copy constructor, so the copy is still a LayoutBox and keeps every
        /// override in this class instead of falling back to plain CellLayout behaviour.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout Clone()
        {
            return new LayoutBox(this);
        }
        #endregion

        /// <summary>
        /// Only container boxes can report an inverted axis, and only when their Before side equals
        /// the parent's Start or After side. Even then the answer is the MarkContainerEdges
        /// configuration flag, so with that flag off every box returns false.
        /// </summary>
        protected override bool IsInvertedAxis()
        {
            if (Definition.Kind==Dalronia.Formatting.Layout.ElementKind.Container){
                // Compares side values of this box's Span with the parent's Span; a container
                // whose Before matches neither parent side falls through to false.
                if (Span.Before==Parent.Span.Start || Span.Before==Parent.Span.After){
                    return ((FoLayoutBuilder)style).configuration.MarkContainerEdges;
                }
            }
            return false;
        }

        /// <summary>
        /// Контент, обрабатываемый блоком.
        /// </summary>        
        public Dalronia.Formatting.Contents.ContentElement NearestContent{
            // Returns this box's own Content2 when it has one; otherwise it climbs the Parent
            // chain until a box with non-null Content2 is found. Boxes without their own content
            // (for example structural wrappers) therefore report the content of their nearest
            // content-bearing ancestor. The loop expects such an ancestor to exist.
            get{
                Dalronia.Formatting.Contents.ContentElement result=Content2;
                if (result==null){
                    LayoutBox box=this;
                    do{
                        // Each step casts the parent to LayoutBox, so the whole ancestor chain is
                        // expected to consist of LayoutBox instances.
                        box=(LayoutBox)box.Parent;
                        result=box.Content2;
                    } 
                    while(result==null);                    
                }
                return result;
            }
        }
        
        /// <summary>
        /// Builds tab/leader behaviour only when the owning element has type code 421; every other
        /// box returns null. The result always fills its slot (Alignment.Fill). LeaderPattern
        /// chooses the height mode, and for pattern type 2 the rule's style, thickness and colour
        /// are also read. LeaderPatternWidth then sets the spacing, and a length interval from the
        /// element's own attributes becomes the result's Rect.
        /// </summary>
        protected override Dalronia.Formatting.Layout.CellLayout.Behavior2 CreateTabState(Dalronia.Formatting.LayoutState state)
        {
            Dalronia.Xml.Document.Elements.FoElement element = this.OwnerElement;
            if (element != null && element.TypeCode==421){
                CssAttribute attribute;
                FoLayoutBuilder builder=(FoLayoutBuilder)style;
                Dalronia.Formatting.Layout.CellLayout.Behavior2 result = new Dalronia.Formatting.Layout.CellLayout.Behavior2();
                result.Alignment=Dalronia.Formatting.Layout.CellLayout.Alignment2.Fill;
                // LeaderPattern types 3 and 4 both give content-sized height, and type 2 gives a
                // fixed-height ruled line. Any other type leaves HeightMode at the Behavior2
                // default and skips the rule settings.
                int pattern=builder.names.LeaderPattern.GetEffectiveValue(Content2).Type;
                switch(pattern){
                    case 3:
                        result.HeightMode=Dalronia.Formatting.Layout.CellLayout.HeightMode.Content;
                        break;
                    case 2:
                        result.HeightMode=Dalronia.Formatting.Layout.CellLayout.HeightMode.Fixed;
                        int ruleStyle=builder.names.RuleStyle.GetEffectiveValue(Content2).Type;
                        // Maps RuleStyle types to border styles. Type 1 gives None, and any
                        // unlisted type, including unknown values, falls back to Solid.
                        switch(ruleStyle){
                            case 3:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Dashed;
                                break;
                            case 2:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Dotted;
                                break;
                            case 5:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Double;
                                break;
                            case 6:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Groove;
                                break;
                            case 1:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.None;
                                break;
                            case 7:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Ridge;
                                break;
                            default:
                                result.BorderStyle=Dalronia.Formatting.BorderStyle.Solid;
                                break;
                        }
                        attribute=builder.names.RuleThickness.GetEffectiveValue(Content2);
                        // The thickness is resolved with null context and base, so only absolute
                        // lengths resolve here. A negative result counts as unresolved and becomes
                        // a width of 1.0; for example, −1 gives 1.0 while 0.5 is kept.
                        double thickness = ((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        if (thickness>=0.0){
                            result.BorderWidth=thickness;                            
                        } else {                            
                            result.BorderWidth=1.0;
                        }
                        // The `as` cast yields null when the effective Color value is not a
                        // ColorAttribute, and that case falls through to the default colour below.
                        Dalronia.Xml.Attributes.ColorAttribute color=builder.names.Color.GetEffectiveValue(Content2) as Dalronia.Xml.Attributes.ColorAttribute;
                        if (color!=null){
                            result.BorderColor=color.Color;
                        } else {
                            // The default border colour is an sRGB value built from a fresh
                            // three-element array, so all three components are zero.
                            result.BorderColor=new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[3]);
                        }                        
                        break;
                    case 4:
                        result.HeightMode=Dalronia.Formatting.Layout.CellLayout.HeightMode.Content;
                        break;
                }
                // Spacing comes from LeaderPatternWidth. Type 1 and a missing value give NaN, and
                // type −1 is measured as a length. Any other type throws
                // InvalidOperationException, so new value types must be added here before they can
                // reach this code.
                attribute=builder.names.LeaderPatternWidth.GetEffectiveValue(Content2);
                if (attribute != null){
                    switch(attribute.Type){
                        case 1:
                            result.Spacing=Double.NaN;
                            break;
                        case -1:
                            result.Spacing=((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(
                                Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xB00);
                            break;
                        default: 
                            throw new InvalidOperationException();
                    }
                } else {
                    result.Spacing=Double.NaN;
                }
                // Default interval: minimum 0, optimum 12 and maximum equal to the enclosing
                // page's base extent on this box's End side. The loop below overrides these from
                // the owner element's own attribute entries.
                AxisLength.PrioritizedInterval length = new AxisLength.PrioritizedInterval(0d);
                length.Minimum=0.0;
                length.Optimum=12.0;
                length.Maximum=GetParent(Dalronia.Formatting.Layout.ElementKind.Page).Extents.baseValues.ValueAt(Span.End);
                double value;
                // Codes 423, 425, 426 and 424 set all bounds, the minimum, the optimum and the
                // maximum respectively, and NaN lengths are skipped. Because the entries are
                // handled in enumeration order, a later entry overrides an earlier one. For
                // example, 423 = 20 followed by 425 = 5 leaves min 5, opt 20, max 20, but in the
                // reverse order all three end at 20.
                foreach(KeyValuePair<AttributeFactory, CssAttribute> entry in element.Attributes){
                    switch(entry.Key.Code){
                        case 423:
                            attribute = entry.Key.GetEffectiveValue(Content2, entry.Value);
                            if (attribute != null){
                                value = ((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xB00);
                                if (!Double.IsNaN(value)){
                                    // A single length pins the interval: minimum, optimum and
                                    // maximum all take the same value.
                                    length.Minimum=length.Optimum=length.Maximum=value;
                                }
                            }
                            break;
                        case 425:
                            attribute = entry.Key.GetEffectiveValue(Content2, entry.Value);
                            if (attribute != null){
                                value = ((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xB00);
                                if (!Double.IsNaN(value)){
                                    length.Minimum=value;
                                }
                            }
                            break;
                        case 426:
                            attribute = entry.Key.GetEffectiveValue(Content2, entry.Value);
                            if (attribute != null){
                                value = ((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xB00);
                                if (!Double.IsNaN(value)){
                                    length.Optimum=value;                                    
                                }
                            }
                            break;
                        case 424:
                            attribute = entry.Key.GetEffectiveValue(Content2, entry.Value);
                            if (attribute != null){
                                value = ((Dalronia.Xml.Attributes.MeasureAttribute)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xB00);
                                if (!Double.IsNaN(value)){
                                    length.Maximum=value;
                                }
                            }
                            break;
                    }
                }
                // The accumulated interval is frozen into the Rect only after every attribute has
                // been seen, so the enumeration order above decides the final bounds.
                result.Rect=length.Create();
                return result;
            }
            return null;
        }
        
        /// <summary>
        /// Debug text. A definition of type 0 prints the current line's text; any other type prints
        /// the type's own ToString value.
        /// </summary>
        public override string ToString()
        {
            if (Definition.Type==0){
                return CurrentLine.ToString();
            }
            return Definition.Type.ToString();
        }

        protected override bool IsVisible{
            get{
                // Visibility is looked up on the nearest content, so boxes without content inherit
                // their ancestor's setting. Only type 1 counts as visible, and every other value
                // hides the box.
                return NearestContent[Styles.Visibility].Type==1;
            }
        }
        
        /// <summary>
        /// Builds the clip region used when drawing. Overflow types 2 and 3 add a rectangle of the
        /// content box. A Clip value that is a list (type −5) adds a second rectangle whose sides
        /// are pushed outward by the listed lengths. The result is null when neither applies or
        /// when no source element can be found.
        /// </summary>
        protected override Dalronia.Drawing.Graphics.ClipRegion CreateOutline(PointD origin)
        {
            Dalronia.Drawing.Graphics.ClipRegion result = null;
            Dalronia.Xml.Document.Elements.FoElement element = xmlSource as Dalronia.Xml.Document.Elements.FoElement;
            // When xmlSource is not itself an FoElement, it is treated as a ContentElement and its
            // SourceNode supplies the element.
            if (element==null && xmlSource!=null){
                element=(Dalronia.Xml.Document.Elements.FoElement)((Dalronia.Formatting.Contents.ContentElement)xmlSource).SourceNode;
            }
            if (element==null){
                return null;
            }
            switch (Styles.Overflow.GetEffectiveValue(element).Type){
                case 2:
                case 3:
                    Dalronia.Drawing.Graphics.ClipPath<double> rec=new Dalronia.Drawing.Graphics.ClipPath<double>();
                    // The content extents are turned into page coordinates with side names built
                    // for this box's writing mode, so the rectangle follows the box's own
                    // orientation.
                    PageBounds bounds=Extents.ContentValues.ToRectangle(origin, SideNames.Create(0, Span.WritingMode));
                    rec.LineTo(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
                    result=new Dalronia.Drawing.Graphics.ClipRegion();
                    result.Items.Add(rec);
                    break;                    
            }
            CssAttribute clip=Styles.Clip.GetEffectiveValue(element);
            if (clip.Type==-5){
                // Clip offsets start from the content extents. Each list item is paired with a
                // side, starting at Top and advancing through SideHelper.NextClockwise after every
                // item. Items of type 1 and negative lengths change nothing but still use up their
                // side. For example, [2pt, type 1, 3pt, −1pt] adds 2pt to Top and 3pt to the side
                // two steps after Top, and nothing else.
                Vector offsets=Extents.ContentValues;                    
                Side side=Side.Top;
                foreach(CssAttribute item in ((Dalronia.Xml.Attributes.ListAttribute) clip).Items){
                    if (item.Type!=1){
                        double dx=((Dalronia.Xml.Attributes.MeasureAttribute)item).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        if (dx >=0.0){
                            offsets[side]+=dx;
                        }
                    }
                    // The side advances even for skipped items, so the position of each item in
                    // the list, not its value, decides which side it affects.
                    side=SideHelper.NextClockwise(side);
                }
                Dalronia.Drawing.Graphics.ClipPath<double> rect=new Dalronia.Drawing.Graphics.ClipPath<double>();
                PageBounds clipBounds=offsets.ToRectangle(origin, SideNames.Create(0, Span.WritingMode));
                rect.LineTo(clipBounds.Left, clipBounds.Bottom, clipBounds.Right, clipBounds.Top);
                // The overflow rectangle, when present, is kept, and the clip rectangle is added
                // after it in the same region.
                if (result==null){
                    result=new Dalronia.Drawing.Graphics.ClipRegion();
                }
                result.Items.Add(rect);
            }
            return result;
        }
        
        /// <summary>
        /// Текущий активный элемент <see cref="Dalronia.Xml.Document.Elements.FoElement"/>, обрабатываемый блоком.
        /// </summary>
        public Dalronia.Xml.Document.Elements.FoElement OwnerElement{
            // Starts at the nearest content and climbs ParentElement past content elements that
            // have no SourceNode, then returns the first source node found, cast to FoElement.
            // Generated content without its own node therefore reports the element it came from.
            // The loop expects some ancestor to have a source node.
            get{
                Dalronia.Formatting.Contents.ContentElement element=NearestContent;
                while (element.SourceNode==null){
                    element=element.ParentElement;
                }
                return (Dalronia.Xml.Document.Elements.FoElement) element.SourceNode;
            }
        }
        
        /// <summary>
        /// Shortcut to the builder's attribute name table. Every effective-value lookup in this
        /// class goes through it, which is why `style` must be a FoLayoutBuilder.
        /// </summary>
        internal FoNameTable Styles{
            get{
                return ((FoLayoutBuilder)style).names;
            }
        }        
        
        /// <summary>
        /// Returns an alignment code from 0 to 3 for a line. For the last line, when useLastAlign
        /// is set, TextAlignLast decides first. Its type 1 falls through to TextAlign with `flag`
        /// set, and that flag turns TextAlign type 4's code 3 into 0. For example, last line,
        /// TextAlignLast type 1, TextAlign type 4 gives 0; a non-last line with TextAlign type 4
        /// gives 3.
        /// </summary>
        protected override int GetSpanOffset(bool isLast, bool useLastAlign, bool isForced)
        {            
            bool flag=false;
            if (isLast){
                if (useLastAlign){
                    int alignLast=Styles.TextAlignLast.GetEffectiveValue(OwnerElement).Type;
                    // Types 6 and 7 (and TextAlign 5 and 6 below) swap between codes 0 and 2
                    // depending on Owner.IsAdjustable, so their result follows the owner's current
                    // adjustability rather than a fixed code.
                    switch(alignLast){
                        case 2:
                        case 8:
                            return 0;
                        case 3:
                            return 1;
                        case 4:
                        case 9:
                            return 2;
                        case 5:
                            return 3;
                        case 6:
                            if (!Owner.IsAdjustable){
                                return 2;
                            }
                            return 0;
                        case 7:
                            if (!Owner.IsAdjustable){
                                return 0;
                            }
                            return 2;
                        case 1:
                            flag=true;
                            break;
                    }
                }
            }
            // Reached when the line is not last, when useLastAlign is false, or when TextAlignLast
            // is type 1 or an unlisted type. Unknown TextAlign types give 0.
            switch(Styles.TextAlign.GetEffectiveValue(OwnerElement).Type){
                case 1:
                case 7:
                    return 0;
                case 2:
                    return 1;
                case 3:
                case 8:
                    return 2;
                case 4:
                    if (!flag){
                        return 3;
                    }
                    return 0;  
                case 5:
                    if (!Owner.IsAdjustable){
                        return 2;
                    }
                    return 0;  
                case 6:
                    if (!Owner.IsAdjustable){
                        return 0;
                    }
                    return 2;  
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Widens the line alignment by fractions of the font's x-height when the builder's
        /// altitude or depth factor is positive and the line has a font. The x-height is the font's
        /// ratio times the parent content's Width. For example, ratio 0.5 and width 10 give 5; a
        /// depthFactor of 0.2 then adds 1.0 to Above, MaxAbove and LineAbove. altitudeFactor
        /// likewise adds to the three Below values.
        /// </summary>
        protected override void OnAlignmentChanged(Dalronia.Formatting.Alignment alignment)
        {
            FoLayoutBuilder builder=(FoLayoutBuilder)style;
            // Parent.Content2 supplies the width, so this runs only on boxes whose parent carries
            // content.
            if (builder.altitudeFactor+builder.depthFactor>0 && alignment.LineMetrics.Font!=null){
                double xHeight=builder.GetXHeightRatio(alignment.LineMetrics.Font) * Parent.Content2.Width;
                if (builder.depthFactor > 0) {
                    alignment.Above+=builder.depthFactor * xHeight;
                    alignment.MaxAbove+=builder.depthFactor * xHeight;
                    alignment.LineAbove+=builder.depthFactor * xHeight;
                }
                if (builder.altitudeFactor > 0) {
                    alignment.Below+=builder.altitudeFactor * xHeight;
                    alignment.MaxBelow+=builder.altitudeFactor * xHeight;
                    alignment.LineBelow+=builder.altitudeFactor * xHeight;
                }
            }
        }
        
        /// <summary>
        /// Splits leftover spacing equally on two sides. Each of Min, Mode and Max becomes half of
        /// (value − used), floored at 0. For example, 14/16/18 with used = 12 gives 1/2/3, and used
        /// = 20 gives 0/0/0. Rank and negation are copied unchanged. The builder comes from
        /// style.Options, and every field is set before Create.
        /// </summary>
        protected override Layout2.SimpleFuzzy ScaleCentered(Layout2.SimpleFuzzy spacing, double used)
        {
            Layout2.SimpleFuzzy.SimpleBuilder builder=style.Options;
            builder.Data.UpdateLow(Math.Max((spacing.Data.Min-used)/2.0, 0.0), 1);
            builder.Data.UpdateMode(Math.Max((spacing.Data.Mode-used)/2.0, 0.0), 1);
            builder.Data.UpdateHigh(Math.Max((spacing.Data.Max-used)/2.0, 0.0), 1);
            builder.Data.UpdateRank(spacing.Data.Rank, 1);
            builder.UpdateNegated(spacing.IsNegated, 1);
            return builder.Create();
        }
        
        /// <summary>
        /// Same as ScaleCentered but keeps the whole leftover rather than half: 14/16/18 with used
        /// = 12 gives 2/4/6, and any component where used exceeds the value becomes 0.
        /// </summary>
        protected override Layout2.SimpleFuzzy ScaleFull(Layout2.SimpleFuzzy spacing, double used)
        {
            Layout2.SimpleFuzzy.SimpleBuilder builder=style.Options;
            builder.Data.UpdateLow(Math.Max((spacing.Data.Min-used), 0.0), 1);
            builder.Data.UpdateMode(Math.Max((spacing.Data.Mode-used), 0.0), 1);
            builder.Data.UpdateHigh(Math.Max((spacing.Data.Max-used), 0.0), 1);
            builder.Data.UpdateRank(spacing.Data.Rank, 1);
            builder.UpdateNegated(spacing.IsNegated, 1);
            return builder.Create();
        }        
        
        /// <summary>
        /// Builds the starting alignment for a line from the nearest content's font. The glyph
        /// metrics depend on the content style kind and the inline direction of this box's writing
        /// mode. Ascent and descent come from the builder and seed all three Above and all three
        /// Below fields alike. The line stacking strategy and half-leading placement are then
        /// chosen, and the baseline is set from the line metrics.
        /// </summary>
        protected internal override Dalronia.Formatting.Alignment CreateAlignment(Dalronia.Text.TextBuffer buffer)
        {
            Dalronia.Formatting.Alignment alignment = new Dalronia.Formatting.Alignment();
            Dalronia.Formatting.Contents.ContentElement content = this.NearestContent;            
            // The builder here is reached through content.Tree rather than through `style`, and
            // its name table supplies the two strategy attributes read below.
            FoLayoutBuilder builder = (FoLayoutBuilder)content.Tree;
            Dalronia.Fonts.Font font = content.FindFont(buffer);
            SideNames names = SideNames.Create(0, Span.WritingMode);
            alignment.GlyphMetrics = font.Hints.GetMetrics(content.Style.Kind, names.InlineDirection);
            alignment.LineMetrics=new Dalronia.Formatting.LineMetrics(alignment.GlyphMetrics, content.Width, names, font);
            alignment.MaxAbove =alignment.LineAbove =alignment.Above = builder.ResolveAscent(content, font, content.Width);
            alignment.MaxBelow =alignment.LineBelow =alignment.Below = builder.ResolveDescent(content, font, content.Width);
            alignment.LineSpacing = content.Run.LineSpacing;
            // LineStackingStrategy type 1 gives LineHeight stacking with centred half-leading.
            // Type 3 gives FontHeight, and every other value gives MaxHeight. Those two take their
            // half-leading side from the HalfLeadingPlacement configuration string.
            switch(content[builder.names.LineStackingStrategy].Type){
                case 1:
                    alignment.Stacking=Dalronia.Formatting.ContentAlignment2.LineHeight;
                    alignment.HalfLeading=Dalronia.Formatting.ContentKind.Centered;
                    break;
                case 3:                        
                    alignment.Stacking=Dalronia.Formatting.ContentAlignment2.FontHeight;
                    // The string switch is an exact, case-sensitive match: only "before" and
                    // "after" are recognised, and anything else, including null, selects Default.
                    switch(((FoLayoutBuilder)style).configuration.HalfLeadingPlacement){
                        case "before":
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.Before;
                            break;
                        case "after":
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.After;
                            break;
                        default:
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.Default;
                            break;
                    }                        
                    break;
                default:
                    alignment.Stacking=Dalronia.Formatting.ContentAlignment2.MaxHeight;
                    switch(((FoLayoutBuilder)style).configuration.HalfLeadingPlacement){
                        case "before":
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.Before;
                            break;
                        case "after":
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.After;
                            break;
                        default:
                            alignment.HalfLeading=Dalronia.Formatting.ContentKind.Default;
                            break;
                    }                        
                    break;
            }
            // Only LineHeightShiftAdjustment type 1 makes baseline shifts count toward line
            // height; every other value disregards them.
            switch(content[builder.names.LineHeightShiftAdjustment].Type){
                case 1:
                    alignment.ShiftMode=Dalronia.Formatting.ContentDirection.Consider;
                    break;
                default:
                    alignment.ShiftMode=Dalronia.Formatting.ContentDirection.Disregard;
                    break;
            }
            // Baseline and BaselineShift both start as the negated Baseline entry of the line
            // metrics. OnAlignmentApplied later adds the shift to the outer baseline.
            alignment.Baseline =alignment.BaselineShift=-alignment.LineMetrics[Dalronia.Fonts.FontLocale.Baseline];
            return alignment;
        }                
        
        protected override Dalronia.Formatting.Layout.CellLayout.ParagraphInfo CreateParagraph()
        {
            // Paragraph defaults come from the nearest content: Widows fills DefaultRows and
            // Orphans fills DefaultColumns. Both effective values must be IntegerValue instances
            // because of the casts.
            return new Dalronia.Formatting.Layout.CellLayout.ParagraphInfo(){
                DefaultRows=((Dalronia.Xml.Attributes.IntegerValue)NearestContent[Styles.Widows]).Value,
                DefaultColumns=((Dalronia.Xml.Attributes.IntegerValue)NearestContent[Styles.Orphans]).Value
            };
        }
        
        public override void OnAlignmentApplied(Dalronia.Formatting.Alignment outer, Dalronia.Text.TextBuffer buffer)
        {
            // Computes alignment only once per box: if Align is already set, the method returns at
            // once. Align is assigned before the children are visited, so the matching
            // OnAlignmentSet can find it. Text boxes never assign Align, which makes
            // OnAlignmentSet a no-op for them.
            Dalronia.Formatting.Alignment output=Align;
            if (output != null){
                return;
            }
            FoLayoutBuilder builder = (FoLayoutBuilder)style;
            switch(Definition.Type){
                // Containers use their own base extents on the parent's After and Before sides as
                // line below/above. edgeOffset is that After extent minus the child edge. For
                // example, an extent of 30 and a child edge of 24 give 6, which is passed to
                // Apply.
                case Dalronia.Formatting.Layout.ElementKind.Container:
                    Align = output = Dalronia.Formatting.Alignment.ForContainer(this, outer, builder.Document3.Direction, buffer);
                    double edgeOffset = Extents.BaseValues[Parent.Span.After] - GetChildEdge(Parent.Span.After);                        
                    output.LineBelow = output.MaxBelow = Extents.BaseValues[Parent.Span.After];
                    output.LineAbove = output.MaxAbove = Extents.BaseValues[Parent.Span.Before];
                    Dalronia.Formatting.Alignment.Apply(this, Content2, output, outer, output.LineBelow, output.LineAbove, edgeOffset, true, builder.Document3.Direction);
                    outer.Include(output, output.LineBelow, output.LineAbove);                                                
                    break;
                // Images work like containers, but each side is raised by x-height times the
                // builder factor. For example, ratio 0.5 and width 10 give an x-height of 5, and
                // an altitudeFactor of 0.2 adds 1.0 to LineBelow.
                case Dalronia.Formatting.Layout.ElementKind.Image:
                    Align = output = Dalronia.Formatting.Alignment.ForImage(this, outer, builder.Document3.Direction, buffer);
                    double xHeight=builder.GetXHeightRatio(Content2.FindFont(buffer))*Content2.Width;                        
                    output.LineBelow = output.MaxBelow = Extents.BaseValues[Parent.Span.After]+xHeight*builder.altitudeFactor;
                    output.LineAbove = output.MaxAbove = Extents.BaseValues[Parent.Span.Before]+xHeight*builder.depthFactor;
                    Dalronia.Formatting.Alignment.Apply(this, Content2, output, outer, output.LineBelow, output.LineAbove, double.NaN, true, builder.Document3.Direction);
                    outer.Include(output, output.LineBelow, output.LineAbove);                                                
                    break;
                case Dalronia.Formatting.Layout.ElementKind.Row:
                case Dalronia.Formatting.Layout.ElementKind.Tab:
                    // Rows and tabs get their own line spacing when their run's spacing differs
                    // from the outer one, or when bit 4096 of the source node's Depth is set.
                    // Otherwise they keep what ForRow produced.
                    Align = output = Dalronia.Formatting.Alignment.ForRow(this, outer, builder.Document3.Direction, buffer);
                    double lineHeight = double.NaN;
                    if (Content2.SourceNode != null){
                        if (!Content2.Run.LineSpacing.Equals(outer.LineSpacing) || (Content2.SourceNode.Depth & 4096) != 0){
                            // The spacing length is replaced by the After-axis optimum when that
                            // is a number, then clamped into [Minimum, Maximum]. For example,
                            // length 14, no optimum, min 0 and max 12 give 12. The value is stored
                            // with rank int.MaxValue.
                            lineHeight=Content2.Run.LineSpacing.Data.GetLength(0.0);
                            if (!Double.IsNaN(AxisValues[Span.After].Optimum)){
                                lineHeight=AxisValues[Span.After].Optimum;
                            }
                            if (lineHeight<AxisValues[Span.After].Minimum){
                                lineHeight=AxisValues[Span.After].Minimum;
                            }
                            if (lineHeight>AxisValues[Span.After].Maximum){
                                lineHeight=AxisValues[Span.After].Maximum;
                            }
                            output.LineSpacing = (Layout2.SimpleFuzzy)Layout2.Create(lineHeight, int.MaxValue, false);
                        }
                    }
                    // The order matters. Children first contribute to `output`, Complete then
                    // finalises it, and only after that are children placed through
                    // OnAlignmentSet. Placing a child before Complete would use unfinished totals.
                    foreach(Dalronia.Formatting.Layout.CellLayout child in ChildSegments){
                        child.OnAlignmentApplied(output, buffer);
                    }
                    output.Complete();
                    foreach(Dalronia.Formatting.Layout.CellLayout child in ChildSegments){
                        child.OnAlignmentSet(output, buffer);
                    }
                    // The row's own alignment is applied to the outer one with NaN edge offset and
                    // false as the flag, unlike the container and image cases.
                    Dalronia.Formatting.Alignment.Apply(this, Content2, output, outer, output.LineBelow, output.LineAbove, double.NaN, false, builder.Document3.Direction);
                    outer.Include(output, output.LineBelow, output.LineAbove);
                    break;                    
                case Dalronia.Formatting.Layout.ElementKind.Text:
                    // Text boxes scan the renderable elements of the current line through a
                    // filtered cursor (filter value 66). They keep the largest descent ratio ×
                    // scale and ascent ratio × scale. Ratios are refetched only when the font
                    // object changes, and the maxima are updated when the font or the scale
                    // changes.
                    double depth = Double.NegativeInfinity, height=Double.NegativeInfinity;
                    Dalronia.Text.TextCursor cursor = CurrentLine.Cursor;
                    Dalronia.Text.FilteredCursor wordEnumerator=new Dalronia.Text.FilteredCursor(CurrentLine.Source);
                    double depthRatio = 0.0, heightRatio = 0.0;
                    Dalronia.Fonts.Font font = null;
                    double scale = 0.0;
                    while(wordEnumerator.MoveNext(cursor, 66)){
                        Dalronia.Text.TextBuffer.TextElement wordFragment=wordEnumerator.Current;
                        if (wordFragment.IsRenderable){
                            if (
                                !Object.ReferenceEquals(font, wordFragment.Style.Font) || scale!=wordEnumerator.Scale
                            ){
                                scale=wordEnumerator.Scale;
                                if (!Object.ReferenceEquals(font, wordFragment.Style.Font)){
                                    font = wordFragment.Style.Font;
                                    depthRatio = builder.GetDescentRatio(font);
                                    heightRatio = builder.GetAscentRatio(font);
                                }
                                depth=Math.Max(depth, depthRatio*scale);
                                height=Math.Max(height, heightRatio*scale);
                            }
                        }
                    }
                    // A line with no renderable element leaves both values at negative infinity;
                    // they are turned into 0 so the outer alignment and extents receive finite
                    // numbers.
                    if (Double.IsNegativeInfinity(depth)){
                        depth=0.0;
                    }
                    if (Double.IsNegativeInfinity(height)){
                        height=0.0;
                    }
                    // The depth maximum feeds Above and MaxAbove and the height maximum feeds
                    // Below and MaxBelow, each only if larger than the outer value. The same pair
                    // becomes this box's After and Before extents.
                    outer.Above=Math.Max(depth, outer.Above);
                    outer.Below=Math.Max(height, outer.Below);
                    outer.MaxBelow=Math.Max(height, outer.MaxBelow);
                    outer.MaxAbove=Math.Max(depth, outer.MaxAbove);
                    Extents[Span.After]=height;
                    Extents[Span.Before]=depth;
                    outer.Include(height, depth);
                    break;
            }
            // For every kind except Text, `output` is non-null here, and its baseline is the outer
            // baseline plus its own shift. Kinds not handled by the switch leave `output` null and
            // change nothing.
            if (output!=null){
                output.Baseline = outer.Baseline+output.BaselineShift;
            }
        }
        
        public override Dalronia.Formatting.BorderOptions GetBorder()
        {
            // Starts from the base border options. When ScoreSpaces on the nearest content has
            // type 1, the top join, bottom suppression and left join flags are cleared. A null
            // result from the base passes through unchanged.
            Dalronia.Formatting.BorderOptions mode = base.GetBorder();
            if (mode!=null){
                switch(Styles.ScoreSpaces.GetEffectiveValue(NearestContent).Type){
                    case 1:
                        mode.TopJoins = false;
                        mode.SuppressBottom = false;
                        mode.LeftJoins = false;
                        break;
                }
            }
            return mode;
        }
        
        public override void OnAlignmentSet(Dalronia.Formatting.Alignment outer, Dalronia.Text.TextBuffer buffer)
        {
            // Places an alignment computed earlier by OnAlignmentApplied; boxes with no cached
            // Align, including text boxes, return at once.
            Dalronia.Formatting.Alignment output=Align;
            if (output==null){
                return;
            }
            double shift, lineHeight, available, extra, remaining;
            switch(Definition.Type){
                case Dalronia.Formatting.Layout.ElementKind.Image:
                case Dalronia.Formatting.Layout.ElementKind.Container:
                    // Images and containers are attached to the outer alignment, then placed.
                    // Under FontHeight stacking they are placed by their maximum extents. Under
                    // LineHeight stacking each side also gets the centred share of spare line
                    // spacing; for example, a spacing mode of 16 with 12 used gives 2 extra per
                    // side. Other stacking modes only attach.
                    output.Attach(outer);
                    switch(outer.Stacking){
                        case Dalronia.Formatting.ContentAlignment2.FontHeight:
                            outer.Place(output, output.MaxBelow, output.MaxAbove);
                            break;
                        case Dalronia.Formatting.ContentAlignment2.LineHeight:
                            shift=ScaleCentered(output.LineSpacing, output.MaxBelow+output.MaxAbove).Data.Mode;
                            outer.Place(output, output.MaxBelow+shift, output.MaxAbove+shift);
                            break;
                    }
                    break;
                case Dalronia.Formatting.Layout.ElementKind.Row:
                case Dalronia.Formatting.Layout.ElementKind.Tab:
                    // Children are placed before this row attaches to the outer alignment, so the
                    // row's totals include them.
                    foreach(LayoutBox child in ChildSegments){
                        child.OnAlignmentSet(output, buffer);
                    }
                    output.Attach(outer);
                    // A row with no content still has negative-infinity sums; all four line values
                    // are reset to 0 so the extents below stay finite.
                    if (Double.IsNegativeInfinity(output.LineBelow+output.LineAbove)){
                        output.LineBelow=output.LineAbove=output.MaxAbove=output.MaxBelow=0;
                    }
                    // This is reference identity, not value equality. Only a LineSpacing object
                    // different from the outer one triggers the own-line-height branch.
                    if (!Object.ReferenceEquals(output.LineSpacing, outer.LineSpacing)){
                        lineHeight=output.LineSpacing.Data.GetLength(0.0);
                        Extents[Span.After]=output.LineBelow;
                        Extents[Span.Before]=output.LineAbove;
                        // When the row's line height exceeds the base value on the After side, the
                        // difference is spread over the room the outer line has beyond this row,
                        // in proportion to each side's room. For example, lineHeight 14, base 10,
                        // room below 2 and above 6 give available 8; since 14 ≤ 18, extra 4 adds 1
                        // to After and 3 to Before. If the difference exceeds the room, each side
                        // takes the larger of the row and outer values.
                        if (lineHeight>Extents.baseValues.ValueAt(Span.After)){
                            available=Math.Max(outer.LineBelow-output.LineBelow, 0.0)+Math.Max(outer.LineAbove-output.LineAbove, 0.0);
                            if (available>0.0){
                                if (lineHeight<=Extents.baseValues.ValueAt(Span.After)+available){
                                    extra=lineHeight-Extents.baseValues.ValueAt(Span.After);
                                    Extents[Span.After]+=extra*Math.Max(outer.LineBelow-output.LineBelow, 0.0)/available;
                                    Extents[Span.Before]+=extra*Math.Max(outer.LineAbove-output.LineAbove, 0.0)/available;
                                } else {
                                    Extents[Span.After]=Math.Max(output.LineBelow, outer.LineBelow);
                                    Extents[Span.Before]=Math.Max(output.LineAbove, outer.LineAbove);
                                }
                            }
                        }
                        // Any height still missing after distribution is added to both the After
                        // and the Before extents.
                        remaining=lineHeight-Extents.baseValues.ValueAt(Span.After);
                        if (remaining > 0.0){
                            Extents[Span.After]+=remaining;
                            Extents[Span.Before]+=remaining;
                        }                        
                    } else {
                        Extents[Span.After]=output.LineBelow;
                        Extents[Span.Before]=output.LineAbove;
                    }
                    // FontHeight stacking places the row by its current extents, while LineHeight
                    // stacking uses the base extent values; other stacking modes leave the row
                    // attached but not placed.
                    switch(outer.Stacking){
                        case Dalronia.Formatting.ContentAlignment2.FontHeight:
                            outer.Place(output, Extents[Span.After], Extents[Span.Before]);
                            break;
                        case Dalronia.Formatting.ContentAlignment2.LineHeight:
                            outer.Place(output, Extents.BaseValues[Span.After], Extents.BaseValues[Span.Before]);
                            break;
                    }
                    break;       
                case Dalronia.Formatting.Layout.ElementKind.Inline:
                    // Inline boxes only join the outer alignment and are not placed or resized
                    // here.
                    output.Attach(outer);
                    break;
            }
        }

        protected override bool AllowsBreak()
        {
            // Breaks are allowed only while the builder reports its layout as not dirty.
            return !((FoLayoutBuilder)style).IsLayoutDirty;
        }

        protected override double GetIndent(Dalronia.Formatting.LayoutState state)
        {
            // No indent for boxes without content, for states without a margin owner, and for page
            // boxes.
            if (Content2==null || state.Kind.Margins==null || Definition.Kind==Dalronia.Formatting.Layout.ElementKind.Page){
                return 0.0;
            }
            double res=0.0;
            // Clearance is computed against the floats among the margin owner's children. Each
            // float is tested by this box's Clear type. For blocking floats, the indent is how far
            // the float's offset on the container's Before side lies beyond the current position.
            // The largest such value wins, and because `res` starts at 0 the result is never
            // negative.
            Dalronia.Formatting.Layout.CellLayout container=state.Kind.Margins.owner as Dalronia.Formatting.Layout.CellLayout;
            if (container.Children!=null){
                int clear=Styles.Clear.GetEffectiveValue(Content2).Type;
                bool blocks;
                Dalronia.Formatting.Layout.CellLayout line;
                foreach(Dalronia.Formatting.Layout.CellLayout child in container.Children){
                    if (child.Definition.IsFloat){
                        // Clear type 7 blocks on every float. Types 3, 1, 2 and 4 block only
                        // floats whose Lines mask contains this box's Right, End, Start or Left
                        // side respectively. Other types do not block.
                        switch(clear){
                            case 7:
                                blocks=true;
                                break;
                            case 3:
                                blocks=((int)child.CellSpec.Lines & (int)Span.Right)!=0;
                                break;
                            case 1:
                                blocks=((int)child.CellSpec.Lines & (int)Span.End)!=0;
                                break;
                            case 2:
                                blocks=((int)child.CellSpec.Lines & (int)Span.Start)!=0;
                                break;
                            case 4:
                                blocks=((int)child.CellSpec.Lines & (int)Span.Left)!=0;
                                break;
                            case 5:
                                // Types 5 and 6 use the enclosing line's direction when it shares
                                // an axis with the container's End. The line's IsAdjustable flag
                                // swaps Start and End, and on a different axis every float blocks.
                                line=GetParent(Dalronia.Formatting.Layout.ElementKind.Line);
                                if (SideHelper.IsSameAxis(container.Span.End, line.Span.End)){
                                    blocks=((int)child.CellSpec.Lines & (int)(line.IsAdjustable ? line.Span.Start : line.Span.End))!=0;
                                } else {
                                    blocks=true;
                                }
                                break;
                            case 6:
                                line=GetParent(Dalronia.Formatting.Layout.ElementKind.Line);
                                if (SideHelper.IsSameAxis(container.Span.End, line.Span.End)){
                                    blocks=((int)child.CellSpec.Lines & (int)(line.IsAdjustable ? line.Span.End : line.Span.Start))!=0;
                                } else {
                                    blocks=true;
                                }
                                break;
                            default:
                                blocks=false;
                                break;
                        }
                        if (blocks){
                            // Example: a blocking float at offset 40 with the current position at
                            // 25 requires an indent of 15; a float at 20 adds nothing, because 20
                            // − 25 is below the running maximum.
                            res=Math.Max(res, child.CellSpec.Offset[container.Span.Before] - state.Kind.GetPosition(0.0));
                        }
                    }
                }
            }
            return res;
        }

        protected override Dalronia.Formatting.Layout.CellLayout.CellPlacement CreateOptions(Dalronia.Formatting.LayoutState state)
        {
            // Float placement is attached to the nearest ancestor of Container or Block kind. A
            // box without one throws InvalidOperationException, so this must only be called inside
            // such an ancestor.
            Dalronia.Formatting.Layout.CellLayout.CellPlacement placement=new Dalronia.Formatting.Layout.CellLayout.CellPlacement();
            Dalronia.Formatting.Layout.CellLayout container=Parent;
            while(container!=null && container.Definition.Kind!=Dalronia.Formatting.Layout.ElementKind.Container && container.Definition.Kind!=Dalronia.Formatting.Layout.ElementKind.Block){
                container=container.Parent;
            }
            if (container==null){
                throw new InvalidOperationException();
            }
            placement.Cell=container;
            Dalronia.Formatting.Layout.CellLayout line;
            // The float side is stored as a Lines mask of all sides except the one being floated
            // to. Float types 2 and 4 clear the container's Start, and types 3 and 5 clear its
            // End. Types 6 and 7 follow the enclosing line's Start or End, flipped by
            // IsAdjustable, when the line shares the container's axis; otherwise they fall back to
            // the container's Start or End. Any other type throws, so callers must pass floating
            // boxes only.
            switch(Styles.Float.GetEffectiveValue(Content2).Type){
                case 2:
                case 4:
                    placement.Lines=(AlignmentFlags)(AllSides ^ (int)container.Span.Start);
                    break;
                case 3:
                case 5:
                    placement.Lines=(AlignmentFlags)(AllSides ^ (int)container.Span.End);
                    break;
                case 6:
                    line=GetParent(Dalronia.Formatting.Layout.ElementKind.Line);
                    if (SideHelper.IsSameAxis(line.Span.Start, container.Span.Start)){
                        placement.Lines=(AlignmentFlags)(AllSides ^ (int)(line.IsAdjustable ? line.Span.Start : line.Span.End));
                    } else {
                        placement.Lines=(AlignmentFlags)(AllSides ^ (int)container.Span.Start);
                    }
                    break;
                case 7:
                    line=GetParent(Dalronia.Formatting.Layout.ElementKind.Line);
                    if (SideHelper.IsSameAxis(line.Span.Start, container.Span.Start)){
                        placement.Lines=(AlignmentFlags)(AllSides ^ (int)(line.IsAdjustable ? line.Span.End : line.Span.Start));
                    } else {
                        placement.Lines=(AlignmentFlags)(AllSides ^ (int)container.Span.End);
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
            return placement;
        }

        public override void AdjustMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            // AdjustMode, ValidateMode and FinalizeMode each merge one family of keep/break
            // attributes into the same constraint through UpdateColumnMetrics: keep-together here,
            // break-after with keep-with-next, and break-before with keep-with-previous.
            FoNameTable env;
            if (Content2 != null && Content2.SourceNode != null)
            {
                // Source elements with name codes 587, 588, 589 or 686 make the Secondary and
                // Tertiary limits infinite before the keep-together values are merged.
                switch (Content2.SourceNode.Name.Code)
                {
                    case 587:
                    case 588:
                    case 589:
                    case 686:
                        constraint.Secondary = float.PositiveInfinity;
                        constraint.Tertiary = float.PositiveInfinity;
                        break;
                }
            }
            if (Content2 != null)
            {
                env = Styles;
                Dalronia.Xml.Layout.Attributes.ColumnWidths.UpdateColumnMetrics(Content2, null, env.KeepTogether, 
                    env.KeepTogetherWithinLine, env.KeepTogetherWithinPage, env.KeepTogetherWithinColumn, ref constraint);
                // For atomic definitions the constraint is suppressed exactly when the content's
                // run cannot be split, and it is reset to false when it can.
                if (Definition.IsAtomic){                    
                    constraint.IsSuppressed = !Content2.Run.IsSplittable;
                }
            }
        }

        public override void Process(PointD origin, SideNames names)
        {
            // The Id attribute's text names this box for destination lookups; a missing or empty
            // Id skips all name handling.
            string name = null;
            if (Content2 != null)
            {
                CssAttribute value = Styles.Id.GetEffectiveValue(Content2);
                if (value != null)
                {
                    name = value.ToString();
                }
            }
            // On the first pass, PagesByName keeps the first page on which a name appears, because
            // of the ContainsKey guard, while StylesByName is overwritten each time. For example,
            // a name seen on pages 3 and 5 ends with 3 and 5 respectively.
            if (!String.IsNullOrEmpty(name) && style.IsFirstPass)
            {
                if (!style.PagesByName.ContainsKey(name))
                    style.PagesByName.Add(name, style.CurrentPage);
                style.StylesByName[name] = style.CurrentPage;                
            }
            // Base processing runs between the two name steps, so later-pass destinations use the
            // box's extents and origin as they are after base.Process.
            base.Process(origin, names);
            // On later passes, when the drawing surface is a Page, the named destination points at
            // this box's base extents transformed by the page's current matrix.
            if (!String.IsNullOrEmpty(name) && !style.IsFirstPass)
            {
                Dalronia.Publisher.Rendering.Page page = style.Host.Surface as Dalronia.Publisher.Rendering.Page;
                if (page != null)
                {
                    style.Host.Document.Destinations[name, style]
                        .SetTarget(page, page.State.Matrix.Transform(
                                Extents.BaseValues.ToRectangle(Origin, names)).Bounds);
                }
            }
            // On later passes, content whose source name code is 58 adds a clickable area over its
            // base extents. An external destination takes precedence over an internal one, and
            // with neither the area is still added with a null link.
            if (!style.IsFirstPass && Content2 != null && Content2.SourceNode != null &&
                Content2.SourceNode.Name.Code == 58)                
            {
                Dalronia.Publisher.Rendering.Page page = style.Host.Surface as Dalronia.Publisher.Rendering.Page;
                if (page != null)
                {
                    Dalronia.Drawing.Layout.IStyled link = null;
                    CssAttribute destination = Styles.ExternalDestination.GetEffectiveValue(Content2);
                    if (destination != null)
                    {
                        link =
                            style.Host.Document.Links.CreateExternalLink(destination.ToString(), null, true, style);
                    }
                    else if ((destination = Styles.InternalDestination.GetEffectiveValue(Content2)) != null)
                    {
                        link =
                            style.Host.Document.Links.CreateInternalLink(destination.ToString(), (Dalronia.Publisher.Layout.PageBuilder)style);
                    }
                    Dalronia.Drawing.Layout.PlacedElement area = 
                        new Dalronia.Drawing.Layout.PlacedElement(page.State.Matrix.Transform(
                            Extents.BaseValues.ToRectangle(Origin, names)), null, link, null);
                    style.Host.Surface.PendingOps.Add(area);
                }
            }
        }
        
        public override void ValidateMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            if (Content2 != null)
            {
                FoNameTable env = Styles;                
                Dalronia.Xml.Layout.Attributes.ColumnWidths.UpdateColumnMetrics(Content2, env.BreakAfter, env.KeepWithNext, 
                    env.KeepWithNextWithinLine, env.KeepWithNextWithinPage, env.KeepWithNextWithinColumn, ref constraint);
            }
        }

        public override void FinalizeMode(ref Dalronia.Formatting.LengthConstraint constraint)
        {
            if (Content2 != null)
            {
                FoNameTable env = Styles;
                Dalronia.Xml.Layout.Attributes.ColumnWidths.UpdateColumnMetrics(Content2, env.BreakBefore, env.KeepWithPrevious, 
                    env.KeepWithPreviousWithinLine, env.KeepWithPreviousWithinPage, env.KeepWithPreviousWithinColumn, ref constraint);
            }
        }
        
        protected internal override Layout2 GetEmptySpacing()
        {
            // Spacing for empty content comes entirely from the builder, computed for this box's
            // content.
            return ((FoLayoutBuilder)style).ComputeSpacing(Content2, this);
        }        
       
        protected internal override Layout2.Data CreateSpacingData(double value)
        {
            // Builds spacing data for a given value through the builder's inline offset
            // computation for this box's content.
            return ((FoLayoutBuilder)style).ComputeInlineOffsets(Content2, this, value);
        }
       
        protected override void LayoutContent(Vector offsets)
        {
            // A source node whose local name index is 454 is laid out as a two-column list; every
            // other content goes through table layout. Content2.SourceNode must be set.
            if (Content2.SourceNode.Name.LocalName.Index==454){
                LayoutList(offsets);
                return;
            }
            LayoutTable(offsets);
        }
        
        private void LayoutTable(Vector offsets)
        {
            // Fills the TableContent that Content2 holds as Children2, from attributes read
            // directly on the source node and its children. Column elements fill column slots in
            // order, row groups are added in order, and a footer group is added last. Rows then
            // get border and spacing info, and every cell is configured once at its origin slot.
            Dalronia.Formatting.Contents.TableContent container=(Dalronia.Formatting.Contents.TableContent)this.Content2.Children2;
            IXmlNode obj=Content2.SourceNode;
            FoNameTable env=((FoLayoutBuilder)style).names;
            Dalronia.Formatting.Border.BorderCollection borders=((FoLayoutBuilder)style).borders;
            double inlineSpacing=Double.NaN, blockSpacing=Double.NaN;
            CssAttribute collapse=obj.Attributes[env.BorderCollapse];
            // Spacing is used only when BorderCollapse is type 3. A single BorderSeparation length
            // sets both directions; otherwise the block- and inline-direction attributes are read
            // separately. Negative lengths count as missing, and missing values become 0. With any
            // other collapse type both spacings stay NaN.
            if (collapse.Type==3){
                Dalronia.Xml.Attributes.MeasureAttribute spacing=
                    obj.Attributes[env.BorderSeparation] as Dalronia.Xml.Attributes.MeasureAttribute;
                if (spacing!=null){
                    blockSpacing=spacing.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                    if (blockSpacing<0){
                        blockSpacing=Double.NaN;
                    }
                    inlineSpacing=blockSpacing;
                } else {
                    Dalronia.Xml.Attributes.MeasureAttribute blockSeparation=obj.Attributes[env.BorderSeparationBlockProgressionDirection] as Dalronia.Xml.Attributes.MeasureAttribute;
                    if (blockSeparation!=null){
                        blockSpacing=blockSeparation.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        if (blockSpacing<0){
                            blockSpacing=Double.NaN;
                        }
                    }
                    Dalronia.Xml.Attributes.MeasureAttribute inlineSeparation=obj.Attributes[env.BorderSeparationInlineProgressionDirection] as Dalronia.Xml.Attributes.MeasureAttribute;
                    if (inlineSeparation!=null){
                        inlineSpacing=inlineSeparation.GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, null);
                        if (inlineSpacing<0){
                            inlineSpacing=Double.NaN;
                        }
                    }
                }
                if (Double.IsNaN(inlineSpacing)){
                    inlineSpacing=0.0;
                }
                if (Double.IsNaN(blockSpacing)){
                    blockSpacing=0.0;
                }
            }
            container.Borders=borders.Resolve(obj, this, false);
            CssAttribute tableLayout=obj.Attributes[env.TableLayout];
            // TableLayout type 2 gives fixed sizing; every other value, including automatic, gives
            // automatic sizing.
            if (tableLayout.Type==2){
                container.SizingMode= Dalronia.Formatting.Contents.AutoMode.Fixed;
            } else {
                container.SizingMode= Dalronia.Formatting.Contents.AutoMode.Auto;
            }
            // The width is kept only when it is a MeasureAttribute, and it is then evaluated
            // against this box; other attribute kinds leave TableWidth null.
            container.TableWidth=obj.Attributes[env.Width] as Dalronia.Xml.Attributes.MeasureAttribute;
            if (container.TableWidth!=null){
                container.TableWidth=container.TableWidth.Evaluate(this, null, false);
            }
            container.RowLayout=Dalronia.Formatting.Contents.TableContent.LayoutMode.Standard;
            container.ColumnLayout=Dalronia.Formatting.Contents.TableContent.LayoutMode.Standard;
            // nextColumn is the zero-based running column position, firstRow is the first row of
            // the next group, and group is the index of the next row group.
            int nextColumn=0, firstRow=0, group=0;
            IXmlNode footer=null;
            foreach(IXmlNode e in obj.Children){
                switch(e.Name.LocalName.Index){
                    case 785:
                        // Column elements read span and repeat counts rounded from their lengths,
                        // with anything below 1 raised to 1 and non-length values treated as 1.
                        IMutableSideValues<Dalronia.Formatting.Border> columnBorders=borders.Resolve(e, this, false);
                        CssAttribute c = e.Attributes[env.NumberColumnsSpanned];
                        int span;
                        if (c.Type==-1){
                            span=(int)Math.Round(((Dalronia.Xml.Attributes.MeasureAttribute)c).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null));
                            if (span<1){
                                span=1;
                            }
                        } else {
                            span=1;
                        }
                        c = e.Attributes[env.NumberColumnsRepeated];
                        int repeat;
                        if (c.Type==-1){
                            repeat=(int)Math.Round(((Dalronia.Xml.Attributes.MeasureAttribute)c).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null));
                            if (repeat<1){
                                repeat=1;
                            }
                        } else {
                            repeat=1;
                        }
                        int previous=nextColumn;
                        // A column number is one-based and becomes a zero-based index. If the
                        // result is below 1, the running position is kept. For example, column
                        // number 3 gives index 2, while column number 1 gives 0 and the previous
                        // running position is used instead.
                        c = e.Attributes[env.ColumnNumber];
                        if (c != null){
                            if (c.Type==-1){
                                nextColumn=(int)Math.Round(((Dalronia.Xml.Attributes.MeasureAttribute)c).GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null))-1;
                                if (nextColumn<1){
                                    nextColumn=previous;
                                }
                            }
                        }
                        Dalronia.Xml.Attributes.MeasureAttribute columnWidth = e.Attributes[env.ColumnWidth] as Dalronia.Xml.Attributes.MeasureAttribute;
                        if (columnWidth != null){
                            columnWidth = columnWidth.Evaluate(this, null, true);
                        }
                        // Each repeat creates one Column object and stores it in every slot it
                        // covers. A span that would pass the table's column count is cut to fit
                        // and stays cut for later repeats. For example, position 1, span 2, repeat
                        // 2 and 4 columns give slots 1–2, then slot 3 with span 1.
                        for(int i=0;i<repeat;i++){
                            if (nextColumn+span>container.Columns){
                                span=container.Columns-nextColumn;
                            }
                            Dalronia.Formatting.Contents.TableContent.Column column=new Dalronia.Formatting.Contents.TableContent.Column(nextColumn, span, columnWidth, columnBorders, null);
                            int index=nextColumn;
                            nextColumn+=span;
                            while(index<nextColumn){
                                container.ColumnSlots[index]=column;
                                index++;
                            }
                        }
                        break;
                    case 787:
                    case 782:
                        // Header and body groups are added as they appear, and firstRow advances
                        // by the group's row count even when the group has no children.
                        AddRowGroup(borders, e, container, group, firstRow, offsets);
                        firstRow+=container.RowCounts[group];
                        group++;
                        break;
                    case 786:
                        // The footer is only remembered here and added after every other group. If
                        // several footer nodes appear, only the last one is used.
                        footer=e;
                        break;
                }
            }
            if (footer!=null){
                AddRowGroup(borders, footer, container, group, firstRow, offsets);
            }
            // Each row node gets its own resolved borders together with the spacing computed
            // above, which is NaN when the table is not in separate-borders mode.
            for(int j=0;j<container.RowNodes.Count;j++){
                container.Rows[j]=new Dalronia.Formatting.Contents.TableContent.RowInfo(borders.Resolve(container.RowNodes[j], this, false), inlineSpacing, blockSpacing);
            }
            for(int i=0;i<container.HeaderRowCount+container.BodyRowCount+container.FooterRowCount;i++){
                for(int j=0;j<container.Columns;j++){
                    int rowOffset;
                    // FindCell returns the cell covering slot (i, j). The cell is configured only
                    // at its origin slot, where its first row plus rowOffset equals i and its
                    // column equals j. This way a cell spanning several rows or columns is handled
                    // once, not once per covered slot.
                    Dalronia.Formatting.Contents.TableContent.Cell cell=container.FindCell(i, j, out rowOffset);
                    if (cell!=null && cell.FirstRow+rowOffset==i 
                        && cell.Column==j){
                        cell.MinWidth=Double.NaN;
                        cell.MaxWidth=Double.NaN;
                        cell.Width=null;
                        Dalronia.Formatting.Contents.ContentElement inline=cell.Content;
                        // DisplayAlign type 4 gives Bottom, 2 gives Top, 3 gives Center, and other
                        // non-1 types give Top. Type 1 defers to RelativeAlign, where only type 2
                        // gives Justify and everything else gives Top.
                        CssAttribute v=env.DisplayAlign.GetEffectiveValue(inline.SourceNode);
                        if (v.Type != 1){
                            switch(v.Type){
                                case 4:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Bottom;
                                    break;
                                case 2:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Top;
                                    break;
                                case 3:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Center;
                                    break;
                                default:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Top;
                                    break;
                            }
                        } else {                           
                            v=env.RelativeAlign.GetEffectiveValue(inline.SourceNode);
                            switch(v.Type){
                                case 2:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Justify;
                                    break;
                                default:
                                    cell.VerticalAlign=Dalronia.Formatting.Contents.ContentEdge.Top;
                                    break;
                            }
                        }
                        // One CellBorder instance is created per cell and stored in every slot the
                        // cell spans, so all covered slots share the same border object.
                        Dalronia.Formatting.Contents.TableContent.CellBorder cellBorder=new Dalronia.Formatting.Contents.TableContent.CellBorder(borders.Resolve(inline.SourceNode, this, false));
                        for(int k=cell.FirstRow+rowOffset;
                                k<cell.FirstRow+rowOffset+cell.RowSpan; k++){
                            for(int l=cell.Column; l<cell.Column+cell.ColumnSpan; l++){
                                container.CellBorders[k, l]=cellBorder;
                            }
                        }
                    }                    
                }       
            }
        }

        private void AddRowGroup(Dalronia.Formatting.Border.BorderCollection borders, IXmlNode node, Dalronia.Formatting.Contents.TableContent table, 
            int groupIndex, int firstRow, Vector offsets)
        {
            // Row groups without child nodes create no RowGroup and leave their slots untouched;
            // the caller still advances the row index by the table's count for that group.
            if (node.Children!=null && node.Children.Count>0)
            {
                IMutableSideValues<Dalronia.Formatting.Border> groupBorders = borders.Resolve(node, this, false);
                int count=table.RowCounts[groupIndex];
                Dalronia.Formatting.Contents.TableContent.RowGroup rowGroup = 
                    new Dalronia.Formatting.Contents.TableContent.RowGroup(firstRow, count, groupBorders);
                // Every row of the group, from firstRow through firstRow + count − 1, points at
                // the same RowGroup object.
                for (int k=0;k<count; k++)
                {
                    table.RowGroups[firstRow+k]=rowGroup;
                }
            }
        }
        
        private void LayoutList(Vector offsets)
        {
            // Lists are laid out as an automatic-width table spanning 100% of the available width.
            // Column 0 holds labels, and the remaining columns share what is left.
            Dalronia.Formatting.Contents.TableContent table=(Dalronia.Formatting.Contents.TableContent)Content2.Children2;
            Dalronia.Formatting.Border.BorderCollection borders=((FoLayoutBuilder)style).borders;
            table.SizingMode=Dalronia.Formatting.Contents.AutoMode.Auto;
            table.RowLayout = Dalronia.Formatting.Contents.TableContent.LayoutMode.Standard;
            table.ColumnLayout = Dalronia.Formatting.Contents.TableContent.LayoutMode.Standard;
            table.TableWidth=new Dalronia.Xml.Attributes.NumberAttribute(100, Dalronia.Xml.Attributes.AttributeKind.Relative2);
            FoLayoutBuilder builder=(FoLayoutBuilder)style;
            // EnsureLayout is called on the builder before the list's borders and paddings are
            // resolved.
            builder.EnsureLayout();
            table.Borders=builder.borders.Resolve(Content2, this, false);
            IMutableSideValues<Dalronia.Formatting.Padding> padding=((FoLayoutBuilder)style).paddings.Resolve(Content2, this, false);
            // The label column width is ProvisionalDistanceBetweenStarts resolved against this
            // box, plus the start-side padding. For example, 24 plus 6 padding gives 30.
            double labelWidth = ((Dalronia.Xml.Attributes.MeasureAttribute)builder.names.ProvisionalDistanceBetweenStarts.GetEffectiveValue(Content2)).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xA00 | (int)Span.End)+padding[Span.Start].Length;
            for(int i=0;i<table.RowNodes.Count;i++){
                table.Rows[i]=new Dalronia.Formatting.Contents.TableContent.RowInfo(borders.Resolve(table.RowNodes[i], this, false), Double.NaN, Double.NaN);
            }
            // Only body rows are visited, and every existing cell has its min/max widths reset to
            // NaN and its border replaced by the shared empty border.
            for(int i=0;i<table.BodyRowCount;i++){
                for(int j=0;j<table.Columns;j++){
                    Dalronia.Formatting.Contents.TableContent.Cell cell=table[i, j];
                    if (cell!=null){
                        cell.MinWidth=Double.NaN;
                        cell.MaxWidth=Double.NaN;
                        if (j==0){
                            cell.Width=new Dalronia.Xml.Attributes.NumberAttribute(labelWidth, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
                        } else {
                            // Non-label cells get 100% minus the label width, built with the
                            // NumberAttribute subtraction operator, so the width is resolved later
                            // against the actual table width.
                            cell.Width=new Dalronia.Xml.Attributes.NumberAttribute(100, Dalronia.Xml.Attributes.AttributeKind.Relative2)-new Dalronia.Xml.Attributes.NumberAttribute(labelWidth, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
                        }
                        table.CellBorders[i, j]=emptyCellBorder;
                    }                    
                }       
            } 
        }

        protected override Dalronia.Xml.Styles.Style BuildStyleBox()
        {
            // Style boxes need content with a source node; otherwise there is no style.
            if (Content2==null){
                return null;
            }
            if (Content2.SourceNode==null){
                return null;
            }
            IXmlNode obj = xmlSource;
            // Source name codes 456 and 457 take their style from the parent of xmlSource rather
            // than from xmlSource itself.
            switch(Content2.SourceNode.Name.Code){
                case 456:
                case 457:
                    obj=xmlSource.Parent;
                    break;
            }
            FoLayoutBuilder builder=(FoLayoutBuilder)style;
            // The style builder must first resolve the node; a failed resolve yields null rather
            // than an empty style.
            if (builder.styleBuilder.Resolve(obj)){
                return builder.styleBuilder.Create();
            }
            return null;
        }        
        
        public override PointD ComputeOrigin(
            PointD origin, SideNames names, SideNames parentNames)
        {
            // Starts from the base origin. Absolute boxes may then jump to a reference box's
            // origin. Afterwards, relatively positioned content is shifted by its Left/Right and
            // Top/Bottom lengths.
            PointD left=base.ComputeOrigin(origin, names, parentNames);
            if (Definition.IsAbsolute){
                Dalronia.Formatting.Layout.CellLayout reference;
                // Alignment kind 4 uses the Owner's origin, and kind 3 uses the nearest ancestor
                // whose preset has a fixed height. Other kinds keep the base origin.
                switch (((FoLayoutBuilder)style).GetAlignmentKind(OwnerElement)){
                    case 4:
                        reference = Owner;
                        left=reference.Origin;
                        break;
                    case 3:
                        reference=Parent;
                        while(!((LayoutPreset) reference.Definition).isFixedHeight){
                            reference=reference.Parent;
                        }
                        left=reference.Origin;
                        break;
                }
            }            
            if (Content2 != null){
                Dalronia.Xml.Document.Elements.FoElement obj=(Dalronia.Xml.Document.Elements.FoElement)Content2.SourceNode;
                if (obj!=null){
                    bool flag=false;
                    // The element's own RelativePosition attribute decides when present. Only when
                    // it is absent does a Position of type 2 turn on relative offsets.
                    CssAttribute c = obj.Attributes[Styles.RelativePosition];
                    if (c==null){                        
                        CssAttribute d = obj.Attributes[Styles.Position];
                        if (d!=null && d.Type==2){
                            flag=true;
                        }
                    } else {
                        flag=c.Type==2;
                    }
                    if (flag){
                        Vector margin = new Vector(Double.NaN, Double.NaN, Double.NaN, Double.NaN);
                        CssAttribute leftValue=Styles.Left.GetEffectiveValue(Content2);
                        // Only length values (type −1) are used. Each side is resolved with its
                        // own context code, and sides without a length stay NaN.
                        if (leftValue.Type==-1){
                            margin[names.Left]=((Dalronia.Xml.Attributes.MeasureAttribute)leftValue).
                                GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0x701);
                        }
                        CssAttribute bottomValue=Styles.Bottom.GetEffectiveValue(Content2);
                        if (bottomValue.Type==-1){
                            margin[names.Bottom]=((Dalronia.Xml.Attributes.MeasureAttribute)bottomValue).
                                GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0x702);
                        }
                        CssAttribute rightValue=Styles.Right.GetEffectiveValue(Content2);
                        if (rightValue.Type==-1){
                            margin[names.Right]=((Dalronia.Xml.Attributes.MeasureAttribute)rightValue).
                                GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0x704);
                        }
                        CssAttribute topValue=Styles.Top.GetEffectiveValue(Content2);
                        if (topValue.Type==-1){
                            margin[names.Top]=((Dalronia.Xml.Attributes.MeasureAttribute)topValue).
                                GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0x708);
                        }
                        // Left wins over Right and Top wins over Bottom; the opposite side is used
                        // only when the preferred one is NaN. For example, left 10 and right 5
                        // shift by the left value only.
                        if (!Double.IsNaN(margin[names.Left])){
                            left-=SideHelper.ToOffset(names.Left, margin[names.Left]);
                        } else if (!Double.IsNaN(margin[names.Right])){
                            left-=SideHelper.ToOffset(names.Right, margin[names.Right]);
                        }
                        if (!Double.IsNaN(margin[names.Top])){
                            left-=SideHelper.ToOffset(names.Top, margin[names.Top]);
                        } else if (!Double.IsNaN(margin[names.Bottom])){
                            left-=SideHelper.ToOffset(names.Bottom, margin[names.Bottom]);
                        }
                    }
                }
            }            
            return left;
        }

        protected internal override void ResetColor()
        {
            Dalronia.Formatting.Contents.ContentElement obj=Content2;
            // Without content or a source node, the base colour handling applies.
            if (obj==null || obj.SourceNode==null){
                base.ResetColor();
                return;
            }
            Dalronia.Xml.Attributes.ColorAttribute lineColor = 
                obj.SourceNode.Attributes[Styles.Color] as Dalronia.Xml.Attributes.ColorAttribute;
            // A source node whose Color attribute is not a ColorAttribute also falls back to the
            // base; otherwise that colour becomes the surface's fill colour.
            if (lineColor==null){
                base.ResetColor();
                return;
            }
            Canvas.Surface.SetFillColor(lineColor.Color);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal LayoutBox FindFlaggedAncestor()
        {
            // Starts at the parent, not at this box, and returns the nearest ancestor whose preset
            // is locked, or null if none is.
            LayoutBox obj=(LayoutBox) Parent;
            while(obj!=null && !((LayoutPreset)obj.Definition).IsLocked){
                obj=(LayoutBox) obj.Parent;
            }
            return obj;
        }

        /// <inheritdoc/>
        public override CssAttribute ResolveAttribute(
            CssAttribute[] arguments, Tag tag, object context)
        {            
            // Math functions in attribute values are evaluated with this box as the layout
            // context, so relative values inside them resolve against this box.
            return CssFunctions.EvaluateMathFunction(arguments, tag, this, context);
        }

        /// <inheritdoc/>
        protected override double GetMeasurement(Dalronia.Xml.Styles.SpacingFlags kind, AlignmentFlags side)
        {
            LayoutBox ancestor;
            Dalronia.Formatting.Layout.CellLayout parent;
            Dalronia.Formatting.Layout.CellLayout container, reference;
            // Indent reads the locked ancestor's base value on the requested side. ContainerEnd
            // takes the first ancestor with a numeric base value on this box's End side and throws
            // when none exists. LabelEnd and BodyStart use the container's content value on this
            // box's Left side. FontSize is the nearest content's Width. Reference needs the
            // requested side to share an axis with the container's Start. The remaining cases give
            // NaN when nothing is found.
            switch(kind){
                case Dalronia.Xml.Styles.SpacingFlags.Indent:
                    ancestor=FindFlaggedAncestor();
                    if (ancestor!=null){
                        return ancestor.Extents.baseValues.ValueAt((Side)side);
                    }
                    return Double.NaN;
                case Dalronia.Xml.Styles.SpacingFlags.ContainerEnd:
                    parent=this.Parent;
                    while(parent!=null && Double.IsNaN(parent.Extents.baseValues.ValueAt(Span.End))){
                        parent=parent.Parent;
                    }
                    if (parent==null){
                        throw new InvalidOperationException();
                    }
                    return parent.Extents.baseValues.ValueAt(Span.End);
                case Dalronia.Xml.Styles.SpacingFlags.LabelEnd:
                case Dalronia.Xml.Styles.SpacingFlags.BodyStart:
                    container=FindContainer();
                    if (container!=null){
                        return container.Extents.ContentValues.ValueAt(Span.Left);
                    }
                    return Double.NaN;
                case Dalronia.Xml.Styles.SpacingFlags.FontSize:
                    return NearestContent.Width;
                case Dalronia.Xml.Styles.SpacingFlags.Reference:
                    reference=FindContainer();
                    if (reference!=null && SideHelper.IsSameAxis((Side)side, reference.Span.Start)){
                        return reference.Extents.ContentValues.ValueAt((Side)side);
                    }
                    return Double.NaN;
                default:
                    return base.GetMeasurement(kind, side);
            }
        }

        /// <inheritdoc/>
        protected override Dalronia.Formatting.Layout.CellLayout.AxisLayout CreateAxisLayout(IMutableSideValues<AxisLength> extents)
        {            
            // The axis layout is cached in the box's data under DataKey.Axes, so later calls
            // return the same object. It is stored before being filled in.
            Dalronia.Formatting.Layout.CellLayout.AxisLayout axis = this.GetData<Dalronia.Formatting.Layout.CellLayout.AxisLayout>(Dalronia.Formatting.Layout.DataKey.Axes, null);
            if (axis!=null){
                return axis;
            }
            this.SetData<Dalronia.Formatting.Layout.CellLayout.AxisLayout>(
                Dalronia.Formatting.Layout.DataKey.Axes, 
                axis=new Dalronia.Formatting.Layout.CellLayout.AxisLayout()
            );
            Dalronia.Xml.Document.Elements.FoElement element = OwnerElement;
            // ScalingMethod type 2 marks the axis collapsed, and Scaling type 1 marks it
            // stretched.
            axis.IsCollapsed = element.Attributes[Styles.ScalingMethod].Type == 2;
            axis.IsStretched = element.Attributes[Styles.Scaling].Type == 1;
            // External graphics load the image named by Source. A ContentType of type 1 is passed
            // as null, and the element's line and position are passed as "line,column" text. Other
            // elements with exactly one child load an inline image from that child.
            if (element.Name == Styles.ExternalGraphic){
                CssAttribute source = element.Attributes[Styles.Source];
                if (source!=null){
                    CssAttribute contentType = element.Attributes[Styles.ContentType];
                    Dalronia.IO.DataSource uri = Dalronia.IO.DataSource.Resolve(source.ToString(), 
                        contentType.Type==1 ? 
                        null : 
                        contentType.ToString(), style.Stream, 
                        String.Format("{0},{1}", element.LineNumber, element.LinePosition),
                        style.Document3.UriResolver, Canvas.Log);
                    if (uri!=null){
                        axis.Font=Canvas.Document.Resources.LoadImage(uri, Canvas.Log, null).Blocks[0];
                    }
                }
            } else {
                if (element.Children.Count==1){
                    axis.Font=Canvas.Document.Resources.LoadImage(element.Children[0], element.Content.Text, 
                        Canvas.Log, null, (Dalronia.Publisher.Layout.PageBuilder)style).Blocks[0];
                }
            }            
            // If no image was loaded, the resource loader is called with a null source, so
            // axis.Font is always set before sizes are read from it.
            if (axis.Font==null){               
                axis.Font=Canvas.Document.Resources.LoadImage((Dalronia.IO.DataSource)null, Canvas.Log, null).Blocks[0];
            }
            axis.Extents=new SideMap<Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent>(new Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent(), new Dalronia.Formatting.Layout.CellLayout.AxisLayout.TrackExtent());            
            // Each axis starts with the image's intrinsic size as its minimum; the content width
            // or height then sets its scale limits, and the allowed scales set its flexibility and
            // candidate scales.
            axis.Extents[Span.Left].Minimum=axis.Font.Bounds.Width;
            ApplyScaling(axis, element, extents, Styles.ContentWidth, Span.Left);
            ApplyAllowedScale(axis, element, Styles.AllowedWidthScale, Span.Left);
            axis.Extents[Span.Top].Minimum=axis.Font.Bounds.Height;
            ApplyScaling(axis, element, extents, Styles.ContentHeight, Span.Top);
            ApplyAllowedScale(axis, element, Styles.AllowedHeightScale, Span.Top);
            // An axis whose limits are still all NaN copies the other axis's optimum scale, or 1.0
            // when that is NaN too. This keeps the image's proportions when only one dimension is
            // given.
            if (axis.Extents[Span.Top].Limits.IsNaN){
                if (!Double.IsNaN(axis.Extents[Span.Right].Limits.Optimum)){
                    axis.Extents[Span.Top].Limits.Optimum=axis.Extents[Span.Right].Limits.Optimum;
                } else {
                    axis.Extents[Span.Top].Limits.Optimum=1.0;
                }
            }
            if (axis.Extents[Span.Right].Limits.IsNaN){
                if (!Double.IsNaN(axis.Extents[Span.Top].Limits.Optimum)){
                    axis.Extents[Span.Right].Limits.Optimum=axis.Extents[Span.Top].Limits.Optimum;
                } else {
                    axis.Extents[Span.Right].Limits.Optimum=1.0;
                }
            }
            ApplyTextAlign(axis, element);
            ApplyDisplayAlign(axis, element);
            return axis;
        }

        private void ApplyDisplayAlign(Dalronia.Formatting.Layout.CellLayout.AxisLayout axis, Dalronia.Xml.Document.Elements.FoElement element)
        {
            // DisplayAlign type 2 places the image at 0% on the After side, type 4 at 100%, and
            // types 1 and 3 at 50%. Other types leave the position unset.
            switch(element.Attributes[Styles.DisplayAlign].Type){
                case 2:
                    axis.Extents[Span.After].Width=new Dalronia.Xml.Attributes.NumberAttribute(0, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
                case 4:
                    axis.Extents[Span.After].Width=new Dalronia.Xml.Attributes.NumberAttribute(100, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
                case 1:
                case 3:
                    axis.Extents[Span.After].Width=new Dalronia.Xml.Attributes.NumberAttribute(50, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
            }
        }

        private void ApplyTextAlign(Dalronia.Formatting.Layout.CellLayout.AxisLayout axis, Dalronia.Xml.Document.Elements.FoElement element)
        {
            // The resolved TextAlign code 1 places the image at 0% on the Start side, 3 at 100%
            // and 2 at 50%. Other codes leave it unset.
            switch(
                Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Resolve(element.Attributes[Styles.TextAlign], this)
            ){
                case 1:
                    axis.Extents[Span.Start].Width=new Dalronia.Xml.Attributes.NumberAttribute(0, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
                case 3:
                    axis.Extents[Span.Start].Width=new Dalronia.Xml.Attributes.NumberAttribute(100, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
                case 2:
                    axis.Extents[Span.Start].Width=new Dalronia.Xml.Attributes.NumberAttribute(50, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    break;
            }
        }

        private void ApplyScaling(Dalronia.Formatting.Layout.CellLayout.AxisLayout axis, Dalronia.Xml.Document.Elements.FoElement element, 
            IMutableSideValues<AxisLength> extents, Dalronia.Xml.Css.Attributes.CssAttributeParser key, Side side
        )
        {
            // Limits start all NaN, and a scale factor is derived from the requested size divided
            // by the intrinsic size. Types 2–4 use the requested extent's optimum when it is a
            // number, else 1.0; type 3 also caps the maximum at 1.0 and type 4 floors the minimum
            // at 1.0. A length (type −1) is resolved with the intrinsic size as its base. For
            // example, 100 against an intrinsic 200 gives an optimum of 0.5. Other types leave the
            // limits NaN.
            CssAttribute space = element.Attributes[key];
            AxisLength limits=new AxisLength(Double.NaN);
            switch(space.Type){
                case 2:
                case 3:
                case 4:
                    if (space.Type==3){
                        limits.Maximum=1.0;
                    } else if (space.Type==4){
                        limits.Minimum=1.0;
                    }
                    if (!Double.IsNaN(extents[side].Optimum)){
                        limits.Optimum=extents[side].Optimum/axis.Extents[side].Minimum;
                    } else {
                        limits.Optimum=1.0;
                    }
                    break;
                case -1:
                    double df=((Dalronia.Xml.Attributes.MeasureAttribute)space).GetLength(
                        Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, axis.Extents[side].Minimum);
                    if (!Double.IsNaN(df)){
                        limits.Optimum=df/axis.Extents[side].Minimum;
                    } else {
                        limits.Optimum=1.0;
                    }
                    break;
            }
            axis.Extents[side].Limits=limits;
        }

        private void ApplyAllowedScale(Dalronia.Formatting.Layout.CellLayout.AxisLayout axis, Dalronia.Xml.Document.Elements.FoElement element, Dalronia.Xml.Css.Attributes.CssAttributeParser key, Side side)
        {
            // Type 1 makes the axis flexible. A list (type −5) may include type 1 items, which
            // also make it flexible, and percentage numbers, which become fractions.
            // Non-percentage lengths in the list are ignored. Candidates are sorted ascending, so
            // [150%, 50%] becomes [0.5, 1.5].
            CssAttribute sizeList = element.Attributes[key];
            switch(sizeList.Type){
                case 1:
                    // An auto value of type 1 marks the requested axis flexible.
                    axis.Extents[side].IsFlexible=true;
                    break;
                case -5:
                    List<Double> candidates=new List<Double>();
                    foreach(CssAttribute item in ((Dalronia.Xml.Attributes.ListAttribute) sizeList).Items){
                        switch(item.Type){
                            case 1:
                                axis.Extents[side].IsFlexible=true;
                                break;
                            case -1:
                                Dalronia.Xml.Attributes.NumberAttribute len = (Dalronia.Xml.Attributes.NumberAttribute)item;
                                if (len.Unit==Dalronia.Xml.Attributes.AttributeKind.Relative2){
                                    candidates.Add(len.Magnitude/100);
                                }
                                break;
                        }
                    }
                    candidates.Sort();
                    axis.Extents[side].Candidates=candidates.ToArray();                                                                                    
                    break;
            }
        }

        /// <inheritdoc/>
        protected override int GetAlignKind()
        {
            Dalronia.Xml.Document.Elements.FoElement element;
            // Wrapper boxes read their xmlSource; others use their content's source element only
            // when its type code is 67, 68, 378 or 784. With no element the result is −1.
            Dalronia.Formatting.Layout.ElementKind kind=Definition.Kind;
            if (kind==Dalronia.Formatting.Layout.ElementKind.Wrapper){
                element=(Dalronia.Xml.Document.Elements.FoElement)xmlSource;
            } else {
                element=Content2==null ? null : (Dalronia.Xml.Document.Elements.FoElement) Content2.SourceNode;                
                if (element!=null){
                    switch (element.TypeCode){
                        case 67: case 68: case 378: case 784:
                            break;
                        default:
                            element=null;
                            break;
                    }
                }
            }
            if (element==null){ 
                return -1;
            }
            // DisplayAlign types 1 and 2 give 0, type 3 gives 1, type 4 gives 2, and any other
            // type gives −1.
            switch(Styles.DisplayAlign.GetEffectiveValue(element).Type){
                case 1:
                case 2:
                    return 0;
                case 3:
                    return 1;
                case 4:
                    return 2;
                default:
                    return -1;
            }
        }
        
        /// <inheritdoc/>
        protected internal override Dalronia.Text.TextSpan GetHyphenator(){
            // Hyphenation settings are built once and cached in HyphenCache, so later calls return
            // the same TextSpan even if attributes change.
            Dalronia.Text.TextSpan hyphenation=HyphenCache;
            if (hyphenation==null){
                Dalronia.Text.CharacterGroup cultureInfo=null;
                FoNameTable names=((FoLayoutBuilder)style).names;
                // Defaults are 2 remaining characters, 2 pushed characters, '-' as the filler and
                // no character group. They are replaced only when Hyphenate is type 2, and the
                // hyphen character is replaced only when its value has type −2, in which case its
                // first character is used.
                int remainCount=2;
                int pushCount=2;
                char hyphString='-';
                if (names.Hyphenate.GetEffectiveValue(Content2).Type==2){
                    cultureInfo=Content2.Run.Group;
                    remainCount=((Dalronia.Xml.Attributes.IntegerValue)names.HyphenationRemainCharacterCount.GetEffectiveValue(Content2)).Value;
                    pushCount=((Dalronia.Xml.Attributes.IntegerValue)names.HyphenationPushCharacterCount.GetEffectiveValue(Content2)).Value;
                    CssAttribute character=names.HyphenationCharacter.GetEffectiveValue(Content2);
                    if (character!=null && character.Type==-2){
                        hyphString=character.ToString()[0];
                    }
                }
                HyphenCache=hyphenation=new Dalronia.Text.TextSpan(remainCount, pushCount, cultureInfo);
                hyphenation.Filler=hyphString;
            }
            return hyphenation;
        }

        /// <inheritdoc/>
        protected override int GetDisplayAlign()
        {
            if (Content2==null){
                return -1;
            }
            Dalronia.Xml.Document.Elements.FoElement element=(Dalronia.Xml.Document.Elements.FoElement)Content2.SourceNode;
            if (element==null){
                return -1;
            }
            // Content whose source element has type code 58, 64, 151, 377 or 877 reports display
            // alignment 0; all other content, or boxes without a source element, report −1.
            switch(element.TypeCode){
                case 58: 
                case 64: 
                case 151:
                case 377: 
                case 877:                    
                    return 0;
            }
            return -1;
        }
        
        /// <inheritdoc/>
        public override IMutableSideValues<AxisLength> GetAnchorOffsets()
        {            
            Dalronia.Xml.Document.Elements.FoElement element=(Content2 == null ? null : (Dalronia.Xml.Document.Elements.FoElement)Content2.SourceNode);
            // Anchor offsets are read only for elements with bit 4096 of Depth set and a listed
            // type code; type 67 also depends on the builder's preserveSpaces flag. All other
            // boxes return two all-NaN intervals.
            if (element!=null && (element.Depth & 4096)!=0){                
                bool flag=false;
                switch(element.TypeCode){
                    case 67:
                        flag=((FoLayoutBuilder) style).preserveSpaces;
                        break;
                    case 68: 
                    case 241: 
                    case 377: 
                    case 378:
                    case 385:                    
                    case 780:
                    case 783:
                    case 784:
                        flag=true;
                        break;
                }
                if (flag){
                    // Side names come from the parent's Span, or this box's own Span when there is
                    // no parent.
                    SideNames names = (Parent ?? this).Span;                       
                    IMutableSideValues<AxisLength.PrioritizedInterval> offset=new SideMap<AxisLength.PrioritizedInterval>(new AxisLength.PrioritizedInterval(Double.NaN), new AxisLength.PrioritizedInterval(Double.NaN));
                    // Each attribute index feeds one interval, either the one at the Left/Top side
                    // or the one at Start/After, and sets some of its minimum, optimum and maximum
                    // at a priority. Left/Top entries use priorities 4 and 3, and Start/After
                    // entries use 1 and 2, so PrioritizedInterval.Set can choose between competing
                    // settings for the same bounds.
                    foreach(KeyValuePair<AttributeFactory, CssAttribute> att in element.Attributes){  
                        switch(att.Key.Index){
                            case 498:
                                ApplyLengthAttribute(att, element, offset[names.Left], true, false, false, 4, names.Left);
                                break;
                            case 484:
                                ApplyLengthAttribute(att, element, offset[names.Left], false, false, true, 4, names.Left);
                                break;
                            case 497:
                                ApplyLengthAttribute(att, element, offset[names.Top], true, false, false, 4, names.Top);
                                break;
                            case 483:
                                ApplyLengthAttribute(att, element, offset[names.Top], false, false, true, 4, names.Top);
                                break;
                            case 868:
                                ApplyLengthAttribute(att, element, offset[names.Left], true, true, true, 3, names.Left);
                                break;
                            case 339:
                                ApplyLengthAttribute(att, element, offset[names.Top], true, true, true, 3, names.Top);
                                break;
                            case 379:
                                ApplyLengthAttribute(att, element, offset[Span.Start], true, true, true, 1, Span.Start);
                                break;
                            case 381:
                                ApplyLengthAttribute(att, element, offset[Span.Start], true, false, false, 2, Span.Start);
                                break;
                            case 382:
                                ApplyLengthAttribute(att, element, offset[Span.Start], false, true, false, 2, Span.Start);
                                break;
                            case 380:
                                ApplyLengthAttribute(att, element, offset[Span.Start], false, false, true, 2, Span.Start);
                                break;
                            case 69:
                                ApplyLengthAttribute(att, element, offset[Span.After], true, true, true, 1, Span.After);
                                break;
                            case 71:
                                ApplyLengthAttribute(att, element, offset[Span.After], true, false, false, 2, Span.After);
                                break;
                            case 72:
                                ApplyLengthAttribute(att, element, offset[Span.After], false, true, false, 2, Span.After);
                                break;
                            case 70:
                                ApplyLengthAttribute(att, element, offset[Span.After], false, false, true, 2, Span.After);
                                break;
                        }            
                    }
                    // The result holds the two built intervals, taken from the Side.Left and
                    // Side.Top entries of the offset map.
                    return new SideMap<AxisLength>(offset[Side.Left].Create(), offset[Side.Top].Create());
                }
            }
            return new SideMap<AxisLength>(new AxisLength(Double.NaN), new AxisLength(Double.NaN));
        }

        public void ApplyLengthAttribute(KeyValuePair<AttributeFactory, CssAttribute> entry, Dalronia.Xml.Document.Elements.FoElement element, AxisLength.PrioritizedInterval builder, 
            bool setMinimum, bool setOptimum, bool setMaximum, int priority, Side side
        )
        {
            // A null effective value changes nothing. Type 2 sets the chosen bounds to NaN at the
            // given priority, and a length (type −1) sets them to its value resolved with this
            // side's context code. Other types are ignored.
            CssAttribute att=entry.Key.GetEffectiveValue(element, entry.Value);
            if (att!=null){
                switch(att.Type){
                    case 2:
                        builder.Set(Double.NaN, priority, setMinimum, setOptimum, setMaximum);
                        break;
                    case -1:
                        builder.Set(((Dalronia.Xml.Attributes.MeasureAttribute) att).GetLength(
                            Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0xC00 | (int)side), priority, setMinimum, setOptimum, setMaximum);
                        break;
                }
            }
        }

        /// <inheritdoc/>
        protected override IResourceSet CreateTransform()
        {
            // Only an integer ZIndex (type −3) produces a resource set built from that integer;
            // type 1, other types and boxes without a source element give null.
            Dalronia.Xml.Document.Elements.FoElement element= 
                Content2 == null ? null : Content2.SourceNode as Dalronia.Xml.Document.Elements.FoElement;
            if (element!=null){
                CssAttribute z=Styles.ZIndex.GetEffectiveValue(element);
                switch(z.Type){
                    case -3:
                        return IResourceSet.Create(((Dalronia.Xml.Attributes.IntegerValue) z).Value);
                    case 1:
                        return null;
                }
            }
            return null;
        }

        /// <inheritdoc/>
        protected override Vector ResolvePosition(out Vector offsets, out PointD origin, Dalronia.Formatting.LayoutState state)
        {
            Vector breakMargins=null;
            IXmlNode obj = OwnerElement;
            Dalronia.Formatting.Layout.CellLayout reference=null;
            // The reference box is the nearest fixed-height ancestor for alignment kind 3, or the
            // Owner for kind 4. Other kinds leave it null, so this method expects only those two
            // kinds.
            switch (((FoLayoutBuilder)style).GetAlignmentKind(obj))
            {
                case 3:
                    reference=Parent;
                    while (reference!=null && !((LayoutPreset)reference.Definition).isFixedHeight){
                        reference=reference.Parent;
                    }
                    break;
                case 4:
                    reference=Owner;
                    break;
            }
            // The origin and the returned base values come from the reference box, and the side
            // names come from its Span.
            SideNames names=reference.Span;            
            breakMargins=reference.Extents.baseValues;            
            origin=reference.Origin;
            // Offsets start all NaN; only sides named by the element's own attributes (indices
            // 429, 669, 820 and 127 for Left, Right, Top and Bottom) receive values.
            offsets=new Vector(Double.NaN);
            if (breakMargins!=null){
                foreach(KeyValuePair<AttributeFactory, CssAttribute> att in obj.Attributes){
                    switch(att.Key.Index){
                        case 429:
                            ApplyOffset(obj, breakMargins, att, offsets, names.Left);
                            break;
                        case 669:
                            ApplyOffset(obj, breakMargins, att, offsets, names.Right);
                            break;
                        case 820:
                            ApplyOffset(obj, breakMargins, att, offsets, names.Top);
                            break;
                        case 127:
                            ApplyOffset(obj, breakMargins, att, offsets, names.Bottom);
                            break;
                    }
                }
            }
            return breakMargins;
        }

        private void ApplyOffset(IXmlNode node, Vector reference, KeyValuePair<AttributeFactory, CssAttribute> entry, Vector offsets, Side side)
        {
            CssAttribute att=entry.Key.GetEffectiveValue(node, entry.Value);
            // Only length values (type −1) set the offset. The reference box's value on the same
            // side is passed to GetLength as its base, and other types leave the side NaN.
            if (att.Type==-1){
                offsets[side]=((Dalronia.Xml.Attributes.MeasureAttribute) att).GetLength(
                    Dalronia.Xml.Attributes.AttributeKind.Absolute2, null, reference.ValueAt(side));
            } 
        }

        /// <inheritdoc/>
        protected override double GetLeadingSpace()
        {            
            // The indent is TextIndent on the owner element, resolved against this box; a missing
            // or NaN value gives 0.
            CssAttribute textIndent=Styles.TextIndent.GetEffectiveValue(OwnerElement);
            if (textIndent!=null){
                double indent=((Dalronia.Xml.Attributes.MeasureAttribute) textIndent).GetLength(
                    Dalronia.Xml.Attributes.AttributeKind.Absolute2, this, 0x800);
                if (!Double.IsNaN(indent)){
                    return indent;
                }
            }
            return 0;
        }

        /// <inheritdoc/>
        protected override Dalronia.Formatting.ContentBorderFlags ArrangeCells(
            Dalronia.Formatting.Contents.Positions.PositionInfo position, Dalronia.Formatting.Contents.Positions.PositionInfo next)
        {
            // Callers must pass null for `next`; a non-null value throws
            // InvalidOperationException.
            if (next!=null){
                throw new InvalidOperationException();
            }
            // When more items follow, `next` is a clone of the position moved one item ahead, with
            // its Child cleared. For example, Offset 2 of 5 items gives a next Offset of 3. Unless
            // the base reports Abort, the result is forced to Continue | Break. The last item goes
            // to the base with a null `next`.
            if (position.Offset < position.Items.Count-1){
                next=(Dalronia.Formatting.Contents.Positions.PositionInfo) position.Clone();
                next.Offset=position.Offset+1;
                next.Child=null;
                Dalronia.Formatting.ContentBorderFlags res=base.ArrangeCells(position, next);
                if (
                    (res & Dalronia.Formatting.ContentBorderFlags.Abort)==0
                ){
                    return Dalronia.Formatting.ContentBorderFlags.Continue | Dalronia.Formatting.ContentBorderFlags.Break;
                }
                return res;
            }
            return base.ArrangeCells(position, next);
        }
    }
}
