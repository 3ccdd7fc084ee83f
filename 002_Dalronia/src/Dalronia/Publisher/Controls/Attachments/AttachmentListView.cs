/*
 * Shows the embedded files of a Document as owner-drawn tiles in a ListView, with a context menu
 * for sorting, opening a file and browsing to its folder. Assigning Document clears the old tiles
 * and creates one AttachmentItem per embedded-file entry, each tied to this control through Owner.
 * Each DrawItem event sets up the static AttachmentItemPainter with the event's Graphics before
 * the tile is painted. The sort menu updates sortOrder before calling Sort, because
 * AttachmentItemComparer reads the order from the items' owner at compare time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Media;
using System.Windows.Forms;
using Dalronia.Publisher.Controls.Properties;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Collections;
namespace Dalronia.Publisher.Controls.Attachments {
	using Graphics = System.Drawing.Graphics;
/// <summary>
/// Runs in tile view with OwnerDraw set by InitializeComponent, so all visible content comes from
/// HandleDrawItem and the painter.
/// </summary>
class AttachmentListView : ListView {
Document document;
/// <summary>
/// Holds a bitmap of each loaded item's icon, keyed by item; entries are added in LoadItems.
/// </summary>
Dictionary<AttachmentItem, Image> itemImages;
/// <summary>
/// Maps each sort menu item to its ascending order at index 0 and its descending order at index 1;
/// HandleSortClick relies on that index layout.
/// </summary>
Dictionary<ToolStripMenuItem, AttachmentSortOrder[]> sortOrderPairs;
ToolStripMenuItem nameMenuItem, sizeMenuItem, typeMenuItem, descriptionMenuItem,
openFileMenuItem, browseFolderMenuItem;
ToolStripMenuItem[] sortMenuItems;
/// <summary>
/// Read by AttachmentItemComparer through SortOrder and changed only by HandleSortClick; it starts
/// as Unsorted.
/// </summary>
AttachmentSortOrder sortOrder;
public Document Document {
get {
return document;
}
// Clearing runs before the field changes, so it sees the previous document; ClearItems returns
// early when that was null, and LoadItems then adds tiles for the new value.
set {
ClearItems();
document = value;
LoadItems();
}
}
public AttachmentSortOrder SortOrder {
get {
return sortOrder;
}
}
/// <summary>
/// Hooks up drawing, resizing, selection and double-click events, builds the context menu, and
/// fills the sort-order map used by the sort handler.
/// </summary>
public AttachmentListView() {
InitializeComponent();

// The comparer is set here, but the list stays in load order until Sort is called from the sort
// menu; Unsorted makes every pair compare equal.
ListViewItemSorter = new AttachmentItemComparer();
DrawItem += HandleDrawItem;
// Each tile spans the control's width minus 5 pixels and is 68 pixels tall; HandleResize reapplies
// this rule.
TileSize = new Size(this.Width - 5, 68);
ResizeRedraw = true;
Resize += HandleResize;
itemImages = new Dictionary<AttachmentItem, Image>();
SelectedIndexChanged += HandleSelectedIndexChanged;
MouseDoubleClick += HandleMouseDoubleClick;
sortOrder = AttachmentSortOrder.Unsorted;
nameMenuItem = new ToolStripMenuItem("Name", null, HandleSortClick);
sizeMenuItem = new ToolStripMenuItem("Size", null, HandleSortClick);
typeMenuItem = new ToolStripMenuItem("Type", null, HandleSortClick);
descriptionMenuItem = new ToolStripMenuItem("Description", null, HandleSortClick);
openFileMenuItem = new ToolStripMenuItem("Open file...", null, HandleOpenFileClick);
browseFolderMenuItem = new ToolStripMenuItem("Browse containing folder...", null, HandleBrowseFolderClick);
// This array sets the order of entries under "Sort by" and is also the set whose images
// ClearSortImages resets.
sortMenuItems = new ToolStripMenuItem[] { descriptionMenuItem, nameMenuItem, sizeMenuItem, typeMenuItem };
var sortByMenuItem = new ToolStripMenuItem("Sort by", null, sortMenuItems);
ContextMenuStrip = new ContextMenuStrip();
ContextMenuStrip.Items.Add(sortByMenuItem);
ContextMenuStrip.Items.Add(new ToolStripSeparator());
ContextMenuStrip.Items.Add(browseFolderMenuItem);
ContextMenuStrip.Items.Add(openFileMenuItem);
ContextMenuStrip.Opened += HandleContextMenuOpened;
sortOrderPairs = new Dictionary<ToolStripMenuItem, AttachmentSortOrder[]>();
sortOrderPairs[nameMenuItem] = new AttachmentSortOrder[] { AttachmentSortOrder.NameAscending, AttachmentSortOrder.NameDescending };
sortOrderPairs[sizeMenuItem] = new AttachmentSortOrder[] { AttachmentSortOrder.SizeAscending, AttachmentSortOrder.SizeDescending };
sortOrderPairs[typeMenuItem] = new AttachmentSortOrder[] { AttachmentSortOrder.TypeAscending, AttachmentSortOrder.TypeDescending };
sortOrderPairs[descriptionMenuItem] = new AttachmentSortOrder[] { AttachmentSortOrder.DescriptionAscending, AttachmentSortOrder.DescriptionDescending };
DoubleBuffered = true;
}
public AttachmentListView(IContainer container) : this() {
container.Add(this);
}
/// <summary>
/// Items are cleared only when a document was set; with none there is nothing of this control's own
/// to remove.
/// </summary>
void ClearItems() {
if (document == null) {
return;
}
Items.Clear();
}
/// <summary>
/// Wraps the batch of additions in SuspendLayout and ResumeLayout. When the document has no
/// embedded-files name tree, no tiles are added.
/// </summary>
void LoadItems() {
if (document == null) {
return;
}
SuspendLayout();
if (document.Names.EmbeddedFiles != null) {
for (int i = 0; i < document.Names.EmbeddedFiles.Items.Count; i++) {
var item = new AttachmentItem(document.Names.EmbeddedFiles.Items[i]);
// Owner must be set before any sort, because the comparer throws for items with different owners
// and reads SortOrder through it.
item.Owner = this;
itemImages[item] = item.Icon.ToBitmap();
Items.Add(item);
}
}
ResumeLayout();
}
/// <summary>
/// Removes the arrow from every sort entry so that only the entry just clicked shows one.
/// </summary>
void ClearSortImages() {
for (int i = 0; i < sortMenuItems.Length; i++) {
sortMenuItems[i].Image = null;
}
}
/// <summary>
/// A null item or a path with no file plays the exclamation sound or does nothing, and no process
/// is started. Any exception from Process.Start is caught and reported as a warning box.
/// </summary>
void OpenAttachment(AttachmentItem item) {
if (item == null) {
return;
}
string path = item.Path;
if (!File.Exists(path)) {
SystemSounds.Exclamation.Play();
return;
}
try {
Process.Start(path);
} catch {
MessageBox.Show("Could not open selected attachment: no application is associated with it", "Warning",
MessageBoxButtons.OK, MessageBoxIcon.Warning);
}
}
/// <summary>
/// Keeps tiles as wide as the control; ResizeRedraw makes the control repaint after the new size
/// applies.
/// </summary>
void HandleResize(object sender, EventArgs e) {
TileSize = new Size(this.Width - 5, 68);
}
void HandleDrawItem(object sender, DrawListViewItemEventArgs e) {
// Initialize must come first, because DrawItem draws on the Graphics and uses the line and header
// measures stored there.
AttachmentItemPainter.Initialize(e.Graphics);
AttachmentItem item = e.Item as AttachmentItem;
if (item == null) {
return;
}
AttachmentItemPainter.DrawItem(SelectedIndices.Contains(e.ItemIndex), item, e.Bounds, new Padding(4), Width);
}
/// <summary>
/// Repaints the whole control so each tile is drawn again with its current selection state, which
/// the painter takes from SelectedIndices.
/// </summary>
void HandleSelectedIndexChanged(object sender, EventArgs e) {
Refresh();
}
void HandleMouseDoubleClick(object sender, MouseEventArgs e) {
if (e.Button != MouseButtons.Left) {
return;
}
// A double-click on empty space gives no item, and OpenAttachment ignores null.
AttachmentItem item = GetItemAt(e.X, e.Y) as AttachmentItem;
OpenAttachment(item);
}
void HandleOpenFileClick(object sender, EventArgs e) {
AttachmentItem item = FocusedItem as AttachmentItem;
OpenAttachment(item);
}
void HandleSortClick(object sender, EventArgs e) {
ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
if (menuItem == null) {
return;
}
ClearSortImages();
// Toggle rule: when this entry's ascending order is active, it switches to descending with a down
// arrow. Otherwise (another entry's order, Unsorted, or this entry's descending order) it sets
// ascending with an up arrow. So Name, Name, Name goes ascending, descending, ascending.
if (sortOrder == sortOrderPairs[menuItem][0]) {
sortOrder = sortOrderPairs[menuItem][1];
menuItem.Image = (Image)ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.sort_down_24.png");
} else {
sortOrder = sortOrderPairs[menuItem][0];
menuItem.Image = (Image)ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.sort_up_24.png");
}
// Sort reruns the comparer, which now reads the updated sortOrder.
Sort();
}
/// <summary>
/// Tries three targets in turn: select the file in Explorer, open the path as a folder, or open the
/// path's parent folder. Paths are quoted so spaces stay in one argument.
/// </summary>
void HandleBrowseFolderClick(object sender, EventArgs e) {
AttachmentItem item = null;
if (FocusedItem != null) {
item = FocusedItem as AttachmentItem;
}
if (item == null) {
return;
}
if (File.Exists(item.Path)) {
Process.Start("explorer.exe", "/select,\"" + item.Path + "\"");
return;
}
DirectoryInfo directory = new DirectoryInfo(item.Path);
if (directory == null) {
return;
}
if (Directory.Exists(directory.FullName)) {
Process.Start("explorer.exe", "\"" + directory.FullName + "\"");
return;
}
if (Directory.Exists(directory.Parent.FullName)) {
Process.Start("explorer.exe", "\"" + directory.Parent.FullName + "\"");
}
}
/// <summary>
/// Sets the enabled state of the open and browse entries from the focused item. With no focused
/// item it returns early and leaves both entries as they were when the menu last opened.
/// </summary>
void HandleContextMenuOpened(object sender, EventArgs e) {
AttachmentItem item = null;
if (FocusedItem != null) {
item = FocusedItem as AttachmentItem;
}
if (item == null) {
return;
}
if (!File.Exists(item.Path)) {
openFileMenuItem.Enabled = false;
} else {
openFileMenuItem.Enabled = true;
}
DirectoryInfo directory = new DirectoryInfo(item.Path);
if (directory == null) {
return;
}
// Browse stays enabled when either the path or its parent is a directory, matching the fallbacks
// in HandleBrowseFolderClick.
if (!Directory.Exists(directory.FullName) && !Directory.Exists(directory.Parent.FullName)) {
browseFolderMenuItem.Enabled = false;
return;
}
browseFolderMenuItem.Enabled = true;
}
protected override void Dispose(bool disposing) {
if (disposing && components != null) {
components.Dispose();
}
base.Dispose(disposing);
}
/// <summary>
/// Unsorted is the starting order, and the comparer treats every pair as equal under it.
/// </summary>
public enum AttachmentSortOrder {
NameAscending,
NameDescending,
SizeAscending,
SizeDescending,
TypeAscending,
TypeDescending,
DescriptionAscending,
DescriptionDescending,
Unsorted
}
public class AttachmentItem : ListViewItem {
AttachmentListView owner;
string name, path, type, sizeDisplay;
long size;
string description;
System.Drawing.Icon icon;
public AttachmentItem(EmbeddedFileEntry entry) {
this.description = entry.Description;
}
public AttachmentListView Owner {
get {
return owner;
}
set {
owner = value;
}
}
public string Name {
get {
return name;
}
}
public string Type {
get {
return type;
}
}
public string SizeDisplay {
get {
return sizeDisplay;
}
}
public long Size {
get {
return size;
}
}
public string Description {
get {
return description;
}
}
public string Path {
get {
return path;
}
}
public System.Drawing.Icon Icon {
get {
return icon;
}
}
}
/// <summary>
/// Both arguments must be AttachmentItems with the same Owner, or an ArgumentException is thrown,
/// since the active order is read from the first item's owner.
/// </summary>
public class AttachmentItemComparer : System.Collections.IComparer {
public int Compare(object x, object y) {
AttachmentItem first = x as AttachmentItem;
AttachmentItem second = y as AttachmentItem;
if (first == null || second == null) {
throw new ArgumentException("AttachmentItem type objects only allowed for comparison");
}
if (first.Owner != second.Owner) {
throw new ArgumentException
("AttachmentItem type objects from the same parentattachment list only allowed for comparison");
}
int result;
switch (first.Owner.SortOrder) {
case AttachmentSortOrder.NameAscending:
return string.Compare(first.Name, second.Name);
case AttachmentSortOrder.NameDescending:
// Descending cases reverse the ascending result and clamp it to -1, 0 or 1; for example, a
// string.Compare result of 1 becomes -1.
result = string.Compare(first.Name, second.Name);
if (result > 0) {
return -1;
}
if (result < 0) {
return 1;
}
return 0;
case AttachmentSortOrder.SizeAscending:
if (first.Size > second.Size) {
return 1;
}
if (first.Size < second.Size) {
return -1;
}
return 0;
case AttachmentSortOrder.SizeDescending:
if (first.Size > second.Size) {
return -1;
}
if (first.Size < second.Size) {
return 1;
}
return 0;
case AttachmentSortOrder.TypeAscending:
return string.Compare(first.Type, second.Type);
case AttachmentSortOrder.TypeDescending:
result = string.Compare(first.Type, second.Type);
if (result > 0) {
return -1;
}
if (result < 0) {
return 1;
}
return 0;
case AttachmentSortOrder.DescriptionAscending:
return string.Compare(first.Description, second.Description);
case AttachmentSortOrder.DescriptionDescending:
result = string.Compare(first.Description, second.Description);
if (result > 0) {
return -1;
}
if (result < 0) {
return 1;
}
return 0;
// Returning 0 for every pair leaves the existing order to the ListView's sort.
case AttachmentSortOrder.Unsorted:
return 0;
default:
throw new ArgumentException("Invalid sort order type");
}
}
}
/// <summary>
/// Sets up a single column with no header, full-row selection, single selection, owner drawing and
/// tile view.
/// </summary>
void InitializeComponent() {
this.columnHeader = new System.Windows.Forms.ColumnHeader();
this.SuspendLayout();
this.BackColor = System.Drawing.SystemColors.Window;
this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
this.columnHeader
});
this.FullRowSelect = true;
this.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
this.MultiSelect = false;
this.OwnerDraw = true;
this.View = System.Windows.Forms.View.Tile;
this.ResumeLayout(false);
}
IContainer components;
ColumnHeader columnHeader;
}
/// <summary>
/// Paints one attachment tile. It holds the Graphics and text measures in static fields, so
/// Initialize must run before each DrawItem call.
/// </summary>
internal static class AttachmentItemPainter {
static Graphics graphics;
static int headerWidth = 0, lineHeight = 0;
/// <summary>
/// Shortens text one character at a time with "..." at the end until it fits maxWidth. For example,
/// "abcdef" becomes "abcde...", then "abcd...", and so on. If nothing fits, it ends at "...".
/// </summary>
static string TruncateText(string text, Font font, int maxWidth) {
var builder = new System.Text.StringBuilder(text);
int position = builder.Length;
while (TextRenderer.MeasureText(builder.ToString(), font).Width > maxWidth && position > 0) {
if (position == builder.Length) {
builder.Remove(builder.Length - 1, 1);
builder.Insert(position -= 1, "...");
} else {
// Once the ellipsis is in place, this removes the character before it together with the three
// dots, then inserts the dots again one place further left.
builder.Remove(position -= 1, 4);
builder.Insert(position, "...");
}
}
return builder.ToString();
}
/// <summary>
/// Places the icon inset by twice the padding, with four header/value rows to its right. With
/// Padding(4), the icon sits at bounds plus (8, 8). Rows are lineHeight apart, and the value column
/// is headerWidth to the right of the header column.
/// </summary>
static void CalculateLayout(out PointF iconLocation, out Point line1Header, out Point line1Value, out Point line2Header, out Point line2Value,
out Point line3Header, out Point line3Value, out Point line4Header, out Point line4Value, Rectangle bounds, Image icon, Padding padding) {
iconLocation = new PointF(bounds.X + padding.Left * 2, bounds.Y + padding.Top * 2);
line1Header = new Point((int)iconLocation.X + icon.Width + padding.Left, (int)iconLocation.Y);
line1Value = new Point(line1Header.X + headerWidth, line1Header.Y);
line2Header = new Point(line1Header.X, line1Header.Y + lineHeight);
line2Value = new Point(line2Header.X + headerWidth, line2Header.Y);
line3Header = new Point(line2Header.X, line2Header.Y + lineHeight);
line3Value = new Point(line3Header.X + headerWidth, line3Header.Y);
line4Header = new Point(line3Header.X, line3Header.Y + lineHeight);
line4Value = new Point(line4Header.X + headerWidth, line4Header.Y);
}
static void PrepareStrings(out string nameHeader, out string typeHeader, out string sizeHeader, out string descriptionHeader,
out string warningHeader, out string name, out string type, out string size,
out string description, out string warning, bool selected,
AttachmentListView.AttachmentItem item, int valueWidth, int headerMaxWidth, Font boldFont) {
nameHeader = TruncateText(DocumentSettings.Default.NameHeaderString, SystemFonts.DefaultFont, headerMaxWidth);
// If a header had to be shortened, its value is left empty rather than drawn beside a clipped
// label. The same rule applies to the type, size, description and warning rows.
if (nameHeader != DocumentSettings.Default.NameHeaderString) {
name = string.Empty;
} else {
name = selected ? TruncateText(item.Name, boldFont, valueWidth) : TruncateText(item.Name, SystemFonts.DefaultFont, valueWidth);
}
typeHeader = TruncateText(DocumentSettings.Default.TypeHeaderString, SystemFonts.DefaultFont, headerMaxWidth);
if (typeHeader != DocumentSettings.Default.TypeHeaderString) {
type = string.Empty;
} else {
type = TruncateText(item.Type, SystemFonts.DefaultFont, valueWidth);
}
sizeHeader = TruncateText(DocumentSettings.Default.SizeHeaderString, SystemFonts.DefaultFont, headerMaxWidth);
if (sizeHeader != DocumentSettings.Default.SizeHeaderString) {
size = string.Empty;
} else {
size = TruncateText(item.SizeDisplay, SystemFonts.DefaultFont, valueWidth);
}
descriptionHeader = TruncateText(DocumentSettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont, headerMaxWidth);
if (descriptionHeader != DocumentSettings.Default.DescriptionHeaderString) {
description = string.Empty;
} else {
description = TruncateText(item.Description, SystemFonts.DefaultFont, valueWidth);
}
warningHeader = TruncateText(DocumentSettings.Default.WarningHeaderString, SystemFonts.DefaultFont, headerMaxWidth);
if (warningHeader != DocumentSettings.Default.WarningHeaderString) {
warning = string.Empty;
return;
}
warning = TruncateText(DocumentSettings.Default.FileNotFoundMessage, SystemFonts.DefaultFont, valueWidth);
}
/// <summary>
/// Outlines a rounded rectangle with a 6-pixel radius, then fills it with a diagonal highlight
/// gradient running from alpha 8 to alpha 96.
/// </summary>
static void DrawSelection(Rectangle bounds) {
using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(8, SystemColors.Highlight),
Color.FromArgb(96, SystemColors.Highlight),
LinearGradientMode.ForwardDiagonal)) {
graphics.DrawPath(SystemPens.Highlight, Dalronia.Arabic.Controls.GraphicsPathHelper.CreateRoundedPath(bounds, 6));
graphics.FillPath(brush, Dalronia.Arabic.Controls.GraphicsPathHelper.CreateRoundedPath(bounds, 6));
}
}
public static void Initialize(Graphics graphics) {
AttachmentItemPainter.graphics = graphics;
AttachmentItemPainter.graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
SizeF headerSize = graphics.MeasureString(DocumentSettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont);
lineHeight = (int)headerSize.Height;
// The description header's width sets the offset of every value column, and its height sets the
// row spacing.
headerWidth = (int)graphics.MeasureString(DocumentSettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont).Width;
}
/// <summary>
/// Files that are missing show name, description and a warning row. Files that exist show name,
/// size, type and description.
/// </summary>
public static void DrawItem(bool selected, AttachmentListView.AttachmentItem item, Rectangle bounds, Padding padding, int width) {
Font boldFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
PointF iconLocation;
Point line1Header, line1Value, line2Header, line2Value, line3Header, line3Value, line4Header, line4Value;
CalculateLayout(out iconLocation, out line1Header, out line1Value, out line2Header, out line2Value, out line3Header, out line3Value, out line4Header, out line4Value, bounds,
item.Icon.ToBitmap(), padding);
string nameHeader, typeHeader, sizeHeader, descriptionHeader, warningHeader, name, type, size, description, warning;
// The selection rectangle starts one padding left of the icon and spans the given width minus
// horizontal padding. With Padding(4) and a width of 300, it is 292 wide.
Rectangle selectionBounds = new Rectangle((int)iconLocation.X - padding.Left, line1Header.Y - padding.Top,
width - padding.Horizontal, bounds.Height - padding.Top * 2);
// The value width and header width limits are measured from the selection's right edge, less its
// right padding, back to the value column and the header column.
PrepareStrings(out nameHeader, out typeHeader, out sizeHeader, out descriptionHeader, out warningHeader, out name,
out type, out size, out description, out warning, selected, item, selectionBounds.Width - padding.Right - line1Value.X,
selectionBounds.Width - padding.Right - line1Header.X, boldFont);
if (selected) {
DrawSelection(selectionBounds);
}
graphics.DrawImage(item.Icon.ToBitmap(), iconLocation);
TextRenderer.DrawText(graphics, nameHeader, SystemFonts.DefaultFont, line1Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, name, selected ? boldFont : SystemFonts.DefaultFont,
line1Value, SystemColors.ControlText);
// File presence is checked at every paint, so a tile changes layout as soon as its file appears or
// disappears.
if (!System.IO.File.Exists(item.Path)) {
TextRenderer.DrawText(graphics, descriptionHeader, SystemFonts.DefaultFont, line2Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, description, SystemFonts.DefaultFont, line2Value, SystemColors.ControlText);
TextRenderer.DrawText(graphics, warningHeader, boldFont, line4Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, warning, SystemFonts.DefaultFont, line4Value, SystemColors.ControlText);
return;
}
TextRenderer.DrawText(graphics, sizeHeader, SystemFonts.DefaultFont, line2Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, size, SystemFonts.DefaultFont, line2Value, SystemColors.ControlText);
TextRenderer.DrawText(graphics, typeHeader, SystemFonts.DefaultFont, line3Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, type, SystemFonts.DefaultFont, line3Value, SystemColors.ControlText);
TextRenderer.DrawText(graphics, descriptionHeader, SystemFonts.DefaultFont, line4Header, SystemColors.GrayText);
TextRenderer.DrawText(graphics, description, SystemFonts.DefaultFont, line4Value, SystemColors.ControlText);
}
}
}
