/*
 * Lays out boxes for MathML rows, paired subscripts and superscripts, tables and table rows. Each
 * Format override formats the element's children through FormatChild, then derives its own Ascent,
 * Descent and End, and places children by adjusting OffsetX and OffsetY. A table formats every row
 * first, and each row formats its cells, so cell sizes exist before the table sizes columns,
 * places and aligns cells, then fixes its own baseline and the row offsets. TableBox.Paint draws
 * the frame and rules from the column starts and line thickness that Format stored, so it depends
 * on Format having run first.
 */
namespace Dalronia.MathML {
internal class RowBox:BoxBase {
public RowBox(BoxBase parent,RowElement element):base(parent,element) {
}
/// <summary>
/// Ascent and Descent start at negative infinity so that the first child wins each max comparison.
/// Stretchy callouts are set aside and sized only after the other children have fixed the row's
/// extents.
/// </summary>
protected override void Format(Dalronia.Drawing.RenderContext context) {
RowElement row=this.Element as RowElement;
Ascent=Descent=double.NegativeInfinity;
System.Collections.ArrayList stretchy=new System.Collections.ArrayList();
BoxBase top=null;
BoxBase bottom=null;
for(int i=0;i<row.Contents.Count;i++) {
MathElement child=row.Contents[i] as MathElement;
BoxBase box=FormatChild(child,context);
if(box!=null) {
CalloutElement callout=box as CalloutElement;
if(callout!=null&&callout.IsStretchy) {
// The callout's position in the row is recorded before it is set aside.
callout.Index=i;
stretchy.Add(callout);
}
else {
// A child that raises the row's ascent becomes the top reference. For group or row boxes, the walk
// descends level by level into the child with the greatest ascent, so stretchy items measure
// against the innermost tallest box.
if(Ascent<box.Ascent) {
Ascent=box.Ascent;
top=box;
if(top is GroupElement) {
for(;(top is GroupElement||top is RowBox)&&top!=null;) {
double maxAscent=double.NegativeInfinity;
BoxBase highest=null;
foreach(BoxBase inner in top.Children) {
if(inner.Ascent>maxAscent) {
maxAscent=inner.Ascent;
highest=inner;
}
}
top=highest;
}
// A group with no children ends the walk on null, and the direct child is kept as the reference.
if(top==null) {
top=box;
}
}
}
// Same descent into nested groups as for the top reference, but following the greatest descent to
// find the bottom reference.
if(Descent<box.Descent) {
Descent=box.Descent;
bottom=box;
if(bottom is GroupElement) {
for(;(bottom is GroupElement||bottom is RowBox)&&bottom!=null;) {
double maxDescent=double.NegativeInfinity;
BoxBase lowest=null;
foreach(BoxBase inner in bottom.Children) {
if(inner.Descent>maxDescent) {
maxDescent=inner.Descent;
lowest=inner;
}
}
bottom=lowest;
}
if(bottom==null) {
bottom=box;
}
}
}
}
// Every non-null child adds its width to End, stretchy ones included, so the row width is the sum
// of its child widths.
End+=box.Width;
}
else {
// A null child resets both extents to zero, replacing whatever maxima were gathered before it.
Ascent=Descent=0d;
}
}
// When stretchy items are present, the row first grows above and below by a tenth of its height.
if(stretchy.Count>0) {
Ascent+=Height*0.1;
Descent+=Height*0.1;
foreach(CalloutElement item in stretchy) {
// A callout taller than the row scales both extents by the ratio. For example, target 20 against
// height 10 gives scale 1, which doubles ascent and descent, and that callout becomes both
// references. A height still at negative infinity is skipped.
if(item.TargetHeight>Height&&!double.IsNegativeInfinity(Height)) {
double scale=item.TargetHeight/Height-1d;
Ascent+=Ascent*scale;
Descent+=Descent*scale;
top=item;
bottom=item;
}
}
// The flag passed to Stretch is true only for the first callout in the list.
bool first=true;
if(top!=null&&bottom!=null) {
foreach(CalloutElement item in stretchy) {
item.Stretch(top,bottom,first);
first=false;
}
}
else {
// Without both references, the row extents simply grow to cover each callout's own ascent and
// descent.
foreach(CalloutElement item in stretchy) {
Ascent=System.Math.Max(Ascent,item.Ascent);
Descent=System.Math.Max(Descent,item.Descent);
}
}
// One unit of padding above and below is added only in rows that contain stretchy items.
double padding=1d;
Ascent+=padding;
Descent+=padding;
}
// The row takes its font from its first child box. An empty row gets a tiny nonzero size instead
// of zero.
if(Children.Count>0) {
Font=Children[0].Font;
}
else {
Ascent=Descent=Start=End=0.001;
}
}
}
internal class SubSupBox:BoxBase {
private double spacing;
public SubSupBox(BoxBase parent,MathSubSup element):base(parent,element) {
}
/// <summary>
/// Places the subscript below and the superscript above the base, both to the right of it after a
/// gap of one tenth of an em.
/// </summary>
protected override void Format(Dalronia.Drawing.RenderContext context) {
MathSubSup subSup=this.Element as MathSubSup;
BoxBase baseBox=FormatChild(subSup.BaseElement,context);
BoxBase subBox=FormatChild(subSup.Subscript,context);
BoxBase superBox=FormatChild(subSup.Superscript,context);
Font=baseBox.Font;
// If the base box has no font, one is looked up from this element's own font settings.
if(Font==null) {
FontDescriptor descriptor=new FontDescriptor(this.Element.Typeface,this.Element.FontSize,this.Element.FontStyle,
this.Element.FontFamily,this.Element.Context.Fonts);
bool found=true;
Font=context.FindFont(descriptor,49,false,ref found);
}
double em=FontDescriptor.GetFontSize(this.Element);
// The ex size is em times the font's x-height ratio, and is used to resolve the shift lengths.
double ex=em*Font.Metrics.GetXHeight();
double subShift=subSup.SubscriptShift.ToDouble(em,ex,0d);
double superShift=subSup.SuperscriptShift.ToDouble(em,ex,0d);
spacing=em/10d;
// The subscript drops by the larger of the requested shift and the base descent plus a quarter of
// the base height. For example, base height 12 and descent 3 give a drop of at least 6.
double down=System.Math.Max(subShift,baseBox.Height/4d+baseBox.Descent);
// The superscript rises by the larger of the requested shift and the base ascent minus a quarter
// of the base height plus its own descent. For example, ascent 9, height 12 and superscript
// descent 2 give at least 8.
double up=System.Math.Max(superShift,baseBox.Ascent+superBox.Descent-baseBox.Height/4d);
subBox.OffsetY+=down;
subBox.OffsetX+=baseBox.Width+spacing;
superBox.OffsetY-=up;
superBox.OffsetX+=baseBox.Width+spacing;
// The extents cover the base and both shifted scripts. The width adds the wider script and the
// gap.
Ascent=System.Math.Max(baseBox.Ascent,up+superBox.Ascent);
Descent=System.Math.Max(baseBox.Descent,subBox.Descent+down);
End=baseBox.Width+System.Math.Max(subBox.Width,superBox.Width)+spacing;
}
}
internal class TableBox:BoxBase {
/// <summary>
/// Per-column layout built by InitColumns during Format and read again by Paint.
/// </summary>
private ColumnInfo[] columns;
private double emSize;
private double exSize;
/// <summary>
/// One fifteenth of the x-height, set from the first row. It is used both for rule spacing and as
/// the painted stroke width.
/// </summary>
private double lineThickness;
public TableBox(BoxBase parent,MathTable element):base(parent,element) {
}
protected override void Format(Dalronia.Drawing.RenderContext context) {
MathTable table=this.Element as MathTable;
emSize=FontDescriptor.GetFontSize(this.Element);
double totalHeight=0d;
// Each row is formatted, then padded with half the row spacing on inner sides and the frame
// spacing on outer sides. The padding is added to the row's own ascent and descent.
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=FormatChild(table.Contents[r] as TableElement,context) as TableRowBox;
rowBox.OffsetX=0d;
// Font and ex size come from the first row only, so a table without rows leaves exSize and
// lineThickness at zero.
if(r==0) {
Font=rowBox.Font;
if(Font==null) {
FontDescriptor descriptor=new FontDescriptor(this.Element.Typeface,this.Element.FontSize,
this.Element.FontStyle,this.Element.FontFamily,this.Element.Context.Fonts);
bool found=true;
Font=context.FindFont(descriptor,49,false,ref found);
}
exSize=emSize*Font.Metrics.GetXHeight();
lineThickness=exSize/15.0d;
}
if(r>0) {
// The spacing between rows r-1 and r is split in half across the two rows. A rule between them
// adds half a line thickness to each side.
rowBox.TopSpacing=table.RowSpacing.ToDouble(r-1,emSize,exSize)/2.0d;
if(table.RowLines.ItemAt(r).Value!=0) {
rowBox.TopSpacing+=lineThickness/2.0d;
}
rowBox.Ascent+=rowBox.TopSpacing;
}
else {
// The first row's top and the last row's bottom take the frame's vertical spacing, plus a full
// line thickness when a frame is drawn.
rowBox.TopSpacing=table.FrameSpacing.Vertical.ToDouble(emSize,exSize,0d);
if(table.Frame.Value!=0) {
rowBox.TopSpacing+=lineThickness;
}
rowBox.Ascent+=rowBox.TopSpacing;
}
if(r<table.Contents.Count-1) {
rowBox.BottomSpacing=table.RowSpacing.ToDouble(r,emSize,exSize)/2.0d;
if(table.RowLines.ItemAt(r).Value!=0) {
rowBox.BottomSpacing+=lineThickness/2.0d;
}
rowBox.Descent+=rowBox.BottomSpacing;
}
else {
rowBox.BottomSpacing=table.FrameSpacing.Vertical.ToDouble(emSize,exSize,0d);
if(table.Frame.Value!=0) {
rowBox.BottomSpacing+=lineThickness;
}
rowBox.Descent+=rowBox.BottomSpacing;
}
// Total height sums the padded rows, and End starts as the widest row.
totalHeight+=rowBox.Height;
End=System.Math.Max(End,rowBox.End);
}
double tableWidth=table.Width.ToDouble(emSize,exSize,0d,0d);
double relativeTotal=InitColumns();
int firstColumn=0;
int lastColumn=table.ColumnCount-1;
// With labeled rows the outer columns hold labels. One side gets the minimum label spacing, and
// only the inner columns take part in table spacing.
if(table.HasLabeledRow) {
firstColumn=1;
lastColumn=table.ColumnCount-2;
if(table.Side.Value==0||table.Side.Value==2) {
columns[0].TrailingSpace=table.MinLabelSpacing.ToDouble(emSize,exSize,0d);
}
else {
columns[table.ColumnCount-1].LeadingSpace=table.MinLabelSpacing.ToDouble(emSize,exSize,0d);
}
}
// Inner column sides get half the column spacing, plus half a line thickness when a rule is drawn
// there. The outermost data sides get the horizontal frame spacing, plus a full thickness if
// framed.
for(int c=firstColumn;c<=lastColumn;c++) {
if(c>firstColumn) {
columns[c].LeadingSpace=table.ColumnSpacing.ToDouble(c-1,emSize,exSize)/2d;
if(table.ColumnLines.ItemAt(c).Value!=0) {
columns[c].LeadingSpace+=lineThickness/2d;
}
}
else {
columns[c].LeadingSpace=table.FrameSpacing.Horizontal.ToDouble(emSize,exSize,0d);
if(table.Frame.Value!=0) {
columns[c].LeadingSpace+=lineThickness;
}
}
if(c<lastColumn) {
columns[c].TrailingSpace=table.ColumnSpacing.ToDouble(c,emSize,exSize)/2.0d;
if(table.ColumnLines.ItemAt(c).Value!=0) {
columns[c].TrailingSpace+=lineThickness/2d;
}
}
else {
columns[c].TrailingSpace=table.FrameSpacing.Horizontal.ToDouble(emSize,exSize,0d);
if(table.Frame.Value!=0) {
columns[c].TrailingSpace+=lineThickness;
}
}
}
// Columns grow to fit each cell plus its side spacing. A cell spanning n columns divides its width
// evenly: width 30 over 3 columns asks 10 of columns c+1 and c+2, and the last of these also adds
// its trailing space.
for(int r=0;r<Children.Count;r++) {
BoxBase rowBox=Children[r] as TableRowBox;
for(int c=0;c<table.ColumnCount;c++) {
// Positions without a cell box are skipped.
BoxBase cellBox=rowBox.Children[c] as TableCellElement;
if(cellBox!=null) {
double cellWidth=cellBox.Width;
MathTableCell cell=cellBox.Element as MathTableCell;
if(cell.ColumnSpan.Value>1) {
cellWidth/=cell.ColumnSpan.Value;
for(int s=1;s<cell.ColumnSpan.Value;s++) {
columns[c+s].IsSpanned=true;
double spanWidth=cellWidth;
if(s==cell.ColumnSpan.Value-1) {
spanWidth+=columns[c+s].TrailingSpace;
}
if(spanWidth>columns[c+s].Width) {
columns[c+s].Width=spanWidth;
if(!columns[c+s].IsRelative) {
columns[c+s].IsStretchable=true;
}
}
}
}
cellWidth+=columns[c].LeadingSpace;
if(cell.ColumnSpan.Value==1) {
cellWidth+=columns[c].TrailingSpace;
}
if(cellWidth>columns[c].Width) {
columns[c].Width=cellWidth;
// A fixed column widened by content becomes stretchable, so it can absorb spare width later.
if(!columns[c].IsRelative) {
columns[c].IsStretchable=true;
}
}
}
}
}
double fixedWidth=0d;
for(int c=0;c<table.ColumnCount;c++) {
if(!columns[c].IsRelative) {
fixedWidth+=columns[c].Width;
}
}
// The table must be wide enough for each relative column's content to fit its fraction. For
// example, content 50 at fraction 0.25 needs width 200.
for(int c=0;c<table.ColumnCount;c++) {
if(columns[c].IsRelative) {
tableWidth=System.Math.Max(tableWidth,columns[c].Width/columns[c].Fraction);
}
}
// Fixed columns must fit in the share left after the fractions: fixed width 60 with fractions
// totalling 0.4 needs width 100. A total of exactly 1 skips this step, which avoids dividing by
// zero.
if(relativeTotal!=1d) {
tableWidth=System.Math.Max(tableWidth,fixedWidth/(1d-relativeTotal));
}
double stretchWidth=0d;
int stretchCount=0;
double columnsWidth=0d;
// Relative columns now take their fraction of the final width, while stretchable widths are
// totalled for distribution.
for(int c=0;c<table.ColumnCount;c++) {
if(columns[c].IsRelative) {
columns[c].Width=tableWidth*columns[c].Fraction;
}
else if(columns[c].IsStretchable) {
stretchCount+=1;
stretchWidth+=columns[c].Width;
}
columnsWidth+=columns[c].Width;
}
// Spare width goes to stretchable columns in proportion to their widths, or to all columns if none
// stretch. For example, spare 20 over stretchable widths 30 and 10 gives 15 and 5.
if(columnsWidth<tableWidth) {
if(stretchCount>0) {
for(int c=0;c<table.ColumnCount;c++) {
if(columns[c].IsStretchable) {
columns[c].Width+=(tableWidth-columnsWidth)*columns[c].Width/stretchWidth;
}
}
}
else {
for(int c=0;c<table.ColumnCount;c++) {
columns[c].Width+=(tableWidth-columnsWidth)*columns[c].Width/columnsWidth;
}
}
}
// Equal columns widens every non-label column to the widest one. This runs after distribution, so
// the sum can exceed tableWidth.
if(table.EqualColumns.Value) {
double widest=0d;
for(int c=firstColumn;c<=lastColumn;c++) {
widest=System.Math.Max(widest,columns[c].Width);
}
for(int c=firstColumn;c<=lastColumn;c++) {
columns[c].Width=widest;
}
}
// End is rebuilt as the running sum of column widths, which also gives each column's start.
End=0d;
for(int c=0;c<table.ColumnCount;c++) {
columns[c].Start=End;
End+=columns[c].Width;
}
for(int r=0;r<Children.Count;r++) {
BoxBase rowBox=Children[r] as TableRowBox;
for(int c=0;c<table.ColumnCount;c++) {
BoxBase cellBox=rowBox.Children[c] as TableCellElement;
if(cellBox!=null) {
cellBox.OffsetX=columns[c].Start+columns[c].LeadingSpace;
}
}
}
// Equal rows pads each row evenly above and below up to the tallest row's height.
if(table.EqualRows.Value) {
double tallest=0d;
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=Children[r] as TableRowBox;
if(rowBox.Height>tallest) {
tallest=rowBox.Height;
}
}
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=Children[r] as TableRowBox;
double extra=tallest-rowBox.Height;
rowBox.Ascent+=extra/2d;
rowBox.Descent+=extra/2d;
}
totalHeight=tallest*table.Contents.Count;
}
// Horizontal alignment is resolved from the cell first, then the row, then the table's per-column
// value. Value 0 keeps the cell at the left, 2 moves it by all the free space, and any other value
// centers it. Free space spans the covered columns minus the first leading and last trailing
// space.
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=Children[r] as TableRowBox;
TableElement rowElement=rowBox.Element as TableElement;
for(int c=0;c<table.ColumnCount;c++) {
TableCellElement cellBox=rowBox.Children[c] as TableCellElement;
if(cellBox!=null) {
MathTableCell cell=cellBox.Element as MathTableCell;
int columnAlign=0;
if(cell.ColumnAlign.IsSet) {
columnAlign=cell.ColumnAlign.ValueAt(0);
}
else if(rowElement.ColumnAlign.IsSet) {
columnAlign=rowElement.ColumnAlign.ValueAt(0);
}
else {
columnAlign=table.ColumnAlign.ValueAt(c);
}
if(columnAlign!=0) {
double free=columns[c].Width-columns[c].LeadingSpace-cellBox.Width;
int span=cell.ColumnSpan.Value;
for(int s=1;s<span;s++) {
free+=columns[c+s].Width;
}
free-=columns[c+span-1].TrailingSpace;
if(columnAlign==2) {
cellBox.OffsetX+=free;
}
else {
cellBox.OffsetX+=free/2d;
}
}
// Vertical alignment is resolved in the same order. For cells spanning several rows, values 3 and
// 4 become 2.
int rowAlign=0;
if(cell.RowAlign.IsSet) {
rowAlign=cell.RowAlign.ValueAt(0);
}
else if(rowElement.RowAlign.IsSet) {
rowAlign=rowElement.RowAlign.ValueAt(0);
}
else {
rowAlign=table.RowAlign.ValueAt(r);
}
int rowSpan=cell.RowSpan.Value;
if(rowSpan>1) {
if(rowAlign==3||rowAlign==4) {
rowAlign=2;
}
}
double shift;
// Value 0 aligns the cell's top with the row top inside its spacing, and 1 aligns bottoms across
// the spanned rows. Value 2 falls through to centering, and 3, 4 and unknown values leave the cell
// on the row baseline.
switch(rowAlign) {
case 3:
continue;
case 4:
continue;
case 0:
shift=rowBox.Ascent-rowBox.TopSpacing-cellBox.Ascent;
cellBox.OffsetY-=shift;
continue;
case 1:
shift=rowBox.Descent-cellBox.Descent;
// The bound stops spans that run past the last row from indexing beyond Children.
for(int s=1;s<rowSpan&&r+s<Children.Count;s++) {
shift+=Children[r+s].Height;
}
if(r+rowSpan-1<Children.Count) {
shift-=(Children[r+rowSpan-1] as TableRowBox).BottomSpacing;
}
cellBox.OffsetY+=shift;
continue;
case 2:
break;
default:
continue;
}
// The spanned height is this row without its top spacing plus the following rows, less the last
// row's bottom spacing. The cell's middle is moved to half of that height.
shift=rowBox.Height-rowBox.TopSpacing;
for(int s=1;s<rowSpan&&r+s<Children.Count;s++) {
shift+=Children[r+s].Height;
}
if(r+rowSpan-1<Children.Count) {
shift-=(Children[r+rowSpan-1] as TableRowBox).BottomSpacing;
}
cellBox.OffsetY-=rowBox.Ascent-rowBox.TopSpacing-shift/2d-cellBox.Ascent+cellBox.Height/2d;
}
}
}
// Row numbers count from 1, and negatives count from the end, so -1 with 4 rows gives 4.
// Out-of-range values become 0, meaning no specific row.
int alignRow=table.Align.RowNumber;
if(alignRow<0) {
alignRow+=table.Contents.Count+1;
}
if(alignRow>table.Contents.Count) {
alignRow=0;
}
// Align value 3 without a row on an odd row count uses the middle row, for example row 3 of 5.
if(table.Align.Value==3&&alignRow==0&&table.Contents.Count%2==1) {
alignRow=table.Contents.Count/2+1;
}
double offset=0d;
for(int r=0;r<alignRow-1;r++) {
offset+=Children[r].Height;
}
// Values 2 and 4 run the baseline through the middle of the chosen row, and 3 uses that row's
// baseline. Value 0 puts all rows above the chosen one into the ascent, and 1 puts them into the
// descent instead.
switch(table.Align.Value) {
case 2:
case 4:
if(alignRow>0) {
offset+=Children[alignRow-1].Height/2d;
Ascent=offset;
Descent=totalHeight-offset;
}
else {
// With no align row the offset is zero, so the table is split evenly about its baseline.
Ascent=(totalHeight-offset)/2d;
Descent=(totalHeight+offset)/2d;
}
break;
case 3:
if(alignRow>0) {
offset+=Children[alignRow-1].Ascent;
Ascent=offset;
Descent=totalHeight-offset;
}
else {
Ascent=(totalHeight-offset)/2d;
Descent=(totalHeight+offset)/2d;
}
break;
case 0:
Ascent=offset;
Descent=totalHeight-offset;
break;
case 1:
Ascent=totalHeight-offset;
Descent=offset;
break;
}
// Rows stack downward from the table top at -Ascent, and each row's baseline sits its descent
// above the running bottom.
double rowBottom=0d;
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=Children[r] as TableRowBox;
rowBottom+=rowBox.Height;
rowBox.OffsetY=rowBottom-Ascent-rowBox.Descent;
}
}
/// <summary>
/// Builds columns from the width list and repeats the last entry for any further columns. Relative
/// fractions are accumulated and clipped so that their total never passes 1: fractions 0.6 and 0.6
/// become 0.6 and 0.4. Relative entries past that point are treated as fixed. Returns the total
/// fraction.
/// </summary>
private double InitColumns() {
MathTable table=this.Element as MathTable;
columns=new ColumnInfo[table.ColumnCount];
for(int i=0;i<table.ColumnCount;i++) {
columns[i]=new ColumnInfo();
}
double relativeTotal=0d;
for(int c=0;c<table.ColumnCount;c++) {
if(c<table.ColumnWidth.Values.Count) {
ReferenceValue width=table.ColumnWidth.Values[c] as ReferenceValue;
if(width.IsRelative&&relativeTotal<1d) {
columns[c].IsRelative=true;
width.Resolve(emSize,exSize);
columns[c].Fraction=width.Fraction;
relativeTotal+=columns[c].Fraction;
if(relativeTotal>1d) {
columns[c].Fraction-=relativeTotal-1d;
relativeTotal=1d;
}
}
else {
columns[c].Width=width.ToDouble(emSize,exSize,0d,0d,0d);
}
}
else {
columns[c].IsRelative=columns[table.ColumnWidth.Values.Count-1].IsRelative;
if(columns[c].IsRelative&&relativeTotal<1d) {
columns[c].Fraction=columns[table.ColumnWidth.Values.Count-1].Fraction;
relativeTotal+=columns[c].Fraction;
if(relativeTotal>1d) {
columns[c].Fraction-=relativeTotal-1d;
relativeTotal=1d;
}
}
else {
columns[c].IsRelative=false;
columns[c].Width=columns[table.ColumnWidth.Values.Count-1].Width;
}
}
}
return relativeTotal;
}
/// <summary>
/// Draws the content, then the frame, column rules and row rules in the element's brush color.
/// </summary>
public override void Paint(Dalronia.Drawing.Document.Page.PaintSurface output,double pageHeight) {
base.Paint(output,pageHeight);
output.Path.SetLineWidth(lineThickness);
Dalronia.Drawing.Colors.BrushColor color=this.Element.Brush.GetColor(output.Resources);
output.Path.SetStrokeColor(color);
MathTable table=this.Element as MathTable;
output.Path.SetLineWidth(lineThickness);
double leftLabel=0d;
double rightLabel=0d;
int firstColumn=0;
int lastColumn=table.ColumnCount-1;
// Label columns lie outside the frame and the rules.
if(table.HasLabeledRow) {
leftLabel=columns[0].Width;
rightLabel=columns[table.ColumnCount-1].Width;
firstColumn=1;
lastColumn=table.ColumnCount-2;
}
// Frame value 2 is dashed, and the dash pattern is reset after stroking. The rectangle is inset by
// half a line thickness so the stroke stays inside the box.
if(table.Frame.Value!=0) {
if(table.Frame.Value==2) {
output.Path.SetDashPattern(new double[]{lineThickness*2d+2d,lineThickness+1d,0d});
}
// Page y grows upward, so pageHeight minus AbsoluteY is the baseline, and adding Ascent gives the
// top.
output.Path.MoveTo(AbsoluteX+lineThickness/2d+leftLabel,pageHeight-AbsoluteY+Ascent);
output.Path.LineTo(AbsoluteX+lineThickness/2d+leftLabel,pageHeight-AbsoluteY-Descent);
output.Path.LineTo(AbsoluteX+End-lineThickness/2d-rightLabel,pageHeight-AbsoluteY-Descent);
output.Path.LineTo(AbsoluteX+End-lineThickness/2d-rightLabel,pageHeight-AbsoluteY+Ascent);
output.Path.LineTo(AbsoluteX+lineThickness/2d+leftLabel,pageHeight-AbsoluteY+Ascent);
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
if(table.Frame.Value==2) {
output.Path.SetDashPattern(new double[1]);
}
}
bool noLines=false;
bool dashed=false;
bool solid=false;
// A single column-lines value applies to every gap, so all lines go into one path that is stroked
// once. Otherwise each gap reads entry c-1 and is stroked on its own.
if(table.ColumnLines.Values.Count==1) {
if(table.ColumnLines.ItemAt(0).Value==0) {
noLines=true;
}
else if(table.ColumnLines.ItemAt(0).Value==2) {
dashed=true;
}
else {
solid=true;
}
}
if(dashed) {
output.Path.SetDashPattern(new double[]{lineThickness*2d+2d,lineThickness+1d,0d});
}
for(int c=firstColumn+1;c<=lastColumn&&!noLines;c++) {
bool drawLine=true;
if(!solid&&!dashed) {
drawLine=!(table.ColumnLines.ItemAt(c-1).Value==0);
if(drawLine&&table.ColumnLines.ItemAt(c-1).Value==2) {
output.Path.SetDashPattern(new double[]{lineThickness*2d+2d,lineThickness+1d,0d});
}
}
if(drawLine) {
// A spanned column gets a rule only in rows where it holds its own cell, so rules do not cross
// spanning cells.
if(!columns[c].IsSpanned) {
output.Path.MoveTo(AbsoluteX+columns[c].Start,pageHeight-AbsoluteY+Ascent+lineThickness);
output.Path.LineTo(AbsoluteX+columns[c].Start,pageHeight-AbsoluteY-Descent-lineThickness);
}
else {
for(int r=0;r<table.Contents.Count;r++) {
TableRowBox rowBox=Children[r] as TableRowBox;
if(rowBox.Children[c] is TableCellElement) {
output.Path.MoveTo(AbsoluteX+columns[c].Start,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
output.Path.LineTo(AbsoluteX+columns[c].Start,pageHeight-rowBox.AbsoluteY-rowBox.Descent);
}
}
}
if(!dashed&&!solid) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
}
if(!dashed&&table.ColumnLines.ItemAt(c-1).Value==2) {
output.Path.SetDashPattern(new double[1]);
}
}
}
if(solid) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
}
else if(dashed) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
output.Path.SetDashPattern(new double[1]);
}
noLines=false;
dashed=false;
solid=false;
// Row rules follow the same single-value or per-gap scheme, using entry r-1 for the line above row
// r.
if(table.RowLines.Values.Count==1) {
if(table.RowLines.ItemAt(0).Value==0) {
noLines=true;
}
else if(table.RowLines.ItemAt(0).Value==2) {
dashed=true;
}
else {
solid=true;
}
}
if(dashed) {
output.Path.SetDashPattern(new double[]{lineThickness*2d+2d,lineThickness+1d,0d});
}
for(int r=1;r<Children.Count&&!noLines;r++) {
bool drawLine=true;
if(!solid&&!dashed) {
drawLine=!(table.RowLines.ItemAt(r-1).Value==0);
if(drawLine&&table.RowLines.ItemAt(r-1).Value==2) {
output.Path.SetDashPattern(new double[]{lineThickness*2d+2d,lineThickness+1d,0d});
}
}
if(drawLine) {
TableRowBox rowBox=Children[r] as TableRowBox;
// In rows with span references, the rule is drawn only above columns that hold a cell. A segment
// in the last column runs to the table's right end.
if(!rowBox.HasSpannedCells) {
output.Path.MoveTo(AbsoluteX+lineThickness+leftLabel,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
output.Path.LineTo(AbsoluteX-lineThickness+End-rightLabel,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
}
else {
for(int c=firstColumn;c<=lastColumn;c++) {
if(rowBox.Children[c] is TableCellElement) {
if(c!=table.ColumnCount-1) {
output.Path.MoveTo(AbsoluteX+columns[c].Start,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
output.Path.LineTo(AbsoluteX+columns[c+1].Start,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
}
else {
output.Path.MoveTo(AbsoluteX+columns[c].Start,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
output.Path.LineTo(AbsoluteX+End,pageHeight-rowBox.AbsoluteY+rowBox.Ascent);
}
}
}
}
if(!dashed&&!solid) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
}
if(!dashed&&table.RowLines.ItemAt(r-1).Value==2) {
output.Path.SetDashPattern(new double[1]);
}
}
}
if(solid) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
}
else if(dashed) {
output.Path.Draw(Dalronia.Drawing.Document.PenStyles.Stroke);
output.Path.SetDashPattern(new double[1]);
}
}
public double LineThickness {
get {
return lineThickness;
}
}
/// <summary>
/// Width includes the column's side spacing, and Start is its left edge. Fraction matters only for
/// relative columns.
/// </summary>
private class ColumnInfo {
public double Width;
public double Start;
public double LeadingSpace;
public double TrailingSpace;
public bool IsRelative;
public double Fraction;
public bool IsStretchable;
public bool IsSpanned;
}
}
internal class TableRowBox:BoxBase {
/// <summary>
/// Read by TableBox.Paint to break row rules around spans.
/// </summary>
public bool HasSpannedCells=false;
/// <summary>
/// Set by TableBox after formatting and already included in Ascent and Descent.
/// </summary>
public double TopSpacing;
public double BottomSpacing;
public TableRowBox(BoxBase parent,TableElement element):base(parent,element) {
}
/// <summary>
/// Row extents come from single-row cells. A cell spanning n rows contributes height/n, centered by
/// growing ascent and descent equally. Span references in later rows contribute that same share and
/// mark the row as having spanned cells.
/// </summary>
protected override void Format(Dalronia.Drawing.RenderContext context) {
TableElement row=this.Element as TableElement;
Ascent=double.NegativeInfinity;
Descent=double.NegativeInfinity;
for(int i=0;i<row.Contents.Count;i++) {
MathTableCell cell=row.Contents[i] as MathTableCell;
BoxBase cellBox=FormatChild(cell,context);
if(cell!=null) {
End+=cellBox.Width;
if(cell.RowSpan.Value==1) {
Ascent=System.Math.Max(Ascent,cellBox.Ascent);
Descent=System.Math.Max(Descent,cellBox.Descent);
}
else {
// For example, height 30 spanning 3 rows gives 10. Against a row height of 8, ascent and descent
// each grow by 1.
cell.Height=cellBox.Height/cell.RowSpan.Value;
if(cell.Height>Height) {
// If nothing has set the row's extents yet, the share is split evenly about the baseline.
if(double.IsNegativeInfinity(Height)) {
Ascent=cell.Height/2.0d;
Descent=cell.Height/2.0d;
}
else {
Ascent+=(cell.Height-Height)/2.0d;
Descent+=(cell.Height-Height)/2.0d;
}
}
}
}
else {
CellSpanReference reference=row.Contents[i] as CellSpanReference;
if(reference!=null) {
if(reference.Cell.Height>Height) {
if(double.IsNegativeInfinity(Height)) {
Ascent=reference.Cell.Height/2.0d;
Descent=reference.Cell.Height/2.0d;
}
else {
Ascent+=(reference.Cell.Height-Height)/2.0d;
Descent+=(reference.Cell.Height-Height)/2.0d;
}
}
HasSpannedCells=true;
}
}
}
if(Children.Count>0) {
Font=Children[0].Font;
}
else {
Ascent=Descent=Start=End=0.001;
}
}
}
}
