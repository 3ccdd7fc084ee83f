namespace Ui.Controls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using Crownwood.DotNetMagic.Painting;
	using Forms2.Widgets.Win32;

	/// <summary>
	/// Represents a Windows tree view control that supports several features for notifying and updating the user interface.
	/// </summary>
	internal partial class NodeTree : System.Windows.Forms.Control
	{
		#region 屬性存取子
		public Brush GetNodeBackBrush()
		{
			if (expandBrush == null)
			{
				expandBrush = new SolidBrush(HotBackColor);
			}

			return expandBrush;
		}

		public Brush GetNodeForeBrush()
		{
			if (collapseBrush == null)
			{
				collapseBrush = new SolidBrush(NodeForeColor);
			}

			return collapseBrush;
		}

		public Brush GetNodeLineBrush()
		{
			if (markBrush == null)
			{
				markBrush = new SolidBrush(NodeLineColor);

			}
			return markBrush;
		} 
		#endregion

		#region 方法
		internal void ComputeEdgeColors(GradientColorMode mode, Color color, ref Color color1, ref Color color2)
		{
			GradientColorMode _mode = mode;
			if (_mode == GradientColorMode.Light)
			{
				color1 = ControlPaint.Light(color);
				color2 = color;
				return;
			}
			if (_mode == GradientColorMode.Medium)
			{
				color1 = ControlPaint.Light(color);
				color2 = ControlPaint.Dark(color);
				return;
			}
			if (_mode == GradientColorMode.Strong)
			{
				color1 = ControlPaint.Light(color);
				color2 = ControlPaint.DarkDark(color);
				return;
			}
			if (_mode == GradientColorMode.Soft)
			{
				color1 = ControlPaint.LightLight(color);
				color2 = color;
				return;
			}
			if (_mode != GradientColorMode.Contrast)
			{
				return;
			}
			color1 = ControlPaint.LightLight(color);
			color2 = ControlPaint.DarkDark(color);
		}
		internal void DrawExpandButton(Graphics graphics, Rectangle bounds, bool expanded)
		{
			if (IsThemed)
			{
				bounds = ToContent(bounds);
				ExpandState state;
				if (expanded)
				{
					state = ExpandState.Open;
				}
				else
				{
					state = ExpandState.Closed;
				}
				expandRenderer.DrawThemeBackground(graphics, bounds, 2, (int)state);
			}
		}
		internal void DrawCheckBox(Graphics graphics, Rectangle bounds, CheckState checkState, CheckBoxStyle style, bool hot)
		{
			if (IsThemed)
			{
				bounds = ToContent(bounds);
				CheckPartState partState;
				CheckPart part;
				if (style == CheckBoxStyle.Radio)
				{
					part = CheckPart.RadioButton;
				}
				else
				{
					part = CheckPart.CheckBox;
				}
				switch (checkState)
				{
					case CheckState.Checked:
						if (hot)
							partState = CheckPartState.CheckedHot;
						else
							partState = CheckPartState.CheckedNormal;
						break;
					case CheckState.Indeterminate:
						if (hot)
							partState = CheckPartState.MixedHot;
						else
							partState = CheckPartState.MixedNormal;
						break;
					default:
						if (hot)
							partState = CheckPartState.UncheckedHot;
						else
							partState = CheckPartState.UncheckedNormal;
						break;
				}
				buttonTheme.DrawThemeBackground(graphics, bounds, (int)part, (int)partState);
			}
		}
		internal bool IsFirstVisible(TreeNode2 node)
		{
			if (visibleNodes.Count == 0)
			{
				return false;
			}
			return (object)(visibleNodes[0] as TreeNode2) == (object)node;
		}
		internal bool IsLastVisible(TreeNode2 node)
		{
			if (visibleNodes.Count == 0)
			{
				return false;
			}
			return (object)(visibleNodes[visibleNodes.Count - 1] as TreeNode2) == (object)node;
		}
		internal bool HasVisibleAncestors(TreeNode2 node)
		{
			if (node == null)
			{
				return false;
			}
			while (true)
			{
				node = node.Parent;
				if (node != null)
				{
					if (node.Visible && node.Expanded)
					{
						continue;
					}
					return false;
				}
				break;
			}
			return true;
		}
		internal Point ToContent(Point point)
		{
			point.Offset(closeBounds.X, closeBounds.Y);
			if (ScrollMode == NodeViewMode.Pixel)
			{
				point.Offset(-scrollOffset.X, -scrollOffset.Y);
			}
			else if (visibleNodes.Count > 0)
			{
				TreeNode2 viewController = visibleNodes[scrollOffset.Y] as TreeNode2;
				point.Offset(-scrollOffset.X, -viewController.Layout.Bounds.Top);
			}
			return point;
		}
		internal Point ToClient(Point point)
		{
			if (ScrollMode == NodeViewMode.Pixel)
			{
				point.Offset(scrollOffset.X, scrollOffset.Y);
			}
			else if (visibleNodes.Count > 0)
			{
				TreeNode2 viewController = visibleNodes[scrollOffset.Y] as TreeNode2;
				point.Offset(scrollOffset.X, viewController.Layout.Bounds.Top);
			}
			point.Offset(-closeBounds.X, -closeBounds.Y);
			return point;
		}
		internal Rectangle ToContent(Rectangle rectangle)
		{
			rectangle.Offset(closeBounds.X, closeBounds.Y);
			if (ScrollMode == NodeViewMode.Pixel)
			{
				rectangle.Offset(-scrollOffset.X, -scrollOffset.Y);
			}
			else if (visibleNodes.Count > 0)
			{
				TreeNode2 viewController = visibleNodes[scrollOffset.Y] as TreeNode2;
				rectangle.Offset(-scrollOffset.X, -viewController.Layout.Bounds.Top);
			}
			return rectangle;
		}
		internal Rectangle ToClient(Rectangle rectangle)
		{
			if (ScrollMode == NodeViewMode.Pixel)
			{
				rectangle.Offset(scrollOffset.X, scrollOffset.Y);
			}
			else if (visibleNodes.Count > 0)
			{
				TreeNode2 viewController = visibleNodes[scrollOffset.Y] as TreeNode2;
				rectangle.Offset(scrollOffset.X, viewController.Layout.Bounds.Top);
			}
			rectangle.Offset(-closeBounds.X, -closeBounds.Y);
			return rectangle;
		}
		internal TreeNode2 NodeAt(Point point)
		{
			TreeNode2 viewController = NodeAtRow(point.Y);
			if ((object)viewController != null)
			{
				Point pt = ToClient(point);
				if (pt.X < viewController.Layout.Bounds.Left || pt.X > viewController.Layout.Bounds.Right)
				{
					viewController = null;
				}
			}
			return viewController;
		}
		internal int FindRowIndex(int top)
		{
			if (visibleNodes.Count == 0)
			{
				return 0;
			}
			if (top < (visibleNodes[0] as TreeNode2).Layout.Bounds.Top)
			{
				return -1;
			}
			int start = 0;
			int end = visibleNodes.Count - 1;

			while (true)
			{
				int middle = start + ((end - start) / 2);

				int middleBottom = (visibleNodes[middle] as TreeNode2).Layout.Bounds.Bottom;
				if (start == end)
				{
					if (middleBottom < top)
					{
						return -1;
					}
					return end;
				}
				if (middleBottom < top)
				{
					start = middle + 1;
				}
				else
				{
					end = middle;
				}
			}
		}
		internal int IndexOfNode(TreeNode2 node)
		{
			return visibleNodes.IndexOf(node);
		}
		internal TreeNode2 NodeAtRow(int Y)
		{
			if (Y < clientArea.Top || Y > clientArea.Bottom)
			{
				return null;
			}

			Point adjusted = ToClient(new Point(0, Y));
			int index = FindRowIndex(adjusted.Y);
			if (index < 0 || index >= visibleNodes.Count)
			{
				return null;
			}

			TreeNode2 ret = visibleNodes[index] as TreeNode2;
			if (adjusted.Y >= ret.Layout.Bounds.Top && adjusted.Y <= ret.Layout.Bounds.Bottom)
			{
				return ret;
			}

			return null;
		}
		/// <summary>
		/// 強制重繪控制項.
		/// </summary>
		public void MarkDirty()
		{
			this.isRefreshPending = true;
			this.FinishUpdate();
		}
		#endregion

		#region Properties

		/// <summary>
		/// 取得目前拖放作業的節點。
		/// </summary>
		public TreeNode2 PressedNode
		{
			get
			{
				if (dragEffect != DragDropEffects.None)
					return dropTabState;
				return null;
			}
		}

		internal int CheckedCount
		{
			get
			{
				return (checkedNodes.Count);
			}
		}

		public TreeNode2 HotNode
		{
			get { return hotNode; }
		}

		internal Size GlyphSize
		{
			get { return (new Size(13, 13)); }
		}

		internal Rectangle DrawRectangle
		{
			get { return closeBounds; }
		}

		internal Rectangle ClientBounds
		{
			get { return clientArea; }
		}

		public TreeNode2 FirstNode
		{
			get { return firstNode; }
		}

		internal TreeNode2 ContextNode
		{
			get { return contextNode; }
		}

		public Point DragOrigin
		{
			get { return dragOrigin; }
			set { dragOrigin = value; }
		}

		internal bool IsThemed
		{
			get { return expandRenderer.IsThemed && buttonTheme.IsThemed; }
		}

		internal ColorScheme ActiveTheme
		{
			get { return itemStyle; }
		}

		internal Size ThemePartSize
		{
			get { return tabSize; }
		}

		#endregion

		#region UI Functions

		#region Timer Callback

		/// <summary>
		/// 當滑鼠游標自動置於節點上時所執行。
		/// </summary>
		private void OnExpandTimerTick(object sender, System.EventArgs e)
		{
			expandTimer.Stop();
			if (dropTabState != null)
				dropTabState.Tree.OnDragHover(this, dropTabState);
		}

		/// <summary>
		/// 自動捲動畫面。
		/// </summary>
		private void OnScrollTimerTick(object sender, System.EventArgs e)
		{
			if (isDropIndicatorShown)
			{
				if (scrollOffset.Y == 0)
				{
					autoScrollTimer.Stop();
					return;
				}
				if (ScrollMode == NodeViewMode.Pixel)
				{
					scrollOffset.Y -= ScrollStep;
				}
				else
				{
					scrollOffset.Y -= 1;
				}
				scrollOffset.Y = Math.Max(0, scrollOffset.Y);
				this.FinishUpdate();
				return;
			}
			if (ScrollMode == NodeViewMode.Pixel)
			{
				scrollOffset.Y += ScrollStep;
			}
			else
			{
				scrollOffset.Y += 1;
			}
			this.FinishUpdate();
		}

		/// <summary>
		/// 計時器的 Tick 事件，重新整理等待處理的節點。
		/// </summary>
		private void OnCollapseTimerTick(object sender, System.EventArgs e)
		{
			collapseTimer.Stop();
			if (collapseNode != null)
			{
				if (CheckedCount == 1 && collapseNode.IsSelected)
					collapseNode.RefreshInTree();
				collapseNode = null;
			}
		}

		/// <summary>
		/// 計時器的 Tick 事件，於滑鼠位置顯示節點的提示。
		/// </summary>
		private void OnPopupTimerTick(object sender, EventArgs e)
		{
			dragScrollTimer.Stop();

			VisualStyle style;

			switch (this.GroupColoring)
			{
				case GroupColorScheme.TiledLight:
				case GroupColorScheme.TiledDark:
					style = VisualStyle.Tiled;
					break;
				case GroupColorScheme.GradientLight:
				case GroupColorScheme.GradientDark:
					style = VisualStyle.Gradient;
					break;
				case GroupColorScheme.StandardLight:
				case GroupColorScheme.StandardDark:
					style = VisualStyle.Standard;
					break;
				case GroupColorScheme.PlainLight:
				case GroupColorScheme.PlainDark:
					style = VisualStyle.Plain;
					break;
				default:
					style = VisualStyle.Classic;
					break;
			}

			dropPopup = new HintPopup(style);
			dropPopup.Text = ContextNode.ToolTipText;
			dropPopup.ShowAt(new Point(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y + 24));
		}
		#endregion

		#region 編輯器

		/// <summary>
		/// 當編輯器失去輸入狀態時，進行結束編輯的動作。
		/// </summary>
		private void OnEditLeave(object sender, System.EventArgs e)
		{
			EndEdit(false);
		}

		/// <summary>
		/// 當按下編輯器時，進行適當動作。
		/// </summary>
		private void OnEditKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				EndEdit(true);
			if (e.KeyCode == Keys.Return)
				EndEdit(false);
		}

		/// <summary>
		/// 根據編輯器的內容調整其大小。
		/// </summary>
		private void OnEditTextChanged(object sender, System.EventArgs e)
		{
			using (Graphics graphics = editBox.CreateGraphics())
			{
				SizeF editSize = graphics.MeasureString(editBox.Text + "W", editBox.Font);
				SizeF intSize = graphics.MeasureString("01234", editBox.Font);
				if (intSize.Width > editSize.Width)
					editSize.Width = intSize.Width;
				Rectangle bounds = new Rectangle(editBox.Location, editBox.Size);
				bounds.Width = (int)editSize.Width + SystemInformation.BorderSize.Width * 2;
				if (bounds.Right > clientArea.Right)
					bounds.Width -= (bounds.Right - clientArea.Right);
				editBox.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}
		#endregion

		#region 處理垂直和水平捲動

		/// <summary>
		/// 垂直捲動。
		/// </summary>
		private void OnVScroll(object sender, System.EventArgs e)
		{
			scrollOffset.Y = verticalScrollBar.Value;
			if (HotNode != null)
				EndEdit(false);
			Refresh();
		}

		/// <summary>
		/// 水平捲動。
		/// </summary>
		private void OnHScroll(object sender, System.EventArgs e)
		{
			scrollOffset.X = horizontalScrollBar.Value;
			if (HotNode != null)
				EndEdit(false);
			Refresh();
		}

		private void OnLayoutRequested(object sender, EventArgs e)
		{
			ResetLayout();
		}

		/// <summary>
		/// 當使用者喜好設定改變時，執行適當動作。
		/// </summary>
		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			itemStyle.Reset();
			InvalidateContent();
		}
		#endregion
		#endregion

		#region 視圖亂數函式
		private void OnLoadMetrics(object sender, System.EventArgs e)
		{
			using (Graphics graphics = this.CreateGraphics())
			{
				ApplyBorderStyle(graphics);
				if (this.IsThemed)
					tabSize = expandRenderer.GetThemePartSize(graphics, 2, 1, ThemePart.TrueSize);
			}
			DisposeBorderGdi();
			DisposeNodeGdi();
			DisposeGuideGdi();
			DisposeArrowGdi();
			ResetLayout();
			FinishUpdate();
		}

		private void ResetAllSettings()
		{
			ResetViewController();
			ResetCustomLabel();
			ResetViewMode();
			base.ResetBackColor();
			ResetBorderStyle();
			ResetTextColor();
			ResetRenderers();
			ResetLineColor();
			ResetLineWidth();
			ResetDotStyle();
			ResetIndentWidth();
			ResetAlignment();
			ResetHeaderTextColor();
			ResetSubtitleColor();
			ResetPanelBackColor();
			ResetNodeShape();
			DisableIconDisplay();
			ResetFrameShape();
			ResetRowHeight();
			ResetSizeMode();
			ResetSpacing();
			ResetMaxDepth();
			ResetMinDepth();
			ResetZoomLevel();
			ResetScrollMode();
			ResetShadowColor();
			ResetHighlightBackColor();
			ResetGridBackColor();
			ResetSeparatorColor();
			ResetCaptionColor();
			ResetFooterColor();
			ResetBorderColor();
			ResetStartAnchor();
			ResetEndAnchor();
			ResetLayoutMode();
			EnableSnapping();
			ResetScrollX();
			ResetScrollY();
			ResetTextFont();
			DisableHover();
			ResetGapWidth();
			ResetGapHeight();
			ResetGapDepth();
			ResetShadeColor();
			ResetNodeTextColor();
			ResetNodeBorderColor();
			ResetLabelStyle();
			ResetHotTrackColor();
			ResetHoverTextColor();
			ResetTitleFontStyle();
			DisableTitleWrap();
			ResetSelectionColor();
			ResetSelectionBorder();
			ResetSelectionTextColor();
			ResetSubtitleFontStyle();
			DisableSubtitleWrap();
			ResetDefaultLayout();
			ResetDefaultAnchor();
			EnableShadow();
			ResetBorderWidth();
			ResetPadFactor();
			EnableRoundCorners();
			ResetTreeStyle();
			ResetExpandMode();
			ResetExpandStyle();
			DisableExpandAnimation();
			DisableHorizontalScroll();
			DisableCentering();
			EnableVerticalScroll();
			ResetMaxWidth();
			ResetMinWidth();
			EnableLooping();
			ResetInfoTextColor();
			ResetInfoBackColor();
			ResetInfoBorderColor();
			ResetControlColor();
			DisableCompactMode();
			ResetDefaultAlignment();
			ResetDefaultFlow();
			ResetTextRenderingHint();
			EnableDoubleBuffer();
			EnableExpandIcon();
			ResetSelectionMode();
			ResetFocusIndex();
			ResetRowHeightFromFont();
			ResetMaxHeight();
			ResetTextRendering();
			ClearHoverBackColor();
			ClearHoverBorderColor();
			ResetActiveFontStyle();
			DisableActiveBorder();
			ResetGroupKind();
			ResetActiveColor();
			ResetFrameColor();
			ResetActiveTextColor();
			ResetFontStyle();
			DisableCollapse();
			ResetCollapseMode();
			ResetCollapseStyle();
			DisableStriping();
			DisableGridLines();
			EnableBadges();
			EnableKeyboard();
			EnableAccessibility();
			EnableDragDrop();
			ResetFont();
		}
		#endregion

		#region // Menu Item
		private void FocusClosestVisible()
		{
			if (focusedNode != null)
			{
				Int32[] collectionIndex = GetIndexPath(focusedNode);
				TreeNode2 resultNode = null;
				NodeCollection list = Nodes;
				foreach (int i in collectionIndex)
				{
					if (i == -1)
						break;
					TreeNode2 tempNode = list[i];
					if (tempNode.Visible == false)
						break;
					resultNode = tempNode;
					if (resultNode.Expanded == false)
						break;
					list = resultNode.Nodes;
				}
				if (resultNode != null)
				{
					if (resultNode != focusedNode)
						SetSelected(resultNode);
				}
				else
				{
					TreeNode2 rootFirstChild = Nodes.GetFirstNode();
					if (rootFirstChild != null)
						SetSelected(rootFirstChild);
				}
			}
		}

		private void MoveFocusDown(bool selectNode)
		{
			if (focusedNode != null)
			{
				if (Nodes.Count == 0)
				{
					focusedNode = null;
					return;
				}

				Int32[] collectionIndex = GetIndexPath(focusedNode);
				TreeNode2 resultNode = null;
				NodeCollection list = Nodes;
				foreach (int index in collectionIndex)
				{
					if (index == -1)
					{
						this.focusedNode = null;
						resultNode = null;
						break;
					}
					TreeNode2 tempNode = list[index];
					if (tempNode.Visible == true && tempNode.IsMeasured == false)
					{
						resultNode = tempNode;
						if (resultNode.Expanded == false)
							break;
						list = resultNode.Nodes;
					}
					else
					{
						bool foundNext = false;
						for (int i = index + 1; i < list.Count; i++)
						{
							if (list[i].Visible == true && list[i].IsMeasured == false)
							{
								resultNode = list[i];
								foundNext = true;
								break;
							}
						}
						if (foundNext == true)
							break;
						for (int i = index - 1; i >= 0; i--)
						{
							if (list[i].Visible == true && list[i].IsMeasured == false)
							{
								resultNode = list[i];
								break;
							}
						}
						break;
					}
				}
				if (resultNode != null)
				{
					if (resultNode != focusedNode)
					{
						if (selectNode) Select(resultNode);

						SetSelected(resultNode);
					}
				}
				else
				{
					TreeNode2 rootFirstChild = Nodes.GetFirstNode();
					if (rootFirstChild != null)
					{
						if (rootFirstChild.IsMeasured == true)
							rootFirstChild = rootFirstChild.NextVisible;
						if (rootFirstChild != null)
						{
							if (selectNode) Select(rootFirstChild);

							SetSelected(rootFirstChild);
						}
					}
				}
			}
		}

		private void MoveFocusDownFrom(bool selectNode)
		{
			if (focusedNode != null)
			{
				if (Nodes.Count == 0)
				{
					focusedNode = null;
					return;
				}

				Int32[] collectionIndex = GetIndexPath(focusedNode);
				TreeNode2 resultNode = null;
				NodeCollection list = Nodes;
				foreach (int index in collectionIndex)
				{
					if (index == -1)
					{
						this.focusedNode = null;
						resultNode = null;
						break;
					}
					TreeNode2 tempNode = list[index];
					if (tempNode.Visible == true && tempNode.IsMeasured == false)
					{
						resultNode = tempNode;
						if (resultNode.Expanded == false)
							break;
						list = resultNode.Nodes;
					}
					else
					{
						bool foundNext = false;
						for (int i = index; i < list.Count; i++)
						{
							if (list[i].Visible == true && list[i].IsMeasured == false)
							{
								resultNode = list[i];
								foundNext = true;
								break;
							}
						}
						if (foundNext == true)
							break;
						for (int i = index - 1; i >= 0; i--)
						{
							if (list[i].Visible == true && list[i].IsMeasured == false)
							{
								resultNode = list[i];
								break;
							}
						}
						break;
					}
				}
				if (resultNode != null)
				{
					if (resultNode != focusedNode)
					{
						if (selectNode) Select(resultNode);

						SetSelected(resultNode);
					}
				}
				else
				{
					TreeNode2 rootFirstChild = Nodes.GetFirstNode();
					if (rootFirstChild != null)
					{
						if (rootFirstChild.IsMeasured == true)
							rootFirstChild = rootFirstChild.NextVisible;
						if (rootFirstChild != null)
						{
							if (selectNode) Select(rootFirstChild);

							SetSelected(rootFirstChild);
						}
					}
				}
			}
		}

		private bool EnsureNodeVisible(TreeNode2 node, bool expand, bool makeVisible)
		{
			if (expand || makeVisible)
			{
				TreeNode2 pathNode = node;
				bool modified = false;
				while (true)
				{
					if (pathNode.Visible == false)
					{
						if (!makeVisible)
							return (false);
						pathNode.Visible = true;
						modified = true;
					}
					if (pathNode.Expanded == false && (object)pathNode != (object)node)
					{
						if (!expand)
							return (false);
						pathNode.Expand();
						modified = true;
					}
					if (pathNode.Parent == null)
						break;
					pathNode = pathNode.Parent;
				}
				if (modified)
				{
					isInitialized = false;

					using (Graphics graphics = this.CreateGraphics())
					{
						PaintItems(graphics);
					}
					InvalidateContent();
				}
			}
			return (true);
		}

		private int FirstVisibleRow(Rectangle clientRect)
		{
			if (ScrollMode == NodeViewMode.Row)
			{
				return (scrollOffset.Y);
			}

			int nodeIndex = FindRowIndex(scrollOffset.Y);
			if (nodeIndex >= 0)
			{
				TreeNode2 partialNode = visibleNodes[nodeIndex] as TreeNode2;
				if (partialNode.Layout.Bounds.Top < scrollOffset.Y && nodeIndex < visibleNodes.Count - 1)
				{
					return (nodeIndex + 1);
				}
				return (nodeIndex);
			}
			return (-1);
		}

		private int LastVisibleRow(Rectangle clientRect)
		{
			if (ScrollMode == NodeViewMode.Row)
			{
				TreeNode2 topNode = visibleNodes[scrollOffset.Y] as TreeNode2;
				int yMax = clientRect.Height + topNode.Layout.Bounds.Top;

				int nodeIndex = FindRowIndex(yMax);
				if (nodeIndex >= 0)
				{
					TreeNode2 partialNode = visibleNodes[nodeIndex] as TreeNode2;
					Rectangle nodeRect = partialNode.Layout.Bounds;
					if (nodeRect.Bottom >= yMax && nodeIndex > 0)
					{
						return (nodeIndex - 1);
					}
					else
					{
						return (nodeIndex);
					}
				}
				return (visibleNodes.Count - 1);
			}

			int yMax1 = clientRect.Height + scrollOffset.Y;

			int nodeIndex1 = FindRowIndex(yMax1);
			if (nodeIndex1 >= 0)
			{
				TreeNode2 partialNode = visibleNodes[nodeIndex1] as TreeNode2;
				if (partialNode.Layout.Bounds.Bottom >= yMax1 && nodeIndex1 > 0)
				{
					return (nodeIndex1 - 1);
				}
				return (nodeIndex1);
			}
			return (visibleNodes.Count - 1);
		}

		private int PageUpRow(int nodeIndex, Rectangle clientRect)
		{
			int clientHeight = clientRect.Height;

			TreeNode2 node = visibleNodes[nodeIndex] as TreeNode2;
			clientHeight -= node.Layout.Bounds.Height;

			while (clientHeight > 0 && nodeIndex > 0)
			{
				node = visibleNodes[nodeIndex - 1] as TreeNode2;
				clientHeight -= node.Layout.Bounds.Height + ItemSpacing;
				if (clientHeight > 0)
					nodeIndex--;
			}

			return (nodeIndex);
		}


		private TreeNode2 PageUpNode(TreeNode2 node, Rectangle clientRect)
		{
			int nodeIndex = visibleNodes.IndexOf(node);
			if (nodeIndex == -1)
				return (null);

			int clientHeight = clientRect.Height;
			while (clientHeight > 0 && nodeIndex > 0)
			{
				TreeNode2 prevNode = visibleNodes[nodeIndex - 1] as TreeNode2;
				clientHeight -= prevNode.Layout.Bounds.Height + ItemSpacing;
				if (clientHeight > 0)
					nodeIndex--;
			}

			return (visibleNodes[nodeIndex] as TreeNode2);
		}

		private TreeNode2 PageDownNode(TreeNode2 node, Rectangle clientRect)
		{
			int nodeIndex = visibleNodes.IndexOf(node);
			if (nodeIndex == -1)
				return (null);

			int clientHeight = clientRect.Height;
			while (clientHeight > 0 && nodeIndex < visibleNodes.Count - 1)
			{
				TreeNode2 nextNode = visibleNodes[nodeIndex + 1] as TreeNode2;
				clientHeight -= nextNode.Layout.Bounds.Height + ItemSpacing;
				if (clientHeight > 0)
					nodeIndex++;
			}
			return (visibleNodes[nodeIndex] as TreeNode2);
		}

		private bool NavigatePrevious(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 previousNode = null;

			if (focusedNode != null)
			{
				previousNode = focusedNode.PreviousVisible;
			}
			else
			{
				previousNode = Nodes.GetFirstNode();
			}

			if (previousNode != null)
			{
				if (setFocusOnly)
				{
					SetSelected(previousNode);
				}
				else
				{
					Select(previousNode, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool NavigateNext(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 nextNode = null;

			if (focusedNode != null)
			{
				nextNode = focusedNode.NextVisible;
			}
			else
			{
				nextNode = Nodes.GetFirstNode();
			}

			if (nextNode != null)
			{
				if (setFocusOnly)
				{
					SetSelected(nextNode);
				}
				else
				{
					Select(nextNode, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool NavigateLeft(bool extendSelection, bool setFocusOnly)
		{
			if (!extendSelection && !setFocusOnly)
			{
				if (focusedNode != null)
				{
					if (focusedNode.Expanded == true)
					{
						if (focusedNode.Tree.CanCollapse(this, focusedNode, true, false))
							focusedNode.Collapse();
					}
					else
					{
						TreeNode2 parent = focusedNode.Parent;
						if (parent != null)
						{
							if (this.SelectionMode == DropMode.None)
							{
								SetSelected(parent);
							}
							else
							{
								SetSingleChecked(parent);
							}
						}
					}
				}
			}
			return (true);
		}

		private bool NavigateRight(bool extendSelection, bool setFocusOnly)
		{
			if (!extendSelection && !setFocusOnly)
			{
				if (focusedNode != null)
				{
					if (focusedNode.Expanded == false)
					{
						if (focusedNode.Tree.CanExpand(this, focusedNode, true, false))
							focusedNode.Expand();
					}
					else
					{
						TreeNode2 firstChild = focusedNode.Nodes.GetFirstNode();
						if (firstChild != null)
						{
							if (this.SelectionMode == DropMode.None)
							{
								SetSelected(firstChild);
							}
							else
							{
								SetSingleChecked(firstChild);
							}
						}
					}
				}
			}
			return (true);
		}

		private bool NavigateFirst(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 firstChild = Nodes.GetFirstNode();
			if (firstChild != null)
			{
				if (setFocusOnly || this.SelectionMode == DropMode.None)
				{
					SetSelected(firstChild);
				}
				else
				{
					Select(firstChild, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool NavigateLast(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 lastChild = Nodes.GetLastNode();
			if (lastChild != null)
			{
				if (setFocusOnly || this.SelectionMode == DropMode.None)
				{
					SetSelected(lastChild);
				}
				else
				{
					Select(lastChild, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool NavigatePageUp(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 upNextNode = null;

			if (focusedNode != null)
			{
				int clientY = FirstVisibleRow(closeBounds);
				if (clientY >= 0)
				{
					if (visibleNodes.IndexOf(focusedNode) > clientY)
					{
						upNextNode = visibleNodes[clientY] as TreeNode2;
					}
					else
					{
						upNextNode = PageUpNode(focusedNode, closeBounds);
					}
				}
			}
			else
			{
				upNextNode = Nodes.GetFirstNode();
			}

			if (upNextNode != null)
			{
				if (setFocusOnly || this.SelectionMode == DropMode.None)
				{
					SetSelected(upNextNode);
				}
				else
				{
					Select(upNextNode, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool NavigatePageDown(bool extendSelection, bool setFocusOnly)
		{
			TreeNode2 downNextNode = null;

			if (focusedNode != null)
			{
				int clientY = LastVisibleRow(closeBounds);
				if (clientY >= 0)
				{
					if (visibleNodes.IndexOf(focusedNode) < clientY)
					{
						downNextNode = visibleNodes[clientY] as TreeNode2;
					}
					else
					{
						downNextNode = PageDownNode(focusedNode, closeBounds);
					}
				}
			}
			else
			{
				downNextNode = Nodes.GetLastNode();
			}

			if (downNextNode != null)
			{
				if (setFocusOnly || this.SelectionMode == DropMode.None)
				{
					SetSelected(downNextNode);
				}
				else
				{
					Select(downNextNode, extendSelection, setFocusOnly);
				}
			}

			return (true);
		}

		private bool ExpandFocused()
		{
			if (focusedNode != null && focusedNode.Expanded == false)
			{
				if (focusedNode.Tree.CanExpand(this, focusedNode, true, false))
					focusedNode.Expand();
			}
			return (true);
		}

		private bool CollapseFocused()
		{
			if (focusedNode != null && focusedNode.Expanded == true)
			{
				if (focusedNode.Tree.CanCollapse(this, focusedNode, true, false))
					focusedNode.Collapse();
			}
			return (true);
		}
		private void ToggleCheck(TreeNode2 node)
		{
			bool selectedNodesCountChanged = false;
			bool selectionChanged = false;

			if (node.Tree.CanSelect(this, node))
			{
				if (!checkedNodes.ContainsKey(node))
				{
					if (RaiseBeforeSelect(node))
					{
						checkedNodes.Add(node, node);
						selectedNodesCountChanged = true;
					}
				}
				else
				{
					checkedNodes.Remove(node);
					selectionChanged = true;
				}
				anchorNode = node;
				InvalidateNode(node);
			}

			SetSelected(node);

			if (selectedNodesCountChanged)
			{
				RaiseAfterSelect(node);
			}

			if (selectionChanged)
			{
				RaiseNodeClick(node);
			}

			if (selectedNodesCountChanged || selectionChanged)
			{
				RaiseLayoutChanged();
			}
		}
		private void CheckRange(TreeNode2 node)
		{
			if (anchorNode != null)
			{
				if (HasVisibleAncestors(anchorNode))
				{
					if ((object)anchorNode == (object)node)
					{
						SetSingleChecked(node);
						SetSelected(node);
					}
					else
					{
						Hashtable oldSelectedNodes = (Hashtable)checkedNodes.Clone();
						ClearSelection();

						int[] nodeX = GetIndexPath(anchorNode);
						int[] nodeY = GetIndexPath(node);

						TreeNode2 fromNode = node;
						TreeNode2 toNode = anchorNode;

						if (IsPathBefore(nodeX, nodeY) == true)
						{
							fromNode = anchorNode;
							toNode = node;
						}

						bool reachTo = false;
						ArrayList newSelectedNodes = new ArrayList();
						do
						{
							bool wasSelected = oldSelectedNodes.ContainsKey(fromNode);
							if (fromNode.Tree.CanSelect(this, fromNode))
							{
								if (wasSelected || RaiseBeforeSelect(fromNode))
								{
									checkedNodes.Add(fromNode, fromNode);
									InvalidateNode(fromNode);
									if (!wasSelected)
									{
										newSelectedNodes.Add(fromNode);
									}
								}
							}
							if (reachTo == true)
							{
								break;
							}
							fromNode = fromNode.NextVisible;
							if ((object)fromNode == (object)toNode)
							{
								reachTo = true;
							}
						} while (fromNode != null);

						SetSelected(node);

						bool selectionChanged = false;

						foreach (TreeNode2 oldNode in oldSelectedNodes.Keys)
						{
							if (!checkedNodes.Contains(oldNode))
							{
								RaiseNodeClick(oldNode);
								selectionChanged = true;
							}
						}
						foreach (TreeNode2 newNode in newSelectedNodes)
						{
							RaiseAfterSelect(newNode);
							selectionChanged = true;
						}
						if (selectionChanged)
						{
							RaiseLayoutChanged();
						}
					}
				}
				else
				{
					anchorNode = null;
				}
			}
			if (anchorNode == null)
			{
				ToggleCheck(node);
			}
		}
		private void SetSingleChecked(TreeNode2 node)
		{
			bool selectedNodesCountChanged = false;
			bool selectionChanged = false;

			bool wasSelected = checkedNodes.ContainsKey(node);
			Hashtable oldSelectedNodes = (Hashtable)checkedNodes.Clone();

			ClearSelection();

			if (node.Tree.CanSelect(this, node))
			{
				if (wasSelected || RaiseBeforeSelect(node))
				{
					checkedNodes.Add(node, node);
					anchorNode = node;
					InvalidateNode(node);
					if (!wasSelected)
					{
						selectedNodesCountChanged = true;
					}
					else if ((object)focusedNode != (object)node)
					{
						selectedNodesCountChanged = true;
					}
				}
			}

			if (selectedNodesCountChanged)
			{
				SetSelected(node);
			}

			foreach (TreeNode2 selectedNode in checkedNodes.Keys)
			{
				oldSelectedNodes.Remove(selectedNode);
			}
			if (oldSelectedNodes.Count > 0)
			{
				foreach (TreeNode2 lostNode in oldSelectedNodes.Keys)
				{
					RaiseNodeClick(lostNode);
				}
				selectionChanged = true;
			}
			if (selectedNodesCountChanged)
			{
				RaiseAfterSelect(node);
			}
			if (selectedNodesCountChanged || selectionChanged)
			{
				RaiseLayoutChanged();
			}
		}
		private Int32[] GetIndexPath(TreeNode2 node)
		{
			ArrayList searchPath = new ArrayList();
			while (node != null)
			{
				searchPath.Insert(0, node.Index);
				node = node.Parent;
			}
			Int32[] result = new Int32[searchPath.Count];
			for (int i = 0; i < searchPath.Count; i++)
			{
				result[i] = (int)searchPath[i];
			}
			return (result);
		}
		private bool IsPathBefore(int[] first, int[] second)
		{
			int checkSize = first.Length < second.Length ? first.Length : second.Length;
			for (int i = 0; i < checkSize; i++)
			{
				if (first[i] < second[i])
					return (true);
				if (first[i] > second[i])
					return (false);
			}
			if (first.Length < second.Length)
				return (true);
			return (false);
		}
		private void RefreshFocus()
		{
			if (focusedNode != null)
				InvalidateNode(focusedNode);
		}
		#endregion
	}
}
