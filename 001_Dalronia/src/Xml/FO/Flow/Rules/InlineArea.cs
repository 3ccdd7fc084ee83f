/*
 * Builds and lays out inline-level areas for formatting objects. InlineArea picks its writing mode
 * and font when it is built, then measures its children in Width. Align sets its vertical extents
 * and Justify passes them on, while Split divides the children across line breaks and
 * ApplyDecorations and Process draw the result. Align stores the alignment that Justify, GetLines,
 * ApplyDecorations and Process later read, so it must run before them. The nested subclasses
 * handle page-number style references whose value may only be known later, single characters, and
 * footnote inlines with their cursor.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using Dalronia.Xml.FO.Flow.Iterators;
using AreaClasses = Dalronia.Xml.FO.Formatting.AreaClasses;
using XslFoSchema = Dalronia.Xml.FO.Formatting.XslFoSchema;

namespace Dalronia.Xml.FO.Flow.Rules
{
    using Alignment = Dalronia.Xml.FO.Flow.Iterators.Alignment;
    using AreaKind = Dalronia.Xml.PropertyName;
internal class InlineArea : ContainerAreaBase, FormattingObject, AreaBase, AlignmentContext
{
/// <summary>
/// Position of this area along its line. ApplyDecorations and Process read it, and Split copies it
/// to the tail.
/// </summary>
private double offset;
/// <summary>
/// These back IsDirty, CanBreak and CanStretch. Split copies all three to the tail, then clears
/// complete on the head.
/// </summary>
private bool resolved, noContent, complete;

private Dalronia.Unicode.TextShaper layout;
private Alignment alignment;

/// <summary>
/// Unlike the public constructor, this one does not build borders or placement and does not reset
/// complete. It also always looks the font up from element.Font, with no fallback to the parent's
/// font.
/// </summary>
protected InlineArea(Dalronia.Xml.FO.Formatting.Elements.FoElement source, AlignmentContext parentArea, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer)
: base(parentArea, source, renderer)
{
startSide = Dalronia.Core.SideKind.Start;
endSide = Dalronia.Core.SideKind.End;
writingMode = parent.BlockProgression;
// Only direction values below 0x05 are treated as explicit directions that may override the
// inherited orientation. FromDirections returns null for a combination it cannot build, and in
// that case a warning is recorded and the inherited orientation is kept.
if ((byte)element.Direction < 0x05)
{
Dalronia.Core.FlowDirection direction = (Dalronia.Core.FlowDirection)element.Direction;
if (direction != writingMode.StartDirection)
writingMode = Dalronia.Core.Orientation.FromDirections(direction, writingMode.EndDirection);
if (writingMode == null)
{
renderer.Progress.Warnings.Add(new Dalronia.Core.Warning("Invalid bidi-direction.", "FO", ErrorLocation.Create(element)));
writingMode = parent.BlockProgression;
}
}
// The font is cached on the element through Font2, so later areas built for the same element skip
// the lookup.
Dalronia.Drawing.Fonts.IFont font = element.Font2;
if (font == null)
{
bool substituted = false;
font = tracker.Context.Resources.FindFont(element.Font, 97, writingMode.IsVertical, ref substituted);
element.Font2 = font;
}
}

/// <summary>
/// If the element has no font query, the parent's font is used. If the parent has none either,
/// Font2 stays null until Align fills it from the parent.
/// </summary>
public InlineArea(AlignmentContext parentArea, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Dalronia.Xml.FO.Formatting.Elements.FoElement source)
: base(parentArea, source, renderer)
{
startSide = Dalronia.Core.SideKind.Start;
endSide = Dalronia.Core.SideKind.End;
writingMode = parent.BlockProgression;
if ((byte)element.Direction < 0x05)
{
Dalronia.Core.FlowDirection direction = (Dalronia.Core.FlowDirection)element.Direction;
if (direction != writingMode.StartDirection)
writingMode = Dalronia.Core.Orientation.FromDirections(direction, writingMode.EndDirection);
if (writingMode == null)
{
renderer.Progress.Warnings.Add(new Dalronia.Core.Warning("Invalid bidi-direction.", "FO", ErrorLocation.Create(element)));
writingMode = parent.BlockProgression;
}
}
complete = false;
borders = new Dalronia.Xml.FO.Borders.BoxEdges(this, element);
offsets = Placement.Create(this, element);
Dalronia.Drawing.Fonts.IFont font = element.Font2;
if (font == null)
{
bool substituted = false;
Dalronia.Drawing.Fonts.IFontQuery query = element.Font;
if (query != null)
{
font = tracker.Context.Resources.FindFont(element.Font, 97, writingMode.IsVertical, ref substituted);
}
else if (parent.Font != null)
{
font = parent.Font;
}
element.Font2 = font;
}

}

public Dalronia.Unicode.TextShaper Shaper {
get
{
return layout;
}
}

/// <summary>
/// The baseline argument is not used. Only the extents a parent's Align settled on are passed to
/// the alignment shift.
/// </summary>
public void SetIndents(Dalronia.Xml.FO.Borders.ScaledLength baseline, double above, double below)
{
alignment.AdjustShift(above, below);
}


/// <summary>
/// Starts from the ascent and descent of this area's font, scaled by its font size and taken
/// relative to its own baseline. Block-behaving children may then enlarge these extents. After
/// merging any alternate extents, the final values go back to the children through SetIndents and
/// are stored on offsets. They are then merged, shifted, into the caller's main or alternate
/// extents.
/// </summary>
public void Align(Alignment parentAlignment, ref double above, ref double below, ref double altAbove, ref double altBelow, ref double extra, double lineHeight, double shift, int mode)
{
if (element.Font2 == null)
element.Font2 = parent.Font;
alignment = Alignment.ResolveAlignment(this, lineHeight, parentAlignment, Dalronia.Core.BaselineMode.Unknown);
double minLineHeight = tracker.LineHeight.Minimum;
double depth = Properties.ResolveTextDepth(
element.Font2.Metrics.GetDescent() *
element.ComputeFontSize(tracker.Context.Config.Fonts.FontSize)
) - alignment.Baseline.Length;
double altitude = Properties.ResolveTextAltitude(
element.Font2.Metrics.GetAscent() *
element.ComputeFontSize(tracker.Context.Config.Fonts.FontSize)
) - alignment.Baseline.Length;
double lineAbove = altitude;
double lineBelow = -depth;
// Negative infinity marks that no child has reported alternate extents yet.
double lineAltAbove = Double.NegativeInfinity, lineAltBelow = Double.NegativeInfinity;
foreach (FormattingObject child in children)
if (child.Behavior.IsBlock)
child.Align(alignment, ref lineAbove, ref lineBelow, ref lineAltAbove, ref lineAltBelow,
ref extra, minLineHeight, 0.0, mode);
// If children reported alternate extents, the line grows below to make room for them. For example,
// lineAltAbove 14, lineAltBelow 4 and lineAbove 10 give lineBelow at least max(14, 4) - 10 = 4.
if (!Double.IsNegativeInfinity(lineAltAbove))
lineBelow = Math.Max(lineBelow, Math.Max(lineAltAbove, lineAltBelow) - lineAbove);
else if (!Double.IsNegativeInfinity(altBelow))
lineAbove = Math.Max(lineAbove, lineAltBelow - lineBelow);
foreach (FormattingObject child in children)
if (child.Behavior.IsBlock)
child.SetIndents(alignment.Baseline, lineAbove, lineBelow);
offsets.BeforeEdge = lineAbove;
offsets.AfterEdge = lineBelow;
offsets.ArrangeReversed(offsets.OuterArea, this);
alignment = Alignment.ApplyAlignmentAdjust(alignment, this, parentAlignment,
lineAbove, lineBelow, minLineHeight, Double.NaN, false);
// The incoming shift argument is replaced here. When mode is 0x02, the extents are merged without
// any shift.
shift = alignment.FontSize + alignment.Shift;
if (mode == 0x02)
shift = 0;
// With these two dominant-baseline keys, the extents go into the caller's alternate pair;
// otherwise they go into the main pair.
switch (alignment.DominantBaseline)
{
case Dalronia.Drawing.Fonts.MetricKey.ItalicAngle:
case Dalronia.Drawing.Fonts.MetricKey.Underline:
altAbove = Math.Max(altAbove, lineAbove + shift);
altBelow = Math.Max(altBelow, lineBelow - shift);
break;
default:
above = Math.Max(above, lineAbove + shift);
below = Math.Max(below, lineBelow - shift);
break;
}
}

/// <summary>
/// Children are justified against this area's own baseline. The helper then folds this area's
/// extents into above and below.
/// </summary>
public void Justify(Dalronia.Xml.FO.Borders.ScaledLength baseline, ref double above, ref double below, int level, int mode, double shift)
{
if (children != null)
{
foreach (FormattingObject child in children)
child.Justify(alignment.Baseline, ref above, ref below, level, mode, shift);
}
LayoutHelper.UpdateVerticalExtents(this, shift, alignment, level, mode, ref above, ref below);
}

public virtual void AddBreaks(BreakChain chain)
{
foreach (FormattingObject child in children)
child.AddBreaks(chain);
}

/// <summary>
/// Returns a single debug entry for this area's outer box. With scaled set, its length is built
/// from the font and font size; otherwise the aligned baseline is used.
/// </summary>
public System.Collections.ArrayList GetLines(bool scaled)
{
System.Collections.ArrayList list = new System.Collections.ArrayList();
Dalronia.Xml.FO.Debug.Painting.DebugEntry box = new Dalronia.Xml.FO.Debug.Painting.DebugEntry();
box.Box = offsets.OuterArea;
box.Y = 0.0;
if (scaled)
box.Length = new Dalronia.Xml.FO.Borders.ScaledLength(new Dalronia.Xml.FO.Borders.TextDirection(0,
writingMode), Font.Metrics, alignment.Baseline.Direction, FontSize);
else box.Length = alignment.Baseline;
list.Add(box);
return list;
}

/// <summary>
/// raise gains the same shift and font-size offset that Process applies. The sign of step gives the
/// drawing direction. When it is positive, the element spans from position + offset -
/// FinalArea.Start to position + offset + FinalArea.End; when it is not, the span is mirrored
/// around position.
/// </summary>
public void ApplyDecorations(Dalronia.Xml.FO.Borders.DecorationBuilder decorations, double position, double step, double raise)
{
raise += alignment.Shift + alignment.FontSize;
if (step > 0)
decorations.BeginElement(element, position + offset -
offsets.FinalArea.Start, borders.Start.Space,
position + offset + offsets.FinalArea.End, borders.End.Space,
raise, false, writingMode.IsVertical);
else
decorations.BeginElement(element, position - offset - offsets.FinalArea.End,
borders.End.Space,
position - offset + offsets.FinalArea.Start, borders.Start.Space,
raise, false, writingMode.IsVertical);
// This compares references, so only the exact Orientation instance the parent uses counts as
// unchanged. For a changed orientation, step is negated, so children are decorated in the opposite
// direction. For example, with step 1, offset 5 and Start 2, the same-orientation case moves
// position by 3.
if ((object)writingMode == (object)parent.BlockProgression)
position += step * (offset - offsets.Start);
else
{
position += step * (offset + offsets.Start);
step = -step;
}
if (children != null)
for (int i = 0; i < children.Count; i++)
{
FormattingObject child = children[i] as FormattingObject;
if (child != null && child.Behavior.IsBlock)
child.ApplyDecorations(decorations, position, step, raise);
}
decorations.EndElement(element);
}

/// <summary>
/// The tail is built with the protected constructor, so its borders and offsets come only from the
/// clones made below. If first is not yet a child, it is inserted just after after. When after is
/// also absent, IndexOf returns -1 and first goes in at index 0. Every child from first onward is
/// moved to the tail and re-parented. For example, children [a, b, c] with first b leave [a] here
/// and [b, c] in the tail.
/// </summary>
public override AreaBase Split(AlignmentContext after, AlignmentContext first, int level)
{
InlineArea tail = new InlineArea(element, parent, tracker.Context);
tail.resolved = resolved;
tail.noContent = false;
tail.complete = complete;
complete = false;
tail.offset = offset;
tail.offsets = offsets.Clone();
tail.borders = borders.Clone();
tail.children = new System.Collections.ArrayList();

tail.startLength = startLength;
tail.endLength = endLength;

// The shaper from the last Format call is shared, not copied, between head and tail.
tail.layout = layout;
if(children.IndexOf(first)==-1)
children.Insert(children.IndexOf(after) + 1, first);
for (int i = children.IndexOf(first); i < children.Count; i++)
{
AlignmentContext child = children[i] as AlignmentContext;
child.Parent = tail;
tail.children.Add(child);
}
children.RemoveRange(children.IndexOf(first), children.Count - children.IndexOf(first));
return tail;
}

public override bool Adjust(bool atLineBreak, Dalronia.Core.FuzzyNumber available, bool force)
{
// If both CanBreak and CanStretch are set, the base adjustment is skipped and false is returned.
if (CanBreak && CanStretch)
return false;
return base.Adjust(atLineBreak, available, force);
}

public override bool IsDirty {
get { return resolved; }
set { resolved = value; }
}

public override double Offset {
get { return offset; }
set { offset = value; }
}

public override AreaKind Display {
get { return AreaClasses.Inline; }
}

public override bool IsPositioned {
get { return false; }
}

public override bool CanBreak {
get { return noContent; }
set { noContent = value; }
}

public override bool CanStretch {
get { return complete; }
set { complete = value; }
}

public override void Process(Dalronia.Xml.FO.Core.Formatting.Backgrounds.AreaRenderer renderer, Dalronia.Core.Point2D origin)
{
LayoutHelper.ApplyPositionOffset(ref origin, element, this);
// The origin moves along the parent's block-progression start vector by this area's offset from
// the parent's flow start. It then moves back along the writing mode's end vector by the same
// shift and font size used in ApplyDecorations.
renderer.Render(this, origin + (offset - parent.FlowRange.Start) * parent.BlockProgression.StartVector - (alignment.Shift + alignment.FontSize) * writingMode.EndVector);
}

public override BreakFlag Format(LayoutState state, ContentCursor cursor)
{
// Keeps the breaker of the state being formatted, which Shaper exposes and Split shares.
layout = state.Breaker;
return base.Format(state, cursor);
}

public override bool Width(LayoutState state, ContentCursor cursor, bool commit)
{
// During measurement CanBreak is true and CanStretch false. CanStretch is set to true only after
// the children have been handled.
CanBreak = true;
CanStretch = false;
Begin(state);
tracker.ApplyKeepTogether(ref state.Run);
LayoutItem last = null;
Dalronia.Core.FloatBounds constraint;
bool placed = false;
if (cursor.IsFinished())
{
// The loop runs while cursor.IsFinished() returns true. A step that yields no child box skips that
// content instead.
while (cursor.IsFinished())
{
ContentCursor next = cursor.Next(state);
AlignmentContext child = next.CreateBox(this, state);
if (child != null)
{
// Each child is measured on a cloned state. The last float entry and its constraint are captured
// before the child's Width call, so LayoutChildren can use them.
LayoutState childState = state.Clone();
last = state.Floats.Last;
constraint = state.Floats.Last.Constraint;
if (child.Width(childState, next, commit))
{
LayoutChildren(child, state, childState, last, constraint);
placed = true;
}
}
else
cursor.Skip();
}
}
else
cursor.Skip();
End(state);
// An area with no placed child still counts as placed if it has a start or end space, a non-empty
// start or end border, or a non-zero start or end spacing.
if (!placed)
placed = !Dalronia.Core.FuzzyNumber.IsNone(borders.Start.Space) ||
!Dalronia.Core.FuzzyNumber.IsNone(borders.End.Space) ||
!Dalronia.Xml.FO.Borders.BorderSpecification.IsEmpty(offsets.Lengths.Start) ||
!Dalronia.Xml.FO.Borders.BorderSpecification.IsEmpty(offsets.Lengths.End) ||
!Dalronia.Xml.FO.Borders.Spacing.IsZeroWidth(offsets.Spacing.Start) ||
!Dalronia.Xml.FO.Borders.Spacing.IsZeroWidth(offsets.Spacing.End);
CanStretch = true;
return placed;
}

public static AlignmentContext Create(Dalronia.Xml.FO.Formatting.Elements.FoElement source, AlignmentContext parentArea, LayoutState state)
{
return new InlineArea(parentArea, state.State, source);
}

/// <summary>
/// Decides at construction whether the referenced value is already known. page-number is always
/// known. page-number-citation-last is known once "#LastPage" is in PageInfo, and
/// index-page-citation-list never is. A variable is known when it has a value, and a citation is
/// known when its ref-id is found. Any other element name, and a citation with no ref-id, start
/// unknown.
/// </summary>
public class PageReference : InlineArea
{
private bool valueKnown;
/// <summary>
/// Stays NaN until Complete re-formats the area. From then on, GetLevelHeight adds the growth of
/// the main extent since that moment. For example, 20 then 26 adds 6.
/// </summary>
private double initialLength = Double.NaN;

public PageReference(AlignmentContext parentArea, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Dalronia.Xml.FO.Formatting.Elements.FoElement source)
: base(parentArea, renderer, source)
{
switch (source.Name.Name)
{
case "page-number":
valueKnown = true;
break;
case "page-number-citation":
case "page-number-citation-last":
case "index-page-citation-list":
case "variable":
if (source.Name.Name == "page-number-citation-last")
valueKnown = renderer.PageInfo["#LastPage", 1] != null;
else if (source.Name.Name == "index-page-citation-list")
valueKnown = false;
else if (source.Name.Name == "variable")
valueKnown = (source as Dalronia.Xml.FO.Formatting.Elements.VariableElement).HasValue;
else
{
ImageMarker refId = element[XslFoSchema.RefIdAttribute] as ImageMarker;
if (refId != null)
valueKnown = renderer.PageInfo[refId.ToString(), 1] != null;
}
break;
}
}

public override double GetLevelHeight(double length, LevelTable levels, int level)
{
if (!Double.IsNaN(initialLength))
return base.GetLevelHeight(length, levels, level) +
offsets.OuterArea.MainExtent - initialLength;
return base.GetLevelHeight(length, levels, level);
}

public static AlignmentContext Create(Dalronia.Xml.FO.Formatting.Elements.FoElement source, AlignmentContext parentArea, LayoutState state)
{
return new PageReference(parentArea, state.State, source);
}

/// <summary>
/// For an unknown value, a fitting area is re-formatted once Visit succeeds. When it does not fit,
/// index-page-citation-list returns false at once. A variable first registers its named page
/// parameter with the output, then the base completes and false is returned. Element names outside
/// the listed cases go straight to the base completion.
/// </summary>
public override bool Complete(LayoutState state, bool fits)
{
if (!valueKnown)
switch (element.Name.Name)
{
case "index-page-citation-list":
case "page-number-citation":
case "page-number-citation-last":
case "scaling-value-citation":
case "variable":
if (fits)
{
if (element.Visit(state))
{
// The extent before re-formatting is recorded here, for GetLevelHeight.
initialLength = offsets.OuterArea.MainExtent;
valueKnown = true;
Dalronia.Unicode.FlowNodeList nodes = new Dalronia.Unicode.FlowNodeList();
nodes.Add(element);
// Rebinding the parameter means the changes below are made on the clone, and the caller's
// reference is left unchanged.
state = state.Clone();
Dalronia.Unicode.TextFormat format = element.Measure(
null,
state.State.Config.Fonts.FontSize);
state.Breaker = new Dalronia.Unicode.TextShaper(
nodes, format, state.Resources, writingMode,
new Dalronia.Unicode.BidiRunResolver.RunFactory(BlockIterator.CloneFlowNode),
tracker.Context.Config.Fonts.FontSize);

// A fresh float chain and space specifiers give the re-format a clean line context holding only
// this area.
state.Floats = new BreakChain.SingleWidthChain(Double.NaN);
state.Floats.Add(state.Run, null, this);
tracker.ApplyKeepTogether(ref state.Run);
state.Initial = state.Final = state.Working = new SpaceSpecifier();
state.Current = new SpaceSpecifier(0, false, Dalronia.Core.FuzzyNumber.None);


// Old children are dropped so that Format rebuilds them from the now-known value.
children.Clear();
Format(state, element.CreateLayoutItem(state, null));

return base.Complete(state, fits);
}
// If Visit fails, fits is returned only when the base completion succeeds.
if (base.Complete(state, fits))
return fits;
return false;
}
if (element.Name.Name == "index-page-citation-list")
return false;
Dalronia.Xml.FO.Formatting.Elements.VariableElement variable = element as Dalronia.Xml.FO.Formatting.Elements.VariableElement;
if (variable != null)
{
KeywordAttribute name = variable[XslFoSchema.VarAttribute] as KeywordAttribute;
if (name != null)
{
Dalronia.Drawing.Document.Faces.PageParameter face = state.State.renderer.Output[name.Value];
if (face != null)
state.State.renderer.Output.RegisterParameter(face);
}
}
base.Complete(state, fits);
return false;
}
return base.Complete(state, fits);
}
}

/// <summary>
/// Lays out a single character as an inline. A warning is recorded at construction when the
/// character attribute is missing.
/// </summary>
public class CharacterInline : InlineArea
{
private Text characterText;

public CharacterInline(AlignmentContext parentArea, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Dalronia.Xml.FO.Formatting.Elements.FoElement source)
: base(parentArea, renderer, source)
{
KeywordAttribute character = element[XslFoSchema.CharacterAttribute] as KeywordAttribute;
if (character == null)
tracker.Diagnostics.Warnings.Add(new Dalronia.Core.Warning("Chracter value is not specified", "FO", ErrorLocation.Create(element)));
}


/// <summary>
/// Attribute type 0x02 returns atLineBreak and 0x03 returns false. Type 0x01 falls through to the
/// base adjustment, and any other type records a warning before doing the same.
/// </summary>
public override bool Adjust(bool atLineBreak, Dalronia.Core.FuzzyNumber available, bool force)
{
IAttributeValue suppress = element[XslFoSchema.SuppressAtLineBreakAttribute];
switch (suppress.Type)
{
case 0x02: return atLineBreak;
case 0x03: return false;
case 0x01: break;
default:
tracker.Diagnostics.Warnings.Add(new Dalronia.Core.Warning("Invalid suppres-at-line-break value.", "FO", ErrorLocation.Create(element)));
break;
}
return base.Adjust(atLineBreak, available, force);
}

/// <summary>
/// When a character is given and the word-space attribute has type 0x02, the character becomes a
/// text node and is shaped on its own cloned state. If no Text box results, or its Format is not
/// enabled, it is discarded. Otherwise it is appended to the children after the base Format.
/// </summary>
public override BreakFlag Format(LayoutState state, ContentCursor cursor)
{
KeywordAttribute character = element[XslFoSchema.CharacterAttribute] as KeywordAttribute;
if (character != null && element[XslFoSchema.TreatAsWordSpaceAttribute].Type == 0x02)
{
Dalronia.Xml.FO.Formatting.Elements.TextElement text = state.State.Factory.CreateTextNode(element, character.Value, null) as Dalronia.Xml.FO.Formatting.Elements.TextElement;
if (text != null)
{
LayoutState textState = state.Clone();
Dalronia.Unicode.FlowNodeList nodes = new Dalronia.Unicode.FlowNodeList();
nodes.Add(text);
state = state.Clone();
Dalronia.Unicode.TextFormat format = element.Measure(
null,
state.State.Config.Fonts.FontSize);
textState.Breaker = new Dalronia.Unicode.TextShaper(
nodes, format, textState.Resources, writingMode,
new Dalronia.Unicode.BidiRunResolver.RunFactory(BlockIterator.CloneFlowNode),
tracker.Context.Config.Fonts.FontSize);

textState.Floats = new BreakChain.SingleWidthChain(Double.NaN);
textState.Floats.Add(textState.Run, null, this);
tracker.ApplyKeepTogether(ref textState.Run);
textState.Initial = textState.Final = textState.Working = new SpaceSpecifier();
textState.Current = new SpaceSpecifier(0, false, Dalronia.Core.FuzzyNumber.None);


ContentCursor textCursor = text.CreateLayoutItem(textState, null);
characterText = (textCursor.CreateBox(this, textState) as Text);
if (characterText == null ||
!characterText.Format(textState, textCursor).Enabled)
characterText = null;
}
}
BreakFlag result = base.Format(state, cursor);
if (characterText != null)
children.Add(characterText);
return result;
}

/// <summary>
/// Before rendering, the children are replaced by the character's Text alone. When there was more
/// than one child and the first is a Text, its offset is subtracted. For example, 10 minus 3 gives
/// 7.
/// </summary>
public override void Process(Dalronia.Xml.FO.Core.Formatting.Backgrounds.AreaRenderer renderer, Dalronia.Core.Point2D origin)
{
if (characterText != null)
{
Text first = null;
if (children.Count>1)
first = children[0] as Text;
if (first != null)
characterText.Offset-=first.Offset;
children.Clear();
children.Add(characterText);
}
base.Process(renderer, origin);
}
}
}

/// <summary>
/// Inline inside a footnote. It reports the footnote display class and adds the footnote body to
/// the break chain.
/// </summary>
internal class LinkInline : InlineArea
{
public LinkInline(AlignmentContext parentArea, Dalronia.Xml.FO.Formatting.Elements.FoElement source, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer)
: base(parentArea, renderer, source)
{
}

/// <summary>
/// Only when CanStretch is set, the first footnote-body child of the element's parent is appended
/// as a positioned item after the children's breaks.
/// </summary>
public override void AddBreaks(BreakChain chain)
{
base.AddBreaks(chain);
if (CanStretch)
{
Dalronia.Xml.FO.Formatting.Elements.FoElement body = (
(element.Parent as Dalronia.Xml.FO.Formatting.Elements.FoElement)[0, XslFoSchema.FootnoteBodyElement]
as Dalronia.Xml.FO.Formatting.Elements.FoElement);
if (body != null)
chain.AppendItemPositioned(new Dalronia.Xml.FO.Layout.Markers.ElementItem(body));
}
}

public static AlignmentContext Create(Dalronia.Xml.FO.Formatting.Elements.FoElement source, AlignmentContext parentArea, LayoutState state)
{
// Only an element whose parent is a footnote becomes a LinkInline; any other element gets a plain
// InlineArea.
if (source.Parent.Name == XslFoSchema.FootnoteElement)
return new LinkInline(parentArea, source, state.State);
return new InlineArea(parentArea, state.State, source);
}

public override AreaKind Display {
get { return AreaClasses.Footnote; }
}

/// <summary>
/// A footnote element uses the base cursor. Any other element is wrapped in its parent's iterator,
/// with this element's own cursor set as the child.
/// </summary>
public override ContentCursor CreateCursor(LayoutState state, ContentCursor parentCursor)
{
if (element.Name == XslFoSchema.FootnoteElement)
return base.CreateCursor(state, parentCursor);
ContentIterator iterator = ((element.Parent as Dalronia.Xml.FO.Formatting.Elements.FoElement)
.CreateLayoutItem(state, parentCursor) as ContentIterator);
iterator.SetChild(base.CreateCursor(state, iterator), element);
return iterator;
}

/// <summary>
/// Iterates the first inline child of a source element and remembers the source as the anchor.
/// </summary>
public class Position: ContentIterator
{
internal Dalronia.Xml.FO.Formatting.Elements.FoElement anchorElement;

public static ContentCursor Factory(Dalronia.Xml.FO.Formatting.Elements.FoElement source, ContentCursor previous, LayoutState state)
{
// A positioned previous cursor is resumed by a BlockIterator over its element instead of starting
// a new Position.
if (previous != null && previous.IsPositioned)
return new BlockIterator(previous.Element, previous as ContentIterator, state);
return new Position(source);
}

public Position(Dalronia.Xml.FO.Formatting.Elements.FoElement source)
: base(source[0, XslFoSchema.InlineElement])
{
anchorElement = source;
}

public override AlignmentContext CreateBox(AlignmentContext parentArea, LayoutState state)
{
// Without inline content, an Anchor is built on the remembered anchor element; otherwise a
// LinkInline is built on that content.
if (ContentElement == null)
return new Anchor(parentArea, anchorElement, state.State);
return new LinkInline(parentArea, ContentElement, state.State);
}
}
}
}
