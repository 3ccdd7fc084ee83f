using System;
using System.Drawing;

namespace Ui.Controls
{
    /// <summary>
    /// Default implementation of the IViewController interface: measures, paints
    /// and handles user input for the nodes of a NodeTree.
    /// </summary>
    internal class TreeNodeRenderer : IViewController
    {
        #region Variables

        /// <summary>
        /// The string format that will be used to draw node labels.
        /// </summary>
        public static System.Drawing.StringFormat TextFormat;

        /// <summary>
        /// Empty spacing between the string border and the tab stop.
        /// </summary>
        internal static float TabSpacing = 40f;
        /// <summary>
        /// Set empty spacing for 10 tabs.
        /// </summary>
        internal static float[] TabStops = { 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, };

        /// <summary>
        /// Remembers whether the node was already selected at mouse down, so MouseUp can tell a
        /// click on a selected node from the click that selected it.
        /// </summary>
        private bool wasSelected = false;
        /// <summary>
        /// Set by HandleClick and cleared on every MouseUp, so the mouse up that ends a double
        /// click never schedules a label edit.
        /// </summary>
        private bool doubleClicked = false;

        #endregion

        /// <summary>
        /// Builds the shared label format once for every renderer: text near-aligned, vertically
        /// centered, with ten 40-unit tab stops.
        /// </summary>
        static TreeNodeRenderer()
        {
            TextFormat = new System.Drawing.StringFormat();
            TextFormat.Alignment = System.Drawing.StringAlignment.Near;
            TextFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            // The first argument is the offset of the first tab stop; each array entry is the gap
            // to the next one, so the stops fall at 80, 120, ... 440.
            TextFormat.SetTabStops(TabSpacing, TabStops);
        }

        #region IViewController Methods

        /// <summary>
        /// Performs any necessary initialization.
        /// </summary>
        public virtual void Initialize(NodeTree tree)
        {
        }

        /// <summary>
        /// Performs any cleanup that may be necessary.
        /// </summary>
        public virtual void Reset(NodeTree tree)
        {
        }

        /// <summary>
        /// Determines whether the specified node is a top-level node of the
        /// specified tree.
        /// </summary>
        public virtual bool IsOwnedBy(NodeTree tree, TreeNode2 node)
        {
            // A node is top-level when its sibling collection is the tree's root collection
            // itself; reference equality is used, not content.
            return node != null && node.Siblings == tree.Nodes;
        }

        /// <summary>
        /// Computes the total dimensions (height/width) required to draw the
        /// specified Node (and Node Element, if necessary).
        /// </summary>
        public virtual System.Drawing.Size GetNodeSize(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics)
        {
            // The size is only recomputed while the element is editing; otherwise the stored
            // Element.Size is reused and only clamped below.
            if (node.Element.IsEditing)
            {
                System.Drawing.Size size = MeasureNodeText(tree, node, graphics);
                System.Drawing.Size checkBoxSize = GetCheckBoxSize(tree, node);
                if(checkBoxSize != System.Drawing.Size.Empty)
                {
                    // The check box adds its left gap, its width and the gap before the image, the
                    // same offset PaintNode, MouseDown and GetTextBounds skip.
                    size.Width += tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
                    if (size.Height < checkBoxSize.Height)
                    {
                        size.Height = checkBoxSize.Height;
                    }
                }
                System.Drawing.Size imageSize = GetImageSize(tree, node);
                if (imageSize != System.Drawing.Size.Empty)
                {
                    // E.g. a 16x16 image with offsets 2 and 3 widens the node by 2 + 16 + 3 = 21.
                    size.Width += tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset;
                    if (size.Height < imageSize.Height)
                    {
                        size.Height = imageSize.Height;
                    }
                }
                node.Element.Size = size;
            }

            // The height is clamped to NodeMaxHeight first and then raised to CustomFontHeight, so
            // the font height wins if the two conflict.
            if (node.Element.Size.Height > tree.NodeMaxHeight)
            {
                node.Element.Size = new System.Drawing.Size(node.Element.Size.Width, tree.NodeMaxHeight);
            }
            if (node.Element.Size.Height < tree.CustomFontHeight)
            {
                node.Element.Size = new System.Drawing.Size(node.Element.Size.Width, tree.CustomFontHeight);
            }

            return node.Element.Size;
        }


        /// <summary>
        /// Sets the Bounds property of the node based on the specified point.
        /// </summary>
        public virtual System.Drawing.Rectangle PlaceNode(NodeTree tree, TreeNode2 node, System.Drawing.Point location)
        {
            node.Element.Bounds = new System.Drawing.Rectangle(location, node.Element.Size);
            return node.Element.Bounds;
        }

        /// <summary>
        /// Stores the specified rectangle as the label bounds of the node.
        /// </summary>
        public virtual void StoreBounds(NodeTree tree, TreeNode2 node, Rectangle bounds)
        {
            node.Element.LabelBounds = bounds;
        }

        /// <summary>
        /// Determines whether the specified rectangle intersects with the node.
        /// </summary>
        public virtual bool IntersectsWith(NodeTree tree, TreeNode2 node, Rectangle rect, bool useLabelBounds)
        {
            if (useLabelBounds)
            {
                Rectangle labelBounds = node.Element.LabelBounds;
                return labelBounds.IntersectsWith(rect);
            }
            else
            {
                return node.Element.Bounds.IntersectsWith(rect);
            }
        }

