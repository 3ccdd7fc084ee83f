using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// Tree view control that shows top level nodes as groups.
	/// </summary>
	[ToolboxBitmap(typeof(GroupTreeView))]
	[DefaultProperty("ViewControllers")]

	internal partial class GroupTreeView : Control
	{
		#region Properties

		/// <summary>
		/// Should group nodes expand when dragging hovers over them.
		/// </summary>
		[Category("Nodes"),
		 DefaultValue(true),
		 Description("Should group nodes expand when dragging hovers over them.")]
		public bool GroupDragExpand
		{
			get { return _groupDragExpand; }
			set
			{
				if (_groupDragExpand != value)
				{
					_groupDragExpand = value;

					OnGroupDragExpandChanged();
				}
			}
		}

		/// <summary>
		/// Defines the image box line color.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Defines the image box line color."),
		 DefaultValue(typeof(Color), "InfoText")]
		public Color ImageBoxLineColor
		{
			get { return _imageBoxLineColor; }
			set
			{
				if (_imageBoxLineColor != value)
				{
					_imageBoxLineColor = value;
					// Cached image box brushes are built from these colours, so they are dropped
					// before the repaint to force a rebuild with the new value.
					ClearImageBoxBrushes();
					OnImageBoxLineColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Defines the image box background color.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Defines the image box background color."),
		 DefaultValue(typeof(Color), "Info")]

		public Color ImageBoxBackColor
		{
			get { return _imageBoxBackColor; }
			set
			{
				if (_imageBoxBackColor != value)
				{
					_imageBoxBackColor = value;
					ClearImageBoxBrushes();
					OnImageBoxBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Defines the image box background color when selected.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Defines the image box background color when selected."),
		 DefaultValue(typeof(Color), "Info")]

		public Color ImageBoxSelectedBackColor
		{
			get { return _imageBoxSelectedBackColor; }
			set
			{
				if (_imageBoxSelectedBackColor != value)
				{
					_imageBoxSelectedBackColor = value;
					ClearImageBoxBrushes();
					OnImageBoxSelectedBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Defines the image box column background color.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Defines the image box column background color."),
		 DefaultValue(typeof(Color), "Control")]

		public Color ImageBoxColumnBackColor
		{
			get { return _imageBoxColumnBackColor; }
			set
			{
				if (_imageBoxColumnBackColor != value)
				{
					_imageBoxColumnBackColor = value;
					ClearImageBoxBrushes();
					OnImageBoxColumnBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Should group image box background be drawn with gradient.
		/// </summary>
		[ Category("Group - ImageBox"),
		 DefaultValue(false),
		 Description("Should group image box background be drawn with gradient.")]
		public bool ImageBoxGradient
		{
			get { return _imageBoxGradient; }
			set
			{
				if (_imageBoxGradient != value)
				{
					_imageBoxGradient = value;
					OnImageBoxGradientChanged();
					InvalidateAll();
				}
			}
		}
		/// <summary>
		/// Direction of image box gradient when drawing group in gradient effect.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Direction of image box gradient when drawing group in gradient effect."),
		 DefaultValue(typeof(GradientDirection), "TopToBottom")]
		public GradientDirection ImageBoxGradientDirection
		{
			get { return _imageBoxGradientDirection; }
			set
			{
				if (_imageBoxGradientDirection != value)
				{
					_imageBoxGradientDirection = value;
					OnImageBoxGradientDirectionChanged();
					InvalidateAll();

				}
			}
		}

		/// <summary>
		/// Define how the image box gradient colour is calculated.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Define how the image box gradient colour is calculated."),
		 DefaultValue(typeof(GradientColorMode), "VeryLightToColor")]
		public GradientColorMode ImageBoxGradientColorMode
		{
			get { return _imageBoxGradientColorMode; }
			set
			{
				if (_imageBoxGradientColorMode != value)
				{
					_imageBoxGradientColorMode = value;
					OnImageBoxGradientColorModeChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Defines how group borders are drawn.
		/// </summary>
		[Category("Group"),
		 Description("Defines how group borders are drawn."),
		 DefaultValue(typeof(GroupBorderStyle), "AllEdges")]
		public GroupBorderStyle GroupBorders
		{
			get { return _groupBorders; }
			set
			{
				if (_groupBorders != value)
				{
					_groupBorders = value;
					OnGroupBordersChanged();
					InvalidateAll();
				}
			}
		}
		/// <summary>
		/// Group font style to apply when hot tracking.
		/// </summary>
		[Category("Group"),
		 Description("Group font style to apply when hot tracking."),
		 DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle GroupHotFontStyle
		{
			get { return _groupHotFontStyle; }
			set
			{
				if (_groupHotFontStyle != value)
				{
					_groupHotFontStyle = value;
					OnGroupHotFontStyleChanged();
					// The font style changes text measurement, so cached node sizes are discarded
					// before the repaint.
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Should the GroupHotFontStyle be used.
		/// </summary>
		[Category("Group"),
		 Description("Should the GroupHotFontStyle be used."),
		 DefaultValue(false)]
		public bool UseGroupHotFontStyle
		{
			get { return _useGroupHotFontStyle; }
			set
			{
				if (_useGroupHotFontStyle != value)
				{
					_useGroupHotFontStyle = value;
					OnUseGroupHotFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Group font style to apply when selected.
		/// </summary>
		[Category("Group"),
		 Description("Group font style to apply when selected."),
		 DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle GroupSelectedFontStyle
		{
			get { return _groupSelectedFontStyle; }
			set
			{
				if (_groupSelectedFontStyle != value)
				{
					_groupSelectedFontStyle = value;
					OnGroupSelectedFontStyleChanged();
					ClearNodeSizeCache();

					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Should the GroupSelectedFontStyle be used.
		/// </summary>
		[Category("Group"),
		 Description("Should the GroupSelectedFontStyle be used."),
		 DefaultValue(false)]

		public bool UseGroupSelectedFontStyle
		{
			get { return _useGroupSelectedFontStyle; }
			set
			{
				if (_useGroupSelectedFontStyle != value)
				{
					_useGroupSelectedFontStyle = value;
					OnUseGroupSelectedFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Direction of gradient when drawing group in gradient effect.
		/// </summary>
		[Category("Group"),
		 Description("Direction of gradient when drawing group in gradient effect."),
		 DefaultValue(typeof(GradientDirection), "TopToBottom")]
		public GradientDirection GroupGradientDirection
		{
			get { return _groupGradientDirection; }
			set
			{
				if (_groupGradientDirection != value)
				{
					_groupGradientDirection = value;
					OnGroupGradientDirectionChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Define how the gradient colour is calculated.
		/// </summary>
		[Category("Group"),
		 Description("Define how the gradient colour is calculated."),
		 DefaultValue(typeof(GradientColorMode), "VeryLightToColor")]
		public GradientColorMode GroupGradientColorMode
		{
			get { return _groupGradientColorMode; }
			set
			{
				if (_groupGradientColorMode != value)
				{
					_groupGradientColorMode = value;
					OnGroupGradientColorModeChanged();

					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Should group background be drawn with gradient.
		/// </summary>
		[Category("Group"),
		 Description("Should group background be drawn with gradient."),
		 DefaultValue(true)]
		public bool GroupGradient
		{
			get { return _groupGradient; }
			set
			{
				if (_groupGradient != value)
				{
					_groupGradient = value;
					OnGroupGradientChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Extra padding on left of group.
		/// </summary>
		[Category("Group"),
		 Description("Extra padding on left of group."),
		 DefaultValue(3)]
		public int GroupLeftPadding
		{
			get { return _groupLeftPadding; }
			set
			{
				if (_groupLeftPadding != value)
				{
					// Negative padding is clamped to zero. The clamp happens after the change
					// test, so setting -5 while the value is already 0 still runs the notify and
					// layout steps.
					if (value < 0)
						value = 0;

					_groupLeftPadding = value;
					OnGroupLeftPaddingChanged();
					// Padding changes node sizes, so the size cache is cleared before the layout
					// is recomputed rather than only repainted.
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Extra padding added to height of group.
		/// </summary>
		[Category("Group"),
		 Description("Extra padding added to height of group."),
		 DefaultValue(5)]
		public int GroupHeightPadding
		{
			get { return _groupHeightPadding; }
			set
			{
				if (_groupHeightPadding != value)
				{
					// Negative height padding is clamped to zero. As with the left padding, the
					// check comes after the inequality test, so a negative input repeats the
					// notify and layout steps on an unchanged value.
					if (value < 0)
						value = 0;

					_groupHeightPadding = value;
					OnGroupHeightPaddingChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Determine if group should be hot tracked.
		/// </summary>
		[Category("Group"),
		 Description("Determine if group should be hot tracked."),
		 DefaultValue(true)]
		public bool GroupHotTracking
		{
			get { return _groupHotTracking; }
			set
			{
				if (_groupHotTracking != value)
				{
					_groupHotTracking = value;
					OnGroupHotTrackingChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Expand action to perform when clicking a group node.
		/// </summary>
		[Category("Group"),
		 Description("Expand action to perform when clicking a group node."),
		 DefaultValue(typeof(NodeExpandAction), "Toggle")]
		public NodeExpandAction GroupClickAction
		{
			get { return _groupClickAction; }
			set
			{
				if (_groupClickAction != value)
				{
					_groupClickAction = value;
					OnGroupClickActionChanged();
				}
			}
		}

		/// <summary>
		/// Expand action to perform when double clicking a group node.
		/// </summary>
		[Category("Group"),
		 Description("Expand action to perform when double clicking a group node."),
		 DefaultValue(typeof(NodeExpandAction), "Expand")]
		public NodeExpandAction GroupDoubleClickAction
		{
			get { return _groupDoubleClickAction; }
			set
			{
				if (_groupDoubleClickAction != value)
				{
					_groupDoubleClickAction = value;
					OnGroupDoubleClickActionChanged();
				}
			}
		}

		/// <summary>
		/// Should other nodes at same level collapse when group node is expanded.
		/// </summary>
		[Category("Group"),
		 Description("Should other nodes at same level collapse when group node is expanded."),
		 DefaultValue(false)]
		public bool GroupSingleExpand
		{
			get { return _groupSingleExpand; }
			set
			{
				if (_groupSingleExpand != value)
				{
					//
					// ensure that we always have an expanded group
					//
					_groupSingleExpand = value;
					// Turning single expand on makes sure one visible group is open. Turning it
					// off leaves the current expansion state unchanged.
					if (_groupSingleExpand)
					{
						//
						// 1. find out if a visible group is expanded, if not
						//		record the first collapsed group with children
						//
						int index = 0;
						TreeViewNode firstGroup = null;
						// Visible groups are walked in order. The loop exits early at the first
						// expanded one, and in that case index stays below Nodes.Count and nothing
						// further is expanded.
						for (index = 0; index < Nodes.Count; index++)
						{
							TreeViewNode group = Nodes[index];
							if (group.Visible)
							{
								if (group.IsExpanded)
									break;

								// Only the first collapsed group that has visible children is
								// recorded. A group with no visible children is skipped, because
								// expanding it would show nothing.
								if (group.Nodes.VisibleCount > 0 && firstGroup == null)
									firstGroup = group;
							}
						}

						// 2. if we fell out of the loop then the current list of
						//		groups are all collapsed so expand the recorded group

						if (index == Nodes.Count && firstGroup != null)
							firstGroup.Expand();
					}
					OnGroupSingleExpandChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Allocate any spare space between last node and end of control to expanded group.
		/// </summary>
		[Category("Group"),
		 Description("Allocate any spare space between last node and end of control to expanded group."),
		 DefaultValue(false)]
		public bool GroupFillSpareSpace
		{
			get { return _groupFillSpareSpace; }
			set
			{
				if (_groupFillSpareSpace != value)
				{
					_groupFillSpareSpace = value;
					OnGroupFillSpareSpaceChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Show an image box at start of group nodes.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Show an image box at start of group nodes."),
		 DefaultValue(false)]
		public bool GroupShowImageBox
		{
			get { return _groupShowImageBox; }
			set
			{
				if (_groupShowImageBox != value)
				{
					_groupShowImageBox = value;
					OnGroupShowImageBoxChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Should the image box column be drawn.
		/// </summary>
		[ Category("Group - ImageBox"),
		  Description("Should the image box column be drawn."),
		  DefaultValue(true)]
		public bool ImageBoxColumnVisible
		{
			get { return _imageBoxColumnVisible; }
			set
			{
				if (_imageBoxColumnVisible != value)
				{
					_imageBoxColumnVisible = value;
					OnImageBoxColumnVisibleChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Should the image box border be drawn.
		/// </summary>
		[ Category("Group - ImageBox"),
		  Description("Should the image box border be drawn."),
		  DefaultValue(true)]
		public bool ImageBoxBorderVisible
		{
			get { return _imageBoxBorderVisible; }
			set
			{
				if (_imageBoxBorderVisible != value)
				{
					_imageBoxBorderVisible = value;
					OnImageBoxBorderVisibleChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Width of image box area.
		/// </summary>
		[ Category("Group - ImageBox"),
		  Description("Width of image box area."),
		  DefaultValue(20)]
		public int ImageBoxWidth
		{
			get { return _imageBoxWidth; }
			set
			{
				// The width is clamped to at least 1 before the comparison, so 0 or a negative
				// value becomes 1 and only causes a change if the current width differs.
				if (value < 1)
					value = 1;

				if (_imageBoxWidth != value)
				{
					_imageBoxWidth = value;
					OnImageBoxWidthChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Spacing gap between the image box and group text.
		/// </summary>
		[Category("Group - ImageBox"),
		 Description("Spacing gap between the image box and group text."),
		 DefaultValue(6)]
		public int ImageBoxTextGap
		{
			get { return _imageBoxTextGap; }
			set
			{
				// The gap is clamped to at least 1 before the comparison. Setting 0 therefore
				// behaves the same as setting 1.
				if (value < 1)
					value = 1;

				if (_imageBoxTextGap != value)
				{
					_imageBoxTextGap = value;
					OnImageBoxTextGapChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Expand action to take when node is clicked.
		/// </summary>
		[Category("Nodes"),
		 Description("Expand action to take when node is clicked."),
		 DefaultValue(typeof(NodeExpandAction), "None")]
		public NodeExpandAction NodeClickAction
		{
			get { return _nodeClickAction; }
			set
			{
				if (_nodeClickAction != value)
				{
					_nodeClickAction = value;
					OnNodeClickActionChanged();
				}
			}
		}

		/// <summary>
		/// Expand action to take when node is double clicked.
		/// </summary>
		[Category("Nodes"),
		 Description("Expand action to take when node is double clicked."),
		 DefaultValue(typeof(NodeExpandAction), "Toggle")]
		public NodeExpandAction NodeDoubleClickAction
		{
			get { return _nodeDoubleClickAction; }
			set
			{
				if (_nodeDoubleClickAction != value)
				{
					_nodeDoubleClickAction = value;
					OnNodeDoubleClickActionChanged();
				}
			}
		}

		/// <summary>
		/// Should other nodes at same level collapse when node is expanded.
		/// </summary>
		[Category("Nodes"),
		 Description("Should other nodes at same level collapse when node is expanded."),
		 DefaultValue(false)]
		public bool CollapseSiblingsOnNodeExpand
		{
			get { return _collapseSiblingsOnNodeExpand; }
			set
			{
				if (_collapseSiblingsOnNodeExpand != value)
				{
					_collapseSiblingsOnNodeExpand = value;
			
					OnCollapseSiblingsOnNodeExpandChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Should a node be selectable and drawn to right extent.
		/// </summary>
		[ Category("Nodes"),
		 Description("Should a node be selectable and drawn to right extent."),
		 DefaultValue(false)]
		public bool NodeFullWidth
		{
			get { return _nodeFullWidth; }
			set
			{
				if (_nodeFullWidth != value)
				{
					_nodeFullWidth = value;
					OnNodeFullWidthChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Should each change be shown immediately.
		/// </summary>
		[Category("Nodes"),
		 Description("Should each change be shown immediately."),
		 DefaultValue(false)]
		public bool UpdateImmediately
		{
			get { return _updateImmediately; }
			set
			{
				if (_updateImmediately != value)
				{
					_updateImmediately = value;
					OnUpdateImmediatelyChanged();
				}
			}
		}

		/// <summary>
		/// Should tooltips be shown when node cannot be fully seen.
		/// </summary>
		[Category("Nodes"),
		 Description("Should tooltips be shown when node cannot be fully seen."),
		 DefaultValue(true)]
		public bool ShowNodeTooltips
		{
			get { return _showNodeTooltips; }
			set
			{
				if (_showNodeTooltips != value)
				{
					_showNodeTooltips = value;
					OnShowNodeTooltipsChanged();
				}
			}
		}

		/// <summary>
		/// Should node specific tooltips be used if defined for the individual node.
		/// </summary>
		[Category("Nodes"),
		 Description("Should node specific tooltips be used if defined for the individual node."),
		 DefaultValue(true)]
		public bool UseNodeTooltips
		{
			get { return _useNodeTooltips; }
			set
			{
				if (_useNodeTooltips != value)
				{
					_useNodeTooltips = value;
					OnUseNodeTooltipsChanged();
				}
			}
		}

		/// <summary>
		/// Can nodes be selected.
		/// </summary>
		[Category("Nodes"),
		 Description("Can nodes be selected."),
		 DefaultValue(true)]
		public bool NodesSelectable
		{
			get { return _nodesSelectable; }
			set
			{
				if (_nodesSelectable != value)
				{
					_nodesSelectable = value;
					OnNodesSelectableChanged();
				}
			}
		}

		/// <summary>
		/// Do nodes enter editing after a delayed second click.
		/// </summary>
		[Category("Nodes"),
		 Description("Do nodes enter editing after a delayed second click."),
		 DefaultValue(true)]
		public bool EditOnDelayedClick
		{
			get { return _editOnDelayedClick; }
			set
			{
				if (_editOnDelayedClick != value)
				{
					_editOnDelayedClick = value;
					OnEditOnDelayedClickChanged();
				}
			}
		}

		/// <summary>
		/// Can nodes labels be edited.
		/// </summary>
		[Category("Nodes"),
		 Description("Can nodes labels be edited."),
		 DefaultValue(true)]
		public bool NodeLabelEdit
		{
			get { return _nodeLabelEdit; }
			set
			{
				if (_nodeLabelEdit != value)
				{
					_nodeLabelEdit = value;
					OnNodeLabelEditChanged();
				}
			}
		}

		/// <summary>
		/// Can user expand or collapse nodes.
		/// </summary>
		[Category("Nodes"),
		 Description("Can user expand or collapse nodes."),
		 DefaultValue(true)]
		public bool UserExpandCollapse
		{
			get { return _userExpandCollapse; }
			set
			{
				if (_userExpandCollapse != value)
				{
					_userExpandCollapse = value;
					OnUserExpandCollapseChanged();
				}
			}
		}

		/// <summary>
		/// Should nodes expand when dragging hovers over them.
		/// </summary>
		[Category("Nodes"),
		 Description("Should nodes expand when dragging hovers over them."),
		 DefaultValue(true)]
		public bool NodeDragExpand
		{
			get { return _nodeDragExpand; }
			set
			{
				if (_nodeDragExpand != value)
				{
					_nodeDragExpand = value;
					OnNodeDragExpandChanged();
				}
			}
		}

		/// <summary>
		/// How should indicators be shown.
		/// </summary>
		[Category("Nodes"),
		 Description("How should indicators be shown."),
		 DefaultValue(typeof(IndicatorMode), "None")]
		public IndicatorMode Indicators
		{
			get { return _indicators; }
			set
			{
				if (_indicators != value)
				{
					_indicators = value;
					OnIndicatorsChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Defines the vertical pixel gap between nodes.
		/// </summary>
		[Category("Nodes"),
		 Description("Defines the vertical pixel gap between nodes."),
		 DefaultValue(0)]
		public int NodeGap
		{
			get { return _nodeGap; }
			set
			{
				if (_nodeGap != value)
				{
					_nodeGap = value;
					OnNodeGapChanged();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Defines the minimum height for a node.
		/// </summary>
		[Category("Nodes"),
		 Description("Defines the minimum height for a node.")]
		public int MinNodeHeight
		{
			get { return _minNodeHeight; }
			set
			{
				if (_minNodeHeight != value)
				{
					// The value is stored as given, with no clamp and no check against
					// MaxNodeHeight. Cached sizes are cleared so the new limit takes effect.
					_minNodeHeight = value;
					OnMinNodeHeightChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Defines the maximum height for a node.
		/// </summary>
		[Category("Nodes"),
		 Description("Defines the maximum height for a node."),
		 DefaultValue(9999)]
		public int MaxNodeHeight
		{
			get { return _maxNodeHeight; }
			set
			{
				if (_maxNodeHeight != value)
				{
					_maxNodeHeight = value;
					OnMaxNodeHeightChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// The image list from which node images are taken.
		/// </summary>
		[Category("Images"),
		 Description("The image list from which node images are taken."),
		 DefaultValue(null)]
		public ImageList ImageList
		{
			get { return _imageList; }
			set
			{
				if (_imageList != value)
				{
					_imageList = value;
					OnImageListChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// The default image index for nodes.
		/// </summary>
		[Category("Images"),
		 Description("The default image index for nodes."),
		 DefaultValue(-1)]
		public int DefaultImageIndex
		{
			get { return _defaultImageIndex; }
			set
			{
				if (_defaultImageIndex != value)
				{
					_defaultImageIndex = value;
					// Any index below -1 collapses to -1. The clamp runs after the inequality
					// test, so setting -7 while the value is -1 still notifies and relayouts.
					if (_defaultImageIndex < -1)
						_defaultImageIndex = -1;
					OnDefaultImageIndexChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// The default selected image index for nodes.
		/// </summary>
		[Category("Images"),
		 Description("The default selected image index for nodes."),
		 DefaultValue(-1)]
		public int DefaultSelectedImageIndex
		{
			get { return _defaultSelectedImageIndex; }
			set
			{
				if (_defaultSelectedImageIndex != value)
				{
					_defaultSelectedImageIndex = value;
					// Indexes below -1 are stored as -1, and that clamp is applied after the
					// change check.
					if (_defaultSelectedImageIndex < -1)
						_defaultSelectedImageIndex = -1;
					OnDefaultSelectedImageIndexChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Pixel gap between start of node and start of image.
		/// </summary>
		[Category("Images"),
		 Description("Pixel gap between start of node and start of image."),
		 DefaultValue(0)]
		public int ImageLeftGap
		{
			get { return _imageLeftGap; }
			set
			{
				if (_imageLeftGap != value)
				{
					_imageLeftGap = value;
					// Negative gaps are stored as 0, applied after the change check.
					if (_imageLeftGap < 0)
						_imageLeftGap = 0;
					OnImageLeftGapChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Pixel gap between end of image and start of text.
		/// </summary>
		[Category("Images"),
		 Description("Pixel gap between end of image and start of text."),
		 DefaultValue(3)]
		public int ImageRightGap
		{
			get { return _imageRightGap; }
			set
			{
				if (_imageRightGap != value)
				{
					_imageRightGap = value;
					// Negative gaps are stored as 0, applied after the change check.
					if (_imageRightGap < 0)
						_imageRightGap = 0;
					OnImageRightGapChanged();
					ClearNodeSizeCache();
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Control how text is rendered.
		/// </summary>
		[Category("Nodes"),
		 Description("Control how text is rendered."),
		 DefaultValue(TextRenderingHint.SystemDefault)]
		public TextRenderingHint TextRenderingHint
		{
			get { return _textRenderingHint; }
			set
			{
				if (_textRenderingHint != value)
				{
					_textRenderingHint = value;
					OnTextRenderingHintChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node background color for hot tracking.
		/// </summary>
		[Category("Nodes"),
		 Description("Node background color for hot tracking."),
		 DefaultValue(typeof(Color), "Empty")]
		public Color HotBackColor
		{
			get { return _hotBackColor; }
			set
			{
				if (_hotBackColor != value)
				{
					_hotBackColor = value;
					// Node brushes are cached from the back colours, so the cache is cleared
					// before the repaint. The fore colour setters skip this step because they do
					// not use these brushes.
					ClearNodeBrushes();
					OnHotBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node foreground color for hot tracking.
		/// </summary>
		[Category("Nodes"),
		 Description("Node foreground color for hot tracking."),
		 DefaultValue(typeof(Color), "Empty")]
		public Color HotForeColor
		{
			get { return _hotForeColor; }
			set
			{
				if (_hotForeColor != value)
				{
					_hotForeColor = value;
					OnHotForeColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node background color for selected nodes.
		/// </summary>
		[Category("Nodes"),
		 Description("Node background color for selected nodes."),
		 DefaultValue(typeof(Color), "Highlight")]
		public Color SelectedBackColor
		{
			get { return _selectedBackColor; }
			set
			{
				if (_selectedBackColor != value)
				{
					_selectedBackColor = value;
					ClearNodeBrushes();
					OnSelectedBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node background color for selected nodes without focus.
		/// </summary>
		[Category("Nodes"),
		 Description("Node background color for selected nodes without focus."),
		 DefaultValue(typeof(Color), "Color")]
		public Color UnfocusedSelectedBackColor
		{
			get { return _unfocusedSelectedBackColor; }
			set
			{
				if (_unfocusedSelectedBackColor != value)
				{
					_unfocusedSelectedBackColor = value;
					ClearNodeBrushes();
					OnUnfocusedSelectedBackColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node foreground color for selected nodes.
		/// </summary>
		[Category("Nodes"),
		 Description("Node foreground color for selected nodes."),
		 DefaultValue(typeof(Color), "HighlightText")]
		public Color SelectedForeColor
		{
			get { return _selectedForeColor; }
			set
			{
				if (_selectedForeColor != value)
				{
					_selectedForeColor = value;
					OnSelectedForeColorChanged();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Node font style to apply when hot tracking.
		/// </summary>
		[Category("Nodes"), Description("Node font style to apply when hot tracking."),
		 DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle HotFontStyle
		{
			get { return _hotFontStyle; }
			set
			{
				if (_hotFontStyle != value)
				{
					_hotFontStyle = value;
					OnHotFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Should the HotFontStyle be used.
		/// </summary>
		[Category("Nodes"),
		 Description("Should the HotFontStyle be used."), DefaultValue(false)]
		public bool UseHotFontStyle
		{
			get { return _useHotFontStyle; }
			set
			{
				if (_useHotFontStyle != value)
				{
					_useHotFontStyle = value;
					OnUseHotFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}

		/// <summary>
		/// Specify how selection operates.
		/// </summary>
		[Category("Nodes"),
		 Description("Specify how selection operates."),
		 DefaultValue(typeof(NodeSelectionMode), "Multiple")]
		public NodeSelectionMode SelectionMode
		{
			get { return _selectionMode; }
			set
			{
				if (_selectionMode != value)
				{
					_selectionMode = value;

					//
					// we must de-select the nodes the new mode does not allow
					//
					NodeSelection selection;

					// Modes not listed here keep the whole current selection. Only None and Single
					// restrict what may stay selected.
					switch (_selectionMode)
					{
						case NodeSelectionMode.None:
							// loop thru and deselect all selected nodes
							selection = SelectedNodes;
							// The loop below runs over a separate snapshot taken from
							// SelectedNodes, so each SetNodeSelected call can change the live
							// selection without breaking the iteration.
							foreach (TreeViewNode node in selection)
								SetNodeSelected(node, false);
							break;

						case NodeSelectionMode.Single:
							// In Single mode only the first selected node survives. Nothing
							// happens with zero or one node selected, and with three selected
							// nodes the entries at indexes 1 and 2 are cleared.
							if (_selection.Count > 1)
							{
								// loop thru from second node and deselect
								selection = SelectedNodes;
								// The loop starts at index 1 so that the node at index 0 stays
								// selected.
								for (int index = 1; index < selection.Count; index++)
									SetNodeSelected(selection[index], false);
							}
							break;
					}
					OnSelectionModeChanged();
					InvalidateAll();
				}
			}
		}
		/// <summary>
		/// Should only nodes at the same level be selected.
		/// </summary>
		[Category("Nodes"),
		 Description("Should only nodes at the same level be selected."),
		 DefaultValue(false)]
		public bool SameLevelSelectionOnly
		{
			get { return _sameLevelSelectionOnly; }
			// This setter has no change check, no notification and no invalidation. The value is
			// stored directly and only affects later selection.
			set { _sameLevelSelectionOnly = value; }
		}

		/// <summary>
		/// Node font style to apply for selected nodes.
		/// </summary>
		[Category("Nodes"),
		 Description("Node font style to apply for selected nodes."),
		 DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle SelectedFontStyle
		{
			get { return _selectedFontStyle; }
			set
			{
				if (_selectedFontStyle != value)
				{
					_selectedFontStyle = value;
					OnSelectedFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}
		/// <summary>
		/// Should the SelectedFontStyle be used.
		/// </summary>
		[Category("Nodes"),
		 Description("Should the SelectedFontStyle be used."),
		 DefaultValue(false)]
		public bool UseSelectedFontStyle
		{
			get { return _useSelectedFontStyle; }
			set
			{
				if (_useSelectedFontStyle != value)
				{
					_useSelectedFontStyle = value;
					OnUseSelectedFontStyleChanged();
					ClearNodeSizeCache();
					InvalidateAll();
				}
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Raises the NodeExpanding event, returns false when cancelled.
		/// </summary>
		public virtual bool OnNodeExpanding(TreeViewNode node)
		{
			// A fresh args object is created for each call. Cancel stays false unless a handler
			// sets it, so with no subscribers the expansion goes ahead.
			CancelNodeEventArgs e = new CancelNodeEventArgs(node);

			if (NodeExpanding != null)
				NodeExpanding(this, e);

			return !e.Cancel;
		}

		#region Drag

		/// <summary>
		/// Raises the TreeDragEnter event.
		/// </summary>
		public new virtual void OnDragEnter(DragEventArgs e)
		{
			if (TreeDragEnter != null)
				TreeDragEnter(this, e);
		}

		/// <summary>
		/// Raises the TreeDragLeave event.
		/// </summary>
		public new virtual void OnDragLeave(EventArgs e)
		{
			if (TreeDragLeave != null)
				TreeDragLeave(this, e);
		}

		/// <summary>
		/// Raises the TreeDragOver event.
		/// </summary>
		public new virtual void OnDragOver(DragEventArgs e)
		{
			if (TreeDragOver != null)
				TreeDragOver(this, e);
		}

		/// <summary>
		/// Raises the TreeDragDrop event.
		/// </summary>
		public new virtual void OnDragDrop(DragEventArgs e)
		{
			if (TreeDragDrop != null)
				TreeDragDrop(this, e);
		}

		/// <summary>
		/// Raises the NodeDragEnter event.
		/// </summary>
		public virtual void OnNodeDragEnter(TreeViewNode node, DragEventArgs e)
		{
			if (NodeDragEnter != null)
				NodeDragEnter(this, node, e);
		}

		/// <summary>
		/// Raises the NodeActivated event.
		/// </summary>
		public virtual void OnNodeActivated(TreeViewNode node)
		{
			if (NodeActivated != null)
				NodeActivated(this, new NodeEventArgs(node));
		}

		/// <summary>
		/// Raises the NodeDragOver event.
		/// </summary>
		public virtual void OnNodeDragOver(TreeViewNode node, DragEventArgs e)
		{
			if (NodeDragOver != null)
				NodeDragOver(this, node, e);
		}

		/// <summary>
		/// Raises the NodeDragDrop event.
		/// </summary>
		public virtual void OnNodeDragDrop(TreeViewNode node, DragEventArgs e)
		{
			if (NodeDragDrop != null)
				NodeDragDrop(this, node, e);
		}

		/// <summary>
		/// Raises the SelectionChanged event.
		/// </summary>
		public virtual void OnSelectionChanged(NodeActionEventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		/// <summary>
		/// Raises the GroupDragEnter event.
		/// </summary>
		public virtual void OnGroupDragEnter(TreeViewNode node, DragEventArgs e)
		{
			if (GroupDragEnter != null)
				GroupDragEnter(this, node, e);
		}

		/// <summary>
		/// Raises the GroupActivated event.
		/// </summary>
		public virtual void OnGroupActivated(TreeViewNode node)
		{
			if (GroupActivated != null)
				GroupActivated(this, new NodeEventArgs(node));
		}

		/// <summary>
		/// Raises the GroupDragOver event.
		/// </summary>
		public virtual void OnGroupDragOver(TreeViewNode node, DragEventArgs e)
		{
			if (GroupDragOver != null)
				GroupDragOver(this, node, e);
		}

		/// <summary>
		/// Raises the GroupDragDrop event.
		/// </summary>
		public virtual void OnGroupDragDrop(TreeViewNode node, DragEventArgs e)
		{
			if (GroupDragDrop != null)
				GroupDragDrop(this, node, e);
		}
		#endregion

		#region Nodes

		/// <summary>
		/// Raises the NodeCollapsing event, returns false when cancelled.
		/// </summary>
		public virtual bool OnNodeCollapsing(TreeViewNode node)
		{
			CancelNodeEventArgs e = new CancelNodeEventArgs(node);

			if (NodeCollapsing != null)
				NodeCollapsing(this, e);

			return !e.Cancel;
		}

		/// <summary>
		/// Raises the NodeCollapsed event.
		/// </summary>
		public virtual void OnNodeCollapsed(TreeViewNode node)
		{
			NodeEventArgs e = new NodeEventArgs(node);

			if (NodeCollapsed != null)
				NodeCollapsed(this, e);
		}

		/// <summary>
		/// Raises the NodeExpanded event.
		/// </summary>
		public virtual void OnNodeExpanded(TreeViewNode node)
		{
			NodeEventArgs e = new NodeEventArgs(node);

			if (NodeExpanded != null)
				NodeExpanded(this, e);
		}

		/// <summary>
		/// Raises the GroupExpanding event, returns false when cancelled.
		/// </summary>
		public virtual bool OnGroupExpanding(TreeViewNode node)
		{
			CancelNodeEventArgs e = new CancelNodeEventArgs(node);

			if (GroupExpanding != null)
				GroupExpanding(this, e);

			return !e.Cancel;
		}

		/// <summary>
		/// Raises the GroupExpanded event.
		/// </summary>
		public virtual void OnGroupExpanded(TreeViewNode node)
		{
			NodeEventArgs e = new NodeEventArgs(node);

			if (GroupExpanded != null)
				GroupExpanded(this, e);
		}

		/// <summary>
		/// Raises the GroupCollapsing event, returns false when cancelled.
		/// </summary>
		public virtual bool OnGroupCollapsing(TreeViewNode node)
		{
			CancelNodeEventArgs e = new CancelNodeEventArgs(node);

			if (GroupCollapsing != null)
				GroupCollapsing(this, e);

			return !e.Cancel;
		}

		/// <summary>
		/// Raises the GroupCollapsed event.
		/// </summary>
		public virtual void OnGroupCollapsed(TreeViewNode node)
		{
			NodeEventArgs e = new NodeEventArgs(node);

			if (GroupCollapsed != null)
				GroupCollapsed(this, e);
		}

		/// <summary>
		/// Raises the NodeRemoving event, returns false when cancelled.
		/// </summary>
		public virtual bool OnNodeRemoving(TreeViewNode node)
		{
			CancelNodeEventArgs e = new CancelNodeEventArgs(node);

			if (NodeRemoving != null)
				NodeRemoving(this, e);

			return !e.Cancel;
		}

		/// <summary>
		/// Raises the NodeRemoved event.
		/// </summary>
		public virtual void OnNodeRemoved(TreeViewNode node)
		{
			NodeEventArgs e = new NodeEventArgs(node);

			if (NodeRemoved != null)
				NodeRemoved(this, e);
		}

		/// <summary>
		/// Raises the BeforeLabelEdit event, allows label to be changed or editing cancelled.
		/// </summary>
		public virtual bool OnBeforeLabelEdit(TreeViewNode node, ref string label)
		{
			NodeLabelEventArgs e = new NodeLabelEventArgs(node, label);

			if (BeforeLabelEdit != null)
				BeforeLabelEdit(this, e);

			// Handlers may replace the label through e.Label. The possibly changed text is copied
			// back to the caller's ref argument, even when editing is cancelled.
			label = e.Label;

			return !e.Cancel;
		}

		/// <summary>
		/// Raises the AfterLabelEdit event, allows label to be validated or cancelled.
		/// </summary>
		public virtual bool OnAfterLabelEdit(TreeViewNode node, ref string label)
		{
			NodeLabelEventArgs e = new NodeLabelEventArgs(node, label);

			if (AfterLabelEdit != null)
				AfterLabelEdit(this, e);

			// The validated or altered label is written back through the ref argument whether or
			// not the edit was cancelled. The caller decides what to do from the return value.
			label = e.Label;

			return !e.Cancel;
		}
		#endregion

		#region Global Node
		/// <summary>
		/// Raises the LayoutChanged event.
		/// </summary>
		public virtual void OnLayoutChanged()
		{
			if (LayoutChanged != null)
				LayoutChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Raises the NodesClearing event, returns false when cancelled.
		/// </summary>
		public virtual bool OnNodesClearing()
		{
			// With no subscribers, Cancel stays false and the clear goes ahead.
			System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();

			if (NodesClearing != null)
				NodesClearing(this, e);

			return !e.Cancel;
		}
		#endregion
		#endregion

		#region Disposables

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Pending operations are cancelled and resources released before the timers are
				// stopped and disposed, so no timer tick can run against state that has already
				// been released.
				CancelOperations();
				ReleaseResources();
				// Each timer is stopped before it is disposed, so no queued tick fires on a
				// control that is being torn down.
				_editTimer.Stop();
				_dragScrollTimer.Stop();
				_dragHoverTimer.Stop();
				_infoTimer.Stop();
				_editTimer.Dispose();
				_dragScrollTimer.Dispose();
				_dragHoverTimer.Dispose();
				_infoTimer.Dispose();
				// The scroll bar, theme, style and system event handlers are detached so the
				// publishers do not keep calling into, or keeping alive, a disposed control.
				// SystemEvents is static and would otherwise hold this control for the life of the
				// process.
				_verticalScrollBar.ValueChanged -= new EventHandler(OnVerticalScrollChanged);
				_horizontalScrollBar.ValueChanged -= new EventHandler(OnHorizontalScrollChanged);

				_treeTheme.ThemeOpened -= new EventHandler(OnThemeChanged);
				_treeTheme.ThemeClosed -= new EventHandler(OnThemeChanged);

				_buttonTheme.ThemeOpened -= new EventHandler(OnThemeChanged);
				_buttonTheme.ThemeClosed -= new EventHandler(OnThemeChanged);

				_colorDetails.StyleChanged -= new EventHandler(OnStyleChanged);

				// remove the child controls
				Controls.Remove(_labelEditBox);
				// The child controls are removed before the base dispose runs. The info tip and
				// the themes are disposed only after their handlers have been detached.
				Controls.Remove(_horizontalScrollBar);
				Controls.Remove(_verticalScrollBar);

				Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
				_infoTip.Dispose();
				_treeTheme.Dispose();
				_buttonTheme.Dispose();
			}

			// The base dispose runs for both the disposing and finalizer paths. Managed members
			// are only touched when disposing is true.
			base.Dispose(disposing);
		}
		#endregion

    }
}
