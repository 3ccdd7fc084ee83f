/*
 * Sizes and paints tree nodes whose text may carry a label taken from the node's Tag. GetNodeSize
 * measures a TextControl only while its context says it is in the tree view, caches the size there
 * and clamps its height. DrawText picks the background and font from hover, selection and focus
 * state, then hands the drawing of the label and text to DrawWaterMark.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ui.Controls;

namespace Dalronia.Publisher.Controls.Rendering
{
	using Graphics = System.Drawing.Graphics;
    public class LabelRenderer : NodeRenderer2
    {
        /// <summary>
        /// A string Tag is drawn underlined as a prefix, with a colon when the node also has text,
        /// and the text follows at the prefix's measured width; without a string Tag, only the text
        /// is drawn, at the rectangle's top-left corner.
        /// </summary>
        private void DrawWaterMark(TreeNode2 node, Graphics graphics, Rectangle rect, Font font)
        {
            var tag = node.Tag as String;
            if (tag != null)
            {
                using (var f = new Font(font, FontStyle.Underline))
                {
                    if (node.Text != String.Empty)
                        tag = tag + ":";
                    TextRenderer.DrawText(graphics, tag, f, new Point(rect.X, rect.Top), node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
                    if (node.Text != String.Empty)
                        TextRenderer.DrawText(graphics, node.Text, font, new Point(rect.X + TextRenderer.MeasureText(tag, f).Width, rect.Top), node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
                }
            }
            else TextRenderer.DrawText(graphics, node.Text, font, rect.Location, node.ForeColor, TextFormatFlags.PreserveGraphicsTranslateTransform);
        }

        /// <summary>
        /// Adds every indent and gap even when the checkbox or image size is empty, unlike
        /// GetNodeSize; for example, values of 2, 13, 3, 1, 16 and 4, in the order summed, give 39.
        /// </summary>
        public int MeasureTotalWidth(NodeTreeControl easeControl, TreeNode2 styleItem)
        {
            var checkBoxSize = GetCheckBoxSize(easeControl, styleItem);
            var imageSize = GetImageSize(easeControl, styleItem);
            return easeControl.CheckIndent + checkBoxSize.Width + easeControl.ImageGap +
                   easeControl.ImageStartOffset + imageSize.Width + easeControl.ImageTextGap;
        }

        /// <summary>
        /// A node that is not a TextControl measures as an empty size; a TextControl outside the
        /// tree view reuses the size stored in its context.
        /// </summary>
        public override Size GetNodeSize(NodeTreeControl easeControl, TreeNode2 controlItem, Graphics graphics)
        {
            var wm = controlItem as TextControl;
            if (wm == null) return new Size();
            if (wm.Context.IsInTreeView)
            {
                var size = MeasureContent(easeControl, wm, graphics);
                var checkSize = GetCheckBoxSize(easeControl, wm);
                if (checkSize != Size.Empty)
                {
                    size.Width += easeControl.CheckIndent + checkSize.Width + easeControl.ImageGap;
                    if (size.Height < checkSize.Height)
                        size.Height = checkSize.Height;
                }
                var imageSize = GetImageSize(easeControl, wm);
                if (imageSize != Size.Empty)
                {
                    size.Width += easeControl.ImageStartOffset + imageSize.Width + easeControl.ImageTextGap;
                    if (size.Height < imageSize.Height)
                        size.Height = imageSize.Height;
                }
                var wrapped = easeControl as WrappedTreeView;
                if (wrapped != null && wrapped.WrapText)
                {
                    // With wrapping on, each extra non-empty line adds one "T" height: text
                    // "a\n\nb" splits into two parts and, at a 15-pixel line, adds 15.
                    var lineHeight = TextRenderer.MeasureText("T", wm.NodeFont).Height;
                    var lines = wm.Text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    size.Height += lineHeight * Math.Max(lines.Length - 1, 0);
                }
                wm.Context.Size = size;
            }
            // The cap runs before the floor, so when CustomFontHeight exceeds NodeMaxHeight the
            // floor wins; the clamped size is written back to the cache.
            if (wm.Context.Size.Height > easeControl.NodeMaxHeight) 
                wm.Context.Size = new Size(wm.Context.Size.Width, easeControl.NodeMaxHeight);
            if (wm.Context.Size.Height < easeControl.CustomFontHeight)
                wm.Context.Size = new Size(wm.Context.Size.Width, easeControl.CustomFontHeight);
            return wm.Context.Size;
        }

        public override void DrawText(NodeTreeControl easeControl, TreeNode2 controlItem, Graphics screen, Rectangle bodyRect, int curPos)
        {
            // Nothing is painted for the node being edited.
            if (!Object.ReferenceEquals(easeControl.EditingNode, controlItem))
            {
                // selected holds whether the node is hovered, focused holds the node's own
                // IsSelected, and hot starts as whether it is the control's focused node.
                var selected = Object.ReferenceEquals(easeControl.HoverNode, controlItem);
                var focused = controlItem.IsSelected;
                var hot = Object.ReferenceEquals(easeControl.FocusedNode, controlItem);
                var hasFocus = easeControl.ContainsFocus;
                if (hot)
                {
                    // hot stays true only while the mouse lies in the text area, from curPos to
                    // the body's right edge.
                    var rect = new Rectangle(curPos, bodyRect.Top, bodyRect.Right - curPos, bodyRect.Height);

                    hot = rect.Contains(easeControl.MouseLocation);
                }
                // A hovered or selected node gets the selected brush when the control has focus or
                // the node is hovered, and the inactive brush otherwise. Failing that, a hot node
                // uses the hot brush if a hot color is set, and a node color that differs from the
                // control's gets its own brush.
                if (focused ||
                    selected)
                {
                    if (hasFocus ||
                        selected)
                        screen.FillRectangle(easeControl.GetSelectedBackBrush(), bodyRect);
                    else screen.FillRectangle(easeControl.GetInactiveSelectedBackBrush(), bodyRect);
                }
                else if (hot && easeControl.HotBackColor != Color.Empty)
                    screen.FillRectangle(easeControl.GetHotBackBrush(), bodyRect);
                else if (controlItem.BackColor != easeControl.BackColor)
                {
                    using (var brush = new SolidBrush(controlItem.BackColor))
                    {
                        screen.FillRectangle(brush, bodyRect);
                    }
                }
                Color foreColor;
                if (focused ||
                    selected)
                {
                    if (hasFocus ||
                        selected)
                        foreColor = easeControl.SelectedForeColor;
                    else foreColor = controlItem.ForeColor;
                }
                else if (hot && easeControl.HotForeColor != Color.Empty)
                    foreColor = easeControl.HotForeColor;
                else foreColor = controlItem.ForeColor;
                using (var foreBrush = new SolidBrush(foreColor))
                {
                    // The hot font style wins over the selected one, and isCond leaves the plain
                    // font for the case where neither applies, so the text is drawn exactly once.
                    var isCond = false;
                    if (hot && easeControl.UseHotFontStyle)
                    {
                        using (var font = new Font(controlItem.NodeFont, easeControl.HotFontStyle))
                        {
                            DrawWaterMark(controlItem, screen, bodyRect, font);
                        }
                        isCond = true;
                    }
                    else if (focused && easeControl.UseSelectedFontStyle)
                    {
                        using (var font = new Font(controlItem.NodeFont, easeControl.SelectedFontStyle))
                        {
                            DrawWaterMark(controlItem, screen, bodyRect, font);
                        }
                        isCond = true;
                    }
                    if (!isCond)
                    {
                        DrawWaterMark(controlItem, screen, bodyRect, controlItem.NodeFont);
                    }
                }
            }
        }
    }
}