        /// <summary>
        /// Given a graphics object, a reference to a node, the node's calculated
        /// render boundaries (width/height), and horizontal offsets, draws the
        /// appropriate text and image displays for the node.
        /// </summary>
        public virtual void PaintNode(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics, System.Drawing.Rectangle clipRect, int leftOffset, int rightOffset)
        {
            System.Drawing.Rectangle bounds = node.Element.Bounds;

            // Narrows the stored bounds by the caller's margins on both sides before anything is
            // drawn.
            bounds.X += leftOffset;
            bounds.Width -= leftOffset + rightOffset;

            if (tree.NodeFullWidth)
            {
                // In full-width mode the paint area stretches to the right edge of the draw
                // rectangle, in client coordinates; it is never shrunk.
                System.Drawing.Point rightEdge = tree.ToClient(new System.Drawing.Point(tree.DrawRectangle.Right, 0));
                if (rightEdge.X > bounds.Right)
                {
                    bounds.Width += rightEdge.X - bounds.Right;
                }
            }

            //Draw the check box
            System.Drawing.Size checkBoxSize = GetCheckBoxSize(tree, node);
            if(checkBoxSize != System.Drawing.Size.Empty)
            {
                //Draw box at the center of the node
                System.Drawing.Rectangle box = GetCheckBoxRect(tree, checkBoxSize, bounds);
                PaintCheckBox(tree, node, graphics, box);
                //Offset the bounding box by the left spacing and box width
                int offset = tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
                bounds.X += offset;
                bounds.Width -= offset;
            }

            //Remember the left edge before the image offset; the hot-tracking
            //area of the text starts here.
            int textLeft = bounds.Left;

            //Draw the image
            System.Drawing.Size imageSize = GetImageSize(tree, node);
            if (imageSize != System.Drawing.Size.Empty)
            {
                //Draw image at the center of the node
                int top;
                int height;
                top = 0;
                height = imageSize.Height;
                // An image taller than the row is squeezed to the row height at top 0; a shorter
                // one is centered, e.g. (20 - 16) / 2 = 2.
                if (imageSize.Height > bounds.Height)
                {
                    height = bounds.Height;
                }
                else
                {
                    top = (bounds.Height - imageSize.Height) / 2;
                }
                DrawImage(tree, node, graphics, bounds.X + tree.NodeImageOffset, bounds.Y + top, imageSize.Width, height);

                //Offset the bounding box by the left spacing and image width
                int offset = tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset;
                bounds.X += offset;
                bounds.Width -= offset;
            }

            //Draw the text
            DrawText(tree, node, graphics, bounds, textLeft);

            // Only the focused tree paints a focus rectangle, and only around the text part of
            // TopNode.
            if(tree.ContainsFocus && tree.TopNode == node)
            {
                DrawFocus(tree, node, graphics, bounds);
            }
        }

