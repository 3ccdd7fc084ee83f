/*
 * Measures and paints nodes for a NodeTree, including an optional underlined label taken from the
 * node's Tag. GetNodeSize recomputes a wrapping node's size only while it is being edited.
 * Otherwise it returns the stored layout size, clamped between the tree's custom font height and
 * its maximum node height. DrawText fills the node background from its selected, pressed and hot
 * state, then hands the text to DrawNodeText.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Ui.Controls;
namespace Dalronia.Publisher.Controls.Rendering {
	using Graphics = System.Drawing.Graphics;
class AttachmentItemRenderer : TreeNodeRenderer {
/// <summary>
/// A string Tag is drawn underlined and followed by a colon when the node has text. The node's own
/// text is then drawn just past the measured label width, in the unstyled font.
/// </summary>
void DrawNodeText(TreeNode2 node, Graphics graphics, Rectangle bounds, Font font) {
string label = node.Tag as string;
if (label != null) {
using (Font labelFont = new Font(font, FontStyle.Underline)) {
if (node.Text != string.Empty) {
label += ":";
}
TextRenderer.DrawText(graphics, label, labelFont, new Point(bounds.X, bounds.Top),
node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
if (node.Text != string.Empty) {
TextRenderer.DrawText(graphics, node.Text, font,
new Point(bounds.X + TextRenderer.MeasureText(label, labelFont).Width, bounds.Top),
node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
}
}
} else {
TextRenderer.DrawText(graphics, node.Text, font, bounds.Location,
node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
}
}
/// <summary>
/// Adds up the check box and image widths and their gaps, which is the horizontal offset in front
/// of the node text.
/// </summary>
public int CalculateWidth(NodeTree tree, TreeNode2 node) {
Size checkBoxSize = GetCheckBoxSize(tree, node);
Size imageSize = GetImageSize(tree, node);
return tree.CheckGap + checkBoxSize.Width + tree.ImageGap + tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset;
}
/// <summary>
/// Nodes that are not WrappingTreeNode get an empty size.
/// </summary>
public override Size GetNodeSize(NodeTree tree, TreeNode2 treeNode, Graphics graphics) {
WrappingTreeNode node = treeNode as WrappingTreeNode;
if (node == null) {
return new Size();
}
// Text width plus check box and image parts, with the height raised to the tallest of them.
if (node.NodeLayout.IsEditing) {
Size size = MeasureNodeText(tree, node, graphics);
Size checkBoxSize = GetCheckBoxSize(tree, node);
if (checkBoxSize != Size.Empty) {
size.Width += tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
if (size.Height < checkBoxSize.Height) {
size.Height = checkBoxSize.Height;
}
}
Size imageSize = GetImageSize(tree, node);
if (imageSize != Size.Empty) {
size.Width += tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset;
if (size.Height < imageSize.Height) {
size.Height = imageSize.Height;
}
}
WrappingTreeView wrappingTree = tree as WrappingTreeView;
// Adds one line height for each extra non-empty line. For example, "a\nb\nc" gives three lines, so
// the height grows by two heights of "T".
if (wrappingTree != null && wrappingTree.WrapNodeText) {
int lineHeight;
string[] lines;
Size lineSize = TextRenderer.MeasureText("T", node.Font);
lineHeight = lineSize.Height;
lines = node.Text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
size.Height += lineHeight * (lines.Length - 1);
}
node.NodeLayout.Size = size;
}
// The maximum is applied before the minimum, so if CustomFontHeight exceeds NodeMaxHeight the node
// ends at CustomFontHeight.
if (node.NodeLayout.Size.Height > tree.NodeMaxHeight) {
node.NodeLayout.Size = new Size(node.NodeLayout.Size.Width, tree.NodeMaxHeight);
}
if (node.NodeLayout.Size.Height < tree.CustomFontHeight) {
node.NodeLayout.Size = new Size(node.NodeLayout.Size.Width, tree.CustomFontHeight);
}
return node.NodeLayout.Size;
}
/// <summary>
/// Paints nothing when the node is the tree's HotNode.
/// </summary>
public override void DrawText(NodeTree tree, TreeNode2 node, Graphics graphics, Rectangle bounds, int textLeft) {
if (tree.HotNode != node) {
bool isPressed = tree.PressedNode == node;
bool isSelected = node.IsSelected;
// Hot here means the node is FirstNode and the tree's DragOrigin lies in the text area to the
// right of textLeft.
bool isHot = tree.FirstNode == node;
bool hasFocus = tree.ContainsFocus;
if (isHot) {
Rectangle textArea = new Rectangle(textLeft, bounds.Top, bounds.Right - textLeft, bounds.Height);
isHot = textArea.Contains(tree.DragOrigin);
}
// Unselected nodes get the hot brush, or their own back color when it differs from the tree's.
// Selected or pressed nodes get the fore brush when focused or pressed, and the line brush
// otherwise.
if (!(isSelected || isPressed)) {
if (isHot && tree.HotBackColor != Color.Empty) {
graphics.FillRectangle(tree.GetNodeBackBrush(), bounds);
} else if (node.BackColor != tree.BackColor) {
using (SolidBrush backBrush = new SolidBrush(node.BackColor)) {
graphics.FillRectangle(backBrush, bounds);
}
}
} else {
if (hasFocus || isPressed) {
graphics.FillRectangle(tree.GetNodeForeBrush(), bounds);
} else {
graphics.FillRectangle(tree.GetNodeLineBrush(), bounds);
}
}
Color textColor;
if (isSelected || isPressed) {
if (hasFocus || isPressed) {
textColor = tree.SelectedForeColor;
} else {
textColor = node.ForeColor;
}
} else if (isHot && tree.HotForeColor != Color.Empty) {
textColor = tree.HotForeColor;
} else {
textColor = node.ForeColor;
}
using (SolidBrush textBrush = new SolidBrush(textColor)) {
bool fontApplied = false;
// The hot font style takes precedence over the selected style, and the node font is used when
// neither applies.
if (isHot && tree.UseHotFontStyle) {
using (Font styledFont = new Font(node.Font, tree.HotFontStyle)) {
DrawNodeText(node, graphics, bounds, styledFont);
}
fontApplied = true;
} else if (isSelected && tree.UseSelectedFontStyle) {
using (Font styledFont = new Font(node.Font, tree.SelectedFontStyle)) {
DrawNodeText(node, graphics, bounds, styledFont);
}
fontApplied = true;
}
if (!fontApplied) {
DrawNodeText(node, graphics, bounds, node.Font);
}
}
}
}
}
}