        /// <summary>
        /// Draws the Checkbox for the specified Node.
        /// </summary>
        /// <remarks>The Checkbox is drawn in the element of the node, which is not necessarily the node.</remarks>
        public virtual void PaintCheckBox(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics, System.Drawing.Rectangle box)
        {
            // The box is hot when DragOrigin lies inside it; the same point drives the hot state
            // of the label.
            bool isHot = box.Contains(tree.DragOrigin);

            CheckBoxStyle style = GetCheckMode(tree, node);

            bool isRadio = (style == CheckBoxStyle.RadioButton);
            bool isGradient = (tree.CheckDrawMode == ColorSource.Gradient);

            // Visual styles draw the whole box, mark included, so the manual drawing and the mark
            // below are skipped.
            if(tree.IsThemed && tree.CheckDrawMode == ColorSource.Themed)
            {
                //Use Visual Styles to draw the check box
                tree.DrawCheckBox(graphics, box, node.CheckState, style, isHot);
                return;
            }
            else
            {
                if (isRadio)
                {
                    graphics.FillEllipse(tree.GetCheckBorderBrush(), box);
                }
                else
                {
                    graphics.FillRectangle(tree.GetCheckBorderBrush(), box);
                }
                // The border brush fills the whole box; shrinking by CheckBorderWidth leaves that
                // fill showing only as a frame.
                box.Inflate(-tree.CheckBorderWidth, -tree.CheckBorderWidth);
                if (isGradient)
                {
                    System.Drawing.Rectangle gradientRect = box;
                    // The gradient rectangle is one pixel larger than the fill, and zero-sized
                    // rectangles are skipped, since LinearGradientBrush cannot be built from an
                    // empty rectangle.
                    gradientRect.Inflate(1, 1);
                    if (gradientRect.Width > 0 && gradientRect.Height > 0)
                    {
                        using (System.Drawing.Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(gradientRect, isHot ? tree.CheckHotFillColor : tree.CheckFillColor, tree.BackColor, 45F))
                        {
                            if (isRadio)
                            {
                                graphics.FillEllipse(gradientBrush, box);
                            }
                            else
                            {
                                graphics.FillRectangle(gradientBrush, box);
                            }
                        }
                    }
                }
                else
                {
                    if (isRadio)
                    {
                        graphics.FillEllipse(isHot ? tree.GetCheckHotBackBrush() : tree.GetCheckBackBrush(), box);
                    }
                    else
                    {
                        graphics.FillRectangle(isHot ? tree.GetCheckHotBackBrush() : tree.GetCheckBackBrush(), box);
                    }
                }
            }


            switch (node.CheckState)
            {
                case CheckState.Indeterminate:
                    if (!isRadio)
                    {
                        // A radio button never shows the indeterminate square, even if its state
                        // is Indeterminate.
                        box.Inflate(-2, -2);
                        graphics.FillRectangle(isHot ? tree.GetIndeterminateHotBrush() : tree.GetIndeterminateBrush(), box);
                    }
                    break;
                case CheckState.Checked:
                    System.Drawing.Brush markBrush;

                    if (isRadio)
                    {
                        markBrush = isHot ? tree.GetRadioHotBrush() : tree.GetRadioBrush();

                        box.Inflate(-2, -2);
                        graphics.FillEllipse(markBrush, box);
                    }
                    else
                    {
                        // The check mark sits on an 11-unit grid across the box: it runs from
                        // (2,6) down to (4,8) and up to (8,4). E.g. an 11-pixel box gives x = 2,
                        // 4, 8.
                        int left = box.Left + (int)((double)box.Width / 11.0 * 2.0);
                        int middle = box.Left + (int)((double)box.Width / 11.0 * 4.0);
                        int right = box.Left + (int)((double)box.Width / 11.0 * 8.0);
                        int leftY = box.Top + (int)((double)box.Height / 11.0 * 6.0);
                        int middleY = box.Top + (int)((double)box.Height / 11.0 * 8.0);
                        int rightY = box.Top + (int)((double)box.Height / 11.0 * 4.0);
                        System.Drawing.Pen markPen = isHot ? tree.GetCheckHotPen() : tree.GetCheckPen();

    					graphics.DrawLine(markPen, left, leftY, middle, middleY);
	    	       		graphics.DrawLine(markPen, middle, middleY, right, rightY);

                        // Two more copies, each shifted up one pixel, give the mark a stroke three
                        // pixels thick.
                        graphics.DrawLine(markPen, left, leftY - 1, middle, middleY - 1);
                        graphics.DrawLine(markPen, middle, middleY - 1, right, rightY - 1);

                        graphics.DrawLine(markPen, left, leftY - 2, middle, middleY - 2);
                        graphics.DrawLine(markPen, middle, middleY - 2, right, rightY - 2);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws any image for the specified node into the given rectangle.
        /// </summary>
        /// <remarks>The image is drawn in the element of the node, which is not necessarily the node.</remarks>
        public virtual void DrawImage(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics, int x, int y, int width, int height)
        {
            bool drawn = false;

            if (node.IsSelected)
            {
                if (node.SelectedIcon != null)
                {
                    graphics.DrawIcon(node.SelectedIcon, new System.Drawing.Rectangle(x, y, width, height));
                    drawn = true;
                }
                else if(node.SelectedImage != null)
                {
                    graphics.DrawImage(node.SelectedImage, new System.Drawing.Rectangle(x, y, width, height));
                    drawn = true;
                }
                else
                {
                    // A selected node without its own selected icon or image falls back to its
                    // selected image index, then to the tree default.
                    int selectedImageIndex = -1;

                    //Use the selected image index of the node, or else the one of the tree
                    if (node.SelectedImageIndex >= 0)
                    {
                        selectedImageIndex = node.SelectedImageIndex;
                    }
                    else
                    {
                        selectedImageIndex = tree.DefaultSelectedImageIndex;
                    }

                    // An index outside the image list draws nothing here and leaves drawn false,
                    // so the normal image is drawn instead.
                    if (selectedImageIndex >= 0 && selectedImageIndex <= tree.ImageList.Images.Count - 1)
                    {
                        System.Drawing.Image image = tree.ImageList.Images[selectedImageIndex];
                        graphics.DrawImage(image, new System.Drawing.Rectangle(x, y, width, height));
                        // ImageList.Images hands back a new bitmap on each access, so disposing it
                        // here does not affect the list.
                        image.Dispose();
                        drawn = true;
                    }
                }
            }


            //The selected image was not drawn, so draw the image
            if (!drawn)
            {
                if (node.Icon != null)
                {
                    graphics.DrawIcon(node.Icon, new System.Drawing.Rectangle(x, y, width, height));
                }
                else if (node.Image != null)
                {
                    graphics.DrawImage(node.Image, new System.Drawing.Rectangle(x, y, width, height));
                }
                else
                {
                    // Check the Node for image
                    int imageIndex = -1;
                    if (node.ImageIndex >= 0)
                    {
                        imageIndex = node.ImageIndex;
                    }
                    else
                    {
                        imageIndex = tree.DefaultImageIndex;
                    }
                    if (imageIndex >= 0 && imageIndex <= tree.ImageList.Images.Count - 1)
                    {
                        System.Drawing.Image image = tree.ImageList.Images[imageIndex];
                        graphics.DrawImage(image, new System.Drawing.Rectangle(x, y, width, height));
                        image.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the text of the specified node into the given rectangle.
        /// </summary>
        /// <remarks>The text is drawn in the element of the node, which is not necessarily the node.</remarks>
        public virtual void DrawText(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics, Rectangle bounds, int textLeft)
        {
            // Nothing, not even the background, is painted for HotNode.
            if(tree.HotNode != node)
            {
                bool isPressed = (tree.PressedNode == node);
                bool isSelected = node.IsSelected;
                // FirstNode is a candidate only; it counts as hot when DragOrigin is over its text
                // area, measured from textLeft so the image counts too.
                bool isHot = (tree.FirstNode == node);
                bool hasFocus = tree.ContainsFocus;

                if(isHot)
                {
                    System.Drawing.Rectangle hotRect = new System.Drawing.Rectangle(textLeft, bounds.Top, bounds.Right - textLeft, bounds.Height);
                    isHot = hotRect.Contains(tree.DragOrigin);
                }

                // Selected or pressed nodes use the fore brush while the tree has focus or the
                // node is pressed, and the line brush otherwise.
                if(isSelected || isPressed)
                {
                    if(hasFocus || isPressed)
                    {
                        graphics.FillRectangle(tree.GetNodeForeBrush(), bounds);
                    }
                    else
                    {
                        graphics.FillRectangle(tree.GetNodeLineBrush(), bounds);
                    }
                }
                else if(isHot && tree.HotBackColor != System.Drawing.Color.Empty)
                {
                    //Draws the hot-tracking node
                    graphics.FillRectangle(tree.GetNodeBackBrush(), bounds);
                }
                else if(node.BackColor != tree.BackColor)
                {
                    // Fill in the background, if it is different from the node/tree combination
                    using(System.Drawing.Brush brush = new System.Drawing.SolidBrush(node.BackColor))
                    {
                        graphics.FillRectangle(brush, bounds);
                    }
                }

                System.Drawing.Color foreColor;

                if(isSelected || isPressed)
                {
                    if(hasFocus || isPressed)
                    {
                        foreColor = tree.SelectedForeColor;
                    }
                    else
                    {
                        foreColor = node.ForeColor;
                    }
                }
                else if(isHot && tree.HotForeColor != System.Drawing.Color.Empty)
                {
                    foreColor = tree.HotForeColor;
                }
                else
                {
                    foreColor = node.ForeColor;
                }

				using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(foreColor))
				{
                    //Draw the text - use the format rectangle, because it is important to
                    //make sure that the text uses the correct amount of space.
                    bool drawn = false;

                    // The hot font style takes precedence over the selected one; a node that is
                    // both is drawn in the hot style.
                    if(isHot && tree.UseHotFontStyle)
                    {
                        using(System.Drawing.Font font = new System.Drawing.Font(node.Font, tree.HotFontStyle))
                        {
                            graphics.DrawString(node.Text, font, brush, bounds, TextFormat);
                        }
                        drawn = true;
                    }
                    else if (isSelected && tree.UseSelectedFontStyle)
                    {
                        using (System.Drawing.Font font = new System.Drawing.Font(node.Font, tree.SelectedFontStyle))
                        {
                            graphics.DrawString(node.Text, font, brush, bounds, TextFormat);
                        }
                        drawn = true;
                    }

                    if(!drawn)
                    {
                        // A string Tag is drawn as an underlined "label:" prefix and then the
                        // text, both through TextRenderer in the node's fore color, ignoring the
                        // hot and selected colors.
                        string label = (node.Tag as string);
                        if(label != null)
                        {
                            using(System.Drawing.Font labelFont = new System.Drawing.Font(node.Font, System.Drawing.FontStyle.Underline))
                            {
                                System.Windows.Forms.TextRenderer.DrawText(graphics, label + ":", labelFont, new System.Drawing.Point(bounds.X, bounds.Top),
                                    node.ForeColor, System.Windows.Forms.TextFormatFlags.PreserveGraphicsTranslateTransform);

                                System.Windows.Forms.TextRenderer.DrawText(graphics, node.Text, node.Font,
                                    new System.Drawing.Point(bounds.X + System.Windows.Forms.TextRenderer.MeasureText(label, labelFont).Width, bounds.Top),
                                    node.ForeColor, System.Windows.Forms.TextFormatFlags.PreserveGraphicsTranslateTransform);
                            }
                        }
                        else
                        {
                            graphics.DrawString(node.Text, node.Font, brush, bounds, TextFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the focus rectangle for the specified node into the given rectangle.
        /// </summary>
        /// <remarks>The focus rectangle is drawn in the element of the node, which is not necessarily the node.</remarks>
        public virtual void DrawFocus(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
        {
            // Like DrawText, the hot node gets no focus rectangle.
            if(tree.HotNode != node)
            {
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(graphics, bounds);
            }
        }

        /// <summary>
        /// Determines the check box state for a node based on the node and tree states.
        /// </summary>
        public virtual CheckBoxStyle GetCheckMode(NodeTree tree, TreeNode2 node)
        {
            CheckBoxStyle style = CheckBoxStyle.None;

            // Inherit takes the tree's appearance; any CheckBoxStyle2 value not listed below maps
            // to None.
            if(node.CheckStyle == CheckBoxStyle2.Inherit)
            {
                style = tree.CheckAppearance;
            }
            else
            {
                switch(node.CheckStyle)
                {
                    case CheckBoxStyle2.CheckBox:
                        style = CheckBoxStyle.CheckBox;
                        break;
                    case CheckBoxStyle2.ThreeState:
                        style = CheckBoxStyle.ThreeState;
                        break;
                    case CheckBoxStyle2.RadioButton:
                        style = CheckBoxStyle.RadioButton;
                        break;
                }
            }

            return style;

        }

        /// <summary>
        /// Computes the render dimensions for the text of a node.
        /// </summary>
        /// <remarks>The text is drawn in the element of the node, which is not necessarily the node.</remarks>
        public virtual System.Drawing.Size MeasureNodeText(NodeTree tree, TreeNode2 node, System.Drawing.Graphics graphics)
        {
            // Get the text size - we will let StringFormat/MeasureString compute the actual width, so that it takes into account the font style
            System.Drawing.SizeF textSize;
            int width;


            // When hot or selected styles are in use, the text is measured in bold, so switching
            // style during paint does not clip the label.
            if(tree.UseHotFontStyle || tree.UseSelectedFontStyle)
            {
                // Measure with a bold font, so that hot or selected styles fit
                System.Drawing.Font ownFont = node.GetOwnFont();
                System.Drawing.Font measureFont = (ownFont == null ? tree.GetBoldItalicFont() : new System.Drawing.Font(ownFont, System.Drawing.FontStyle.Bold));
                textSize = graphics.MeasureString(node.Text, measureFont, Int32.MaxValue, TextFormat);
                // Only the font created here is disposed; the tree's bold-italic font is shared
                // and must stay alive.
                if(ownFont != null)
                {
                    measureFont.Dispose();
                }
            }
            else
            {
                textSize = graphics.MeasureString(node.Text, node.Font, Int32.MaxValue, TextFormat);
            }

            string label = (node.Tag as string);
            if(label != null)
            {
                // The label is measured in bold with the colon, which gives at least the width of
                // the underlined prefix drawn in DrawText.
                textSize.Width += System.Windows.Forms.TextRenderer.MeasureText(label + ":", new System.Drawing.Font(node.Font, System.Drawing.FontStyle.Bold)).Width;
            }

            // Rounds up the fractional width with one extra pixel, e.g. 52.3 becomes 53.
            width = (int)(textSize.Width + 1.0F);

            // The row is a quarter taller than the node's height, e.g. 16 becomes 20.
            return new System.Drawing.Size(width, (int)(node.GetHeight() * 1.25));

        }

        /// <summary>
        /// Computes the total size necessary to draw the check box for the specified node.
        /// </summary>
        public virtual System.Drawing.Size GetCheckBoxSize(NodeTree tree, TreeNode2 node)
        {
            CheckBoxStyle style = GetCheckMode(tree, node);

            if(style == CheckBoxStyle.None)
            {
                return System.Drawing.Size.Empty;
            }

            return new System.Drawing.Size(tree.CheckSize, tree.CheckSize);
        }

        /// <summary>
        /// Computes the total size necessary to draw the image for the specified node.
        /// </summary>
        public virtual System.Drawing.Size GetImageSize(NodeTree tree, TreeNode2 node)
        {
            if(node.IsSelected)
            {
                if(node.SelectedIcon != null)
                {
                    return node.SelectedIcon.Size;
                }
                else if(node.SelectedImage != null)
                {
                    return node.SelectedImage.Size;
                }
            }

            if(node.Icon != null)
            {
                return node.Icon.Size;
            }
            else if(node.Image != null)
            {
                return node.Image.Size;
            }
            else if(tree.ImageList != null)
            {
                // With an ImageList, every node reserves the list's image size, even when its
                // index is out of range and nothing is drawn.
                return tree.ImageList.ImageSize;
            }
            // An empty size means no image space: PaintNode, GetNodeSize and GetTextBounds then
            // skip the image offset.
            return System.Drawing.Size.Empty;
        }

        /// <summary>
        /// Computes the check box rectangle within the given node bounds, centered vertically.
        /// </summary>
        /// <remarks>
        /// The returned rectangle is always square; its side is the smaller of the
        /// check box width and the available height.
        /// </remarks>
        public virtual System.Drawing.Rectangle GetCheckBoxRect(NodeTree tree, System.Drawing.Size checkBoxSize, System.Drawing.Rectangle nodeBounds)
        {
            int top, height;
            top = 0;
            height = checkBoxSize.Height;
            if(checkBoxSize.Height > nodeBounds.Height)
            {
                height = nodeBounds.Height;
            }
            else
            {
                top = (nodeBounds.Height - checkBoxSize.Height) / 2;
            }

            // A box taller than the row is shrunk to a square of the row height; e.g. check size
            // 13 in a 10-pixel row gives a 10x10 box at top 0.
            int side = height < checkBoxSize.Width ? height : checkBoxSize.Width;
            return new System.Drawing.Rectangle(nodeBounds.X + tree.CheckGap, nodeBounds.Y + top, side, side);
        }

        /// <summary>
        /// Returns the action performed when the specified node is clicked.
        /// </summary>
        public virtual ExpandAction GetExpandAction(NodeTree tree, TreeNode2 node)
        {
            return tree.NodeClickAction;
        }

        public virtual bool CanToggle(NodeTree tree, TreeNode2 node)
        {
            // A second click on a selected node schedules a label edit only when EditOnSecondClick
            // is set.
            return tree.EditOnSecondClick;
        }

        /// <summary>
        /// Returns true if the specified node can be activated.
        /// </summary>
        public virtual bool CanActivate(NodeTree tree, TreeNode2 node)
        {
            return true;
        }

        /// <summary>
        /// Returns the action performed when the specified node is double clicked.
        /// </summary>
        public virtual ExpandAction GetPendingAction(NodeTree tree, TreeNode2 node)
        {
            return tree.NodeDoubleClickAction;
        }

        /// <summary>
        /// Handler for MouseDown events in the tree.
        /// </summary>
        public virtual bool MouseDown(NodeTree tree, TreeNode2 node, System.Windows.Forms.MouseButtons button, System.Drawing.Point location)
        {
            System.Drawing.Rectangle bounds = node.Element.Bounds;

            //First check the checkbox to see if the mouse was pressed on it
            System.Drawing.Size checkBoxSize = GetCheckBoxSize(tree, node);

            if(checkBoxSize != System.Drawing.Size.Empty)
            {
                System.Drawing.Rectangle box = GetCheckBoxRect(tree, checkBoxSize, bounds);

                // A left click inside the check box changes the check state and consumes the
                // event, so it neither selects nor expands the node.
                if(button == System.Windows.Forms.MouseButtons.Left && box.Contains(location))
                {
                    // This variable stores the appropriate check box style for the
                    // node - if node.CheckStyle is set to Inherit, it comes from the tree
                    CheckBoxStyle style = GetCheckMode(tree, node);

                    // Clicking a checked radio button leaves it checked; only UncheckSiblings
                    // clears radio buttons.
                    if(style == CheckBoxStyle.RadioButton)
                    {
                        // A radio button can only be checked by clicking it
                        if(node.CheckState != CheckState.Checked)
                        {
                            node.CheckState = CheckState.Checked;
                        }
                    }
                    else
                    {
                        // Cycle through the states Checked->Indeterminate->UnChecked->Checked, unless only two states are being used
                        switch(node.CheckState)
                        {
                            case CheckState.Checked:
                                if(style == CheckBoxStyle.ThreeState)
                                {
                                    node.CheckState = CheckState.Indeterminate;
                                }
                                else
                                {
                                    node.CheckState = CheckState.Unchecked;
                                }
                                break;
                            case CheckState.Indeterminate:
                                node.CheckState = CheckState.Unchecked;
                                break;
                            case CheckState.Unchecked:
                                node.CheckState = CheckState.Checked;
                                break;
                        }
                    }
                    return true;
                }

                // Offset the bounding box by the left spacing and box width
                int offset = tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
                bounds.X += offset;
                bounds.Width -= offset;
            }


            // Otherwise, check whether the rest of the node was clicked
            if(HitTest(tree, node, bounds, location))
            {
                if(button == System.Windows.Forms.MouseButtons.Left)
                {
                    switch(GetExpandAction(tree, node))
                    {
                        case ExpandAction.Expand:
                            if(CanExpand(tree, node, false, true))
                            {
                                node.Expand();
                            }
                            break;
                        case ExpandAction.Toggle:
                            if(node.Expanded)
                            {
                                if(CanCollapse(tree, node, false, true))
                                {
                                    node.Collapse();
                                }
                            }
                            else
                            {
                                if(CanExpand(tree, node, false, true))
                                {
                                    node.Expand();
                                }
                            }
                            break;
                    }
                }

                // Captured before selecting, so MouseUp can see whether this click changed the
                // selection.
                wasSelected = node.IsSelected;

                // Select the node, as appropriate
                if(tree.SelectionMode != 0)
                {
                    if(!node.IsSelected)
                    {
                        tree.Select(node);
                    }
                    else
                    {
                        tree.SetSelected(node);
                    }
                }
                else
                {
                    tree.SetSelected(node);
                }
                return true;
            }

            return false;
        }

        public virtual bool MouseUp(NodeTree tree, TreeNode2 node, System.Windows.Forms.MouseButtons button, System.Drawing.Point location)
        {
            System.Drawing.Rectangle bounds = node.Element.Bounds;

            if(HitTest(tree, node, bounds, location))
            {
                if(button == System.Windows.Forms.MouseButtons.Left && tree.SelectionMode != 0)
                {
                    // Check to see if it was already selected - if so, start an in-place edit
                    bool skipSelect = false;

                    // If the nodes were shuffled around by the double click, do not activate the node
                    if(node.IsSelected != wasSelected && Crownwood.DotNetMagic.Painting.MouseState.IsDoubleClick)
                    {
                        skipSelect = true;
                    }

                    if(node.IsSelected && !skipSelect)
                    {
                        tree.Select(node);
                    }

                    // An edit is scheduled only for a single selected node that was already
                    // selected before this click and is released over its text.
                    if(node.IsSelected && wasSelected && CanToggle(tree, node) && tree.CheckedCount == 1)
                    {
                        if(GetTextBounds(tree, node).Contains(location) && !doubleClicked)
                        {
                            tree.ScheduleHover(node);
                        }
                    }
                }

                // The context menu is shown only when RaiseBeforeExpand returns true for the node.
                if(button == System.Windows.Forms.MouseButtons.Right && tree.RaiseBeforeExpand(node))
                {
                    System.Windows.Forms.ContextMenuStrip contextMenu = tree.NodeContextMenu;
                    if(contextMenu != null)
                    {
                        contextMenu.Show(tree, tree.ToContent(location));
                    }
                }

                // Cleared on both paths, so the double-click flag never outlives one mouse up.
                doubleClicked = false;
                return true;
            }

            doubleClicked = false;
            return false;
        }

        /// <summary>
        /// Handler for a double click on a node.
        /// </summary>
        /// <returns>Returns true if the event was consumed.</returns>
        public virtual bool HandleClick(NodeTree tree, TreeNode2 node, System.Drawing.Point location)
        {
            // Tells the following MouseUp not to schedule an edit for this click.
            doubleClicked = true;
            System.Drawing.Rectangle bounds = node.Element.Bounds;

            // Determine the interior boundaries
            System.Drawing.Size checkBoxSize = GetCheckBoxSize(tree, node);

            if(checkBoxSize != System.Drawing.Size.Empty)
            {
                int offset = tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
                bounds.X += offset;
                bounds.Width -= offset;
            }

            if(HitTest(tree, node, bounds, location))
            {
                switch(GetPendingAction(tree, node))
                {
                    case ExpandAction.Expand:
                        if(CanExpand(tree, node, false, true))
                        {
                            node.Expand();
                        }
                        break;
                    case ExpandAction.Toggle:
                        if(node.Expanded)
                        {
                            if(CanCollapse(tree, node, false, true))
                            {
                                node.Collapse();
                            }
                        }
                        else
                        {
                            if(CanExpand(tree, node, false, true))
                            {
                                node.Expand();
                            }
                        }
                        break;
                }
                // Cancels any edit the first click of the double click scheduled.
                tree.CancelHover();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified point is within the given bounds of the node.
        /// </summary>
        public virtual bool HitTest(NodeTree tree, TreeNode2 node, System.Drawing.Rectangle bounds, System.Drawing.Point location)
        {
            if(tree.NodeFullWidth)
            {
                // In full-width mode anything to the right of the left edge within the row counts
                // as a hit, however far right.
                return (location.X >= bounds.Left && location.Y >= bounds.Top && location.Y <= bounds.Bottom);
            }
            else
            {
                return bounds.Contains(location);
            }
        }

        /// <summary>
        /// Handler for the NodeExpanded event of the tree.
        /// </summary>
        public virtual void CollapseNode(NodeTree tree, TreeNode2 node)
        {
            // With NodeCollapseSiblings, expanding a node collapses every other node at its level.
            if(node.Expanded && tree.NodeCollapseSiblings)
            {
                foreach(TreeNode2 sibling in node.Siblings)
                {
                    if(sibling != node)
                    {
                        sibling.Collapse();
                    }
                }
            }

            // When a node collapses, the selection is removed from its visible children, so no
            // hidden node stays selected.
            if(!node.Expanded && tree.CheckedCount > 0)
            {
                foreach(TreeNode2 child in node.Nodes)
                {
                    if(child.Visible)
                    {
                        tree.RemoveSelection(child, true);
                    }
                }
            }

            tree.OnNodeExpandedChanged(node);
        }

        /// <summary>
        /// Handler for the VisibleChanged event of a node.
        /// </summary>
        public virtual void EnsureVisible(NodeTree tree, TreeNode2 node)
        {
            if(!node.Visible)
            {
                // Read before the selection is removed, since removing it changes CheckedCount and
                // IsSelected.
                bool wasSingleSelected = (tree.CheckedCount == 1 && node.IsSelected);
                if(tree.CheckedCount > 0)
                {
                    tree.RemoveSelection(node, true);
                }

                tree.OnNodeHidden(node, wasSingleSelected);
            }
        }

        /// <summary>
        /// Handler for the SelectableChanged event of a node.
        /// </summary>
        public virtual void ApplySelectable(NodeTree tree, TreeNode2 node)
        {
            if(!node.Selectable)
            {
                tree.RemoveSelection(node, false);
            }
        }

        /// <summary>
        /// Ensures proper behavior in radio button nodes.
        /// </summary>
        public virtual void UncheckSiblings(NodeTree tree, TreeNode2 node)
        {
            if(node.CheckState == CheckState.Checked && GetCheckMode(tree, node) == CheckBoxStyle.RadioButton)
            {
                // Uncheck sibling radio buttons as necessary
                foreach (TreeNode2 sibling in node.Siblings)
                {
                    if(sibling != node)
                    {
                        // Only siblings acting as radio buttons, set directly or inherited from
                        // the tree, are unchecked; check-box siblings keep their state.
                        if(sibling.CheckStyle == CheckBoxStyle2.RadioButton || (sibling.CheckStyle == CheckBoxStyle2.Inherit && tree.CheckAppearance == CheckBoxStyle.RadioButton))
                        {
                            // Uncheck the previous node
                            sibling.CheckState = CheckState.Unchecked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures proper rendering of a node that has been changed, checked, or
        /// expanded/collapsed.
        /// </summary>
        public virtual void RefreshNode(NodeTree tree, TreeNode2 node)
        {
            // Read before RemoveSelection for the same reason as in EnsureVisible.
            bool wasSingleSelected = (tree.CheckedCount == 1 && node.IsSelected);
            tree.RemoveSelection(node, true);
            if(tree.TopNode == node)
            {
                tree.RefreshFocus(wasSingleSelected);
            }
        }

        /// <summary>
        /// Determines whether a given node can take part in a drag operation.
        /// </summary>
        public virtual bool IsDropAllowed(NodeTree tree, TreeNode2 node)
        {
            bool allowed = true;

            // If a node is selected, then only nodes within the same parent may be
            // used.  Otherwise, any node may be used.
            if (tree.SameLevelSelectionOnly && tree.SelectedNode != null)
            {
                allowed = false;
                // With SameLevelSelectionOnly, a node qualifies only if it has the same parent as
                // the selected node, compared by FullPath, or both are root nodes.
                if (node.Parent != null && node.OwnerTree.SelectedNode.Parent != null)
                {
                    if (node.OwnerTree.SelectedNode.Parent.FullPath == node.Parent.FullPath)
                    {
                        allowed = true;
                    }
                }
                else if (node.Parent == null && node.OwnerTree.SelectedNode.Parent == null)
                {
                    allowed = true;
                }
            }

            // Whatever the level check says, a node is never allowed unless the tree and the node
            // are both selectable.
            if(tree.NodesSelectable && node.Selectable)
            {
                return allowed;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified node can be collapsed.
        /// </summary>
        public virtual bool CanCollapse(NodeTree tree, TreeNode2 node, bool allNodes, bool byUser)
        {
            return tree.NodeUserExpandable;
        }

        /// <summary>
        /// Determines whether the specified node can be expanded.
        /// </summary>
        public virtual bool CanExpand(NodeTree tree, TreeNode2 node, bool allNodes, bool byUser)
        {
            return tree.NodeUserExpandable;
        }

        /// <summary>
        /// Starts an edit session, if label editing is enabled.
        /// </summary>
        public virtual void SizeEditor(NodeTree tree, TreeNode2 node)
        {
            //Validate the edit condition
            if(tree.NodeLabelEditable && tree.HasVisibleAncestors(node) && tree.ScrollIntoView(node))
            {
               System.Drawing.Rectangle editBounds = GetTextBounds(tree, node);

                System.Drawing.Font font = GetFont(tree, node);
                using(System.Drawing.Graphics graphics = tree.CreateGraphics())
                {
                    // The text is measured with an extra "W" so the editor has room for the next
                    // character to be typed.
                    System.Drawing.SizeF textSize = graphics.MeasureString(node.Text + "W", font);
                    // "01234" sets the minimum editor width, so short or empty labels still get a
                    // usable box.
                    System.Drawing.SizeF minSize = graphics.MeasureString("01234", font);

                    if(minSize.Width > textSize.Width){textSize.Width = minSize.Width;}

                    //Shrink the height to the text height and center it
                    if(minSize.Height < editBounds.Height)
                    {
                        // Shrinks the box to the text height and centers it, one pixel lower; e.g.
                        // a 20-pixel row and 14-pixel text give a 14-pixel box 4 pixels down.
                        int difference = editBounds.Height - (int)minSize.Height;
                        editBounds.Height -= difference;
                        editBounds.Y += 1 + difference / 2;
                    }

                    //Adjust the width so that it matches the current text size (sum the borders)
                    editBounds.Width = (int)textSize.Width + System.Windows.Forms.SystemInformation.BorderSize.Width * 2;

                    tree.BeginEdit(node, editBounds);
                }
            }
        }

        /// <summary>
        /// Determines the bounding box of the text of the node.
        /// </summary>
        public virtual System.Drawing.Rectangle GetTextBounds(NodeTree tree, TreeNode2 node)
        {
            // Uses the same check box and image offsets as PaintNode, so the editor and hit tests
            // line up with the painted text.
            System.Drawing.Rectangle textBounds = node.Element.Bounds;
            System.Drawing.Size checkBoxSize = GetCheckBoxSize(tree, node);
            int offset;
            if(checkBoxSize != System.Drawing.Size.Empty)
            {
                offset = tree.CheckGap + checkBoxSize.Width + tree.ImageGap;
                textBounds.X += offset;
                textBounds.Width -= offset;
            }

            System.Drawing.Size imageSize = GetImageSize(tree, node);

            if(imageSize != System.Drawing.Size.Empty)
            {
                int imageOffset = tree.NodeImageOffset + imageSize.Width + tree.NodeTextOffset;
                textBounds.X += imageOffset;
                textBounds.Width -= imageOffset;
            }

            return textBounds;
        }


        // Do nothing for optimization
        public virtual void Cleanup(NodeTree tree)
        {
        }

        #endregion

        #region Drag and Drop methods

        public virtual TreeNode2 NodeAt(NodeTree tree, System.Drawing.Point location)
        {
            if(tree.NodeFullWidth)
            {
                // In full-width mode a node is found by its row alone, matching HitTest.
                return tree.NodeAtRow(location.Y);
            }

            return tree.NodeAt(location);
        }

        public virtual void DragEnter(NodeTree tree, TreeNode2 node, System.Windows.Forms.DragEventArgs e)
        {
            tree.RaiseNodeDragEnter(node, e);
        }

        public virtual void DragOver(NodeTree tree, TreeNode2 node, System.Windows.Forms.DragEventArgs e)
        {
            tree.RaiseNodeDragOver(node, e);
        }

        public virtual void DragLeave(NodeTree tree, TreeNode2 node)
        {
            // Leaving a node during a drag raises the tree's NodeExpanded event for it.
            tree.RaiseNodeExpanded(node);
        }

        public virtual void DragDrop(NodeTree tree, TreeNode2 node, System.Windows.Forms.DragEventArgs e)
        {
            tree.RaiseNodeDragDrop(node, e);
        }

        #endregion

        #region Auto expand handler

        /// <summary>
        /// Expands a node if the auto-expanding timer hits.
        /// </summary>
        public virtual void AutoExpand(NodeTree tree, TreeNode2 node)
        {
            // Expands only nodes that are collapsed and have children.
            if(tree.NodeExpandOnDragHover && !node.Expanded && node.Nodes.Count > 0)
            {
                node.Expand();
            }
        }
        #endregion

        // Do nothing, for optimization
        public virtual void OnBeginPaint(NodeTree tree, System.Drawing.Graphics graphics, System.Collections.ArrayList nodes)
        {
        }

        // Do nothing, for optimization
        public virtual void OnEndPaint(NodeTree tree, System.Collections.ArrayList nodes)
        {
        }

        public virtual System.Drawing.Font GetFont(NodeTree tree, TreeNode2 node)
        {
            return node.Font;
        }
    }
}
