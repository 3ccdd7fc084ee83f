using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Ui.Controls
{
    /// <summary>
    /// Tree control showing group nodes and their child nodes.
    /// </summary>
    public partial class NodeTreeControl : Control
    {
        #region Raised events
        public event NodeCancelEventHandler NodeSelecting;
        public event DragEventHandler ControlDragEnter;
        public event DragEventHandler ControlDragOver;
        public event DragEventHandler ControlDragDrop;
        public event EventHandler LayoutUpdated;
        public event NodeEventHandler NodeDragLeave;
        public event NodeDragEventHandler NodeDragDrop;
        public event NodeActionEventHandler NodeMouseAction;
        public event NodeDragEventHandler GroupDragEnter;
        public event NodeEventHandler GroupDragLeave;
        public event NodeDragEventHandler GroupDragOver;
        public event NodeDragEventHandler GroupDragDrop;
        public event NodeCancelEventHandler NodeExpanding;
        public event NodeEventHandler NodeExpanded;
        public event NodeEventHandler NodeCollapsed;
        public event NodeCancelEventHandler NodeCollapsing;
        public event NodeEventHandler NodeActivated;
        public event NodeCancelEventHandler NodeBeforeEdit;
        public event NodeEventHandler NodeAfterEdit;
        public event NodeCancelEventHandler BeforeNodeSelect;
        public event NodeEventHandler AfterNodeSelect;
        public event NodeEventHandler AfterSelect
        {
            add { AfterNodeSelect += value; }
            remove { AfterNodeSelect -= value; }
        }
        public event NodeLabelEventHandler BeforeLabelEdit;
        public event NodeLabelEventHandler AfterLabelEdit;
        public event EventHandler SettingsChanged;
        public event CancelEventHandler TreeValidating;
        #endregion

        #region Nodes
        /// <summary>
        /// Gets and sets if group nodes expand when dragging hovers over them.
        /// </summary>
        [Description("Should group nodes expand when dragging hovers over them.")]
        [DefaultValue(true)]
        [Category("Nodes")]
        public bool ExpandGroupOnDragHover
        {
            get { return _groupDropHilight; }

            set
            {
                if (_groupDropHilight != value)
                {
                    _groupDropHilight = value;
                    RaiseEvent080();
                }
            }
        }
        #region ImageBox
        /// <summary>
        /// Gets and sets a image box area line drawing color
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Defines the image box line color.")]
        [DefaultValue(typeof(Color), "InfoText")]
        public Color ImageBoxLineColor
        {
            get { return _groupImageBoxLineColor; }

            set
            {
                if (_groupImageBoxLineColor != value)
                {
                    // Pens built from the previous colour are disposed so they are recreated with
                    // the new one.
                    _groupImageBoxLineColor = value;
                    DisposeGuidePens();
                    RaiseEvent067();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets a image box area drawing color
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Defines the image box background color.")]
        [DefaultValue(typeof(Color), "Info")]
        public Color ImageBoxBackColor
        {
            get { return _groupImageBoxBackColor; }

            set
            {
                if (_groupImageBoxBackColor != value)
                {
                    _groupImageBoxBackColor = value;
                    DisposeGuidePens();
                    RaiseEvent068();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the image box area drawing color when selected.
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Defines the image box background color when selected.")]
        [DefaultValue(typeof(Color), "Info")]
        public Color ImageBoxSelectedBackColor
        {
            get { return _groupImageBoxSelectedBackColor; }

            set
            {
                if (_groupImageBoxSelectedBackColor != value)
                {
                    _groupImageBoxSelectedBackColor = value;
                    DisposeGuidePens();
                    RaiseEvent069();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets a image box area column drawing color
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Defines the image box column background color.")]
        [DefaultValue(typeof(Color), "Control")]
        public Color ImageBoxColumnBackColor
        {
            get { return _groupImageBoxColumnColor; }

            set
            {
                if (_groupImageBoxColumnColor != value)
                {
                    _groupImageBoxColumnColor = value;
                    DisposeGuidePens();
                    RaiseEvent070();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating if the image box area background should use a gradient fill.
        /// </summary>
        [DefaultValue(false)]
        [Category("Group - ImageBox")]
        [Description("Should group image box background be drawn with gradient.")]
        public bool UseImageBoxGradient
        {
            get { return _groupImageBoxGradientBackground; }

            set
            {
                if (_groupImageBoxGradientBackground != value)
                {
                    // Only drawing is affected, so a repaint is enough and no layout is
                    // recalculated.
                    _groupImageBoxGradientBackground = value;
                    RaiseEvent071();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating the direction of the gradient fill for image box area.
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Direction of image box gradient when drawing group in gradient effect.")]
        [DefaultValue(typeof(Rotation), "TopToBottom")]
        public Rotation ImageBoxGradientDirection
        {
            get { return _groupImageBoxGradientOrientation; }

            set
            {
                if (_groupImageBoxGradientOrientation != value)
                {
                    _groupImageBoxGradientOrientation = value;
                    RaiseEvent072();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the image box area gradient filling style.
        /// </summary>
        [Category("Group - ImageBox")]
        [Description("Define how the image box gradient colour is calculated.")]
        [DefaultValue(typeof(BevelStyle), "VeryLightToColor")]
        public BevelStyle ImageBoxGradientColorMode
        {
            get { return _groupImageBoxGradientStyle; }

            set
            {
                if (_groupImageBoxGradientStyle != value)
                {
                    _groupImageBoxGradientStyle = value;
                    RaiseEvent073();
                    RequestRepaint();
                }
            }
        }
        #endregion
        #region Main Node
        /// <summary>
        /// How node borders are drawn.
        /// </summary>
        [Category("Group")]
        [DefaultValue(typeof(GroupBorderStyle), "AllEdges")]
        [Description("Defines how group borders are drawn.")]
        public GroupBorderStyle GroupBorders
        {
            get { return _groupBorderEdges; }

            set
            {
                if (_groupBorderEdges != value)
                {
                    _groupBorderEdges = value;
                    RaiseEvent043();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the node font style when hot tracking.
        /// </summary>
        [Category("Group")]
        [DefaultValue(typeof(FontStyle), "Regular")]
        [Description("Group font style to apply when hot tracking.")]
        public FontStyle GroupHotFontStyle
        {
            get { return _groupHotFontStyle; }

            set
            {
                if (_groupHotFontStyle != value)
                {
                    // A font style change can alter text measurements, so node sizes are
                    // recalculated as well as repainted.
                    _groupHotFontStyle = value;
                    RaiseEvent039();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// When true then apply the GroupHotFontStyle.
        /// </summary>
        [Category("Group")]
        [DefaultValue(false)]
        [Description("Should the GroupHotFontStyle be used.")]
        public bool UseGroupHotFontStyle
        {
            get { return _useGroupHotFontStyle; }

            set
            {
                if (_useGroupHotFontStyle != value)
                {
                    _useGroupHotFontStyle = value;
                    RaiseEvent040();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the node font style when selected.
        /// </summary>
        [Category("Group")]
        [Description("Group font style to apply when selected.")]
        [DefaultValue(typeof(FontStyle), "Regular")]
        public FontStyle GroupSelectedFontStyle
        {
            get { return _groupSelectedFontStyle; }

            set
            {
                if (_groupSelectedFontStyle != value)
                {
                    _groupSelectedFontStyle = value;
                    RaiseEvent041();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// When true then apply the GroupSelectedFontStyle.
        /// </summary>
        [Category("Group")]
        [DefaultValue(false)]
        [Description("Should the GroupSelectedFontStyle be used.")]
        public bool UseGroupSelectedFontStyle
        {
            get { return _useGroupSelectedFontStyle; }

            set
            {
                if (_useGroupSelectedFontStyle != value)
                {
                    _useGroupSelectedFontStyle = value;
                    RaiseEvent042();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the direction of the group gradient fill.
        /// </summary>
        [Category("Group")]
        [Description("Direction of gradient when drawing group in gradient effect.")]
        [DefaultValue(typeof(Rotation), "TopToBottom")]
        public Rotation GroupGradientDirection
        {
            get { return _groupGradientOrientation; }

            set
            {
                if (_groupGradientOrientation != value)
                {
                    _groupGradientOrientation = value;
                    RaiseEvent044();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the background gradient filling style.
        /// </summary>
        [Category("Group")]
        [Description("Define how the gradient colour is calculated.")]
        [DefaultValue(typeof(BevelStyle), "VeryLightToColor")]
        public BevelStyle GroupGradientColorMode
        {
            get { return _groupGradientStyle; }

            set
            {
                if (_groupGradientStyle != value)
                {
                    _groupGradientStyle = value;
                    RaiseEvent045();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the value indicating if the node should be drawn with a gradient fill.
        /// </summary>
        [Category("Group")]
        [Description("Should group background be drawn with gradient.")]
        [DefaultValue(true)]
        public bool DrawGroupWithGradient
        {
            get { return _groupGradientBackground; }

            set
            {
                if (_groupGradientBackground != value)
                {
                    _groupGradientBackground = value;
                    RaiseEvent046();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the extra padding on the left of a group.
        /// </summary>
        [Description("Extra padding on left of group.")]
        [DefaultValue(3)]
        [Category("Group")]
        public int GroupPaddingLeft
        {
            get { return _groupExtraLeftPadding; }

            set
            {
                if (_groupExtraLeftPadding != value)
                {
                    // The value is clamped after the inequality test. Setting -3 while the padding
                    // is already 0 still raises the event and recalculates, with the stored value
                    // left at 0.
                    if (value < 0)
                        value = 0;

                    _groupExtraLeftPadding = value;
                    RaiseEvent059();
                    // Sizes are recalculated before positions because node positions are laid out
                    // from node sizes.
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets the extra padding added to the height of a group.
        /// </summary>
        [Category("Group")]
        [Description("Extra padding added to height of group.")]
        [DefaultValue(5)]
        public int GroupExtraHeight
        {
            get { return _groupExtraHeightPadding; }

            set
            {
                if (_groupExtraHeightPadding != value)
                {
                    if (value < 0)
                        value = 0;

                    _groupExtraHeightPadding = value;
                    RaiseEvent060();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets the if  node hot tracking is enabled.
        /// </summary>
        [Category("Group")]
        [Description("Determine if group should be hot tracked.")]
        [DefaultValue(true)]
        public bool GroupHotTracking
        {
            get { return _useGroupHotTracking; }

            set
            {
                if (_useGroupHotTracking != value)
                {
                    _useGroupHotTracking = value;
                    RaiseEvent061();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the action to perform when a node is clicked.
        /// </summary>
        [Category("Group")]
        [DefaultValue(typeof(NodeExpandAction), "Toggle")]
        [Description("Expand action to perform when clicking a group node.")]
        public NodeExpandAction GroupClickAction
        {
            get { return _groupExpandActionClick; }

            set
            {
                if (_groupExpandActionClick != value)
                {
                    _groupExpandActionClick = value;
                    RaiseEvent074();
                }
            }
        }

        /// <summary>
        /// Gets and sets the action to perform when a node is double clicked.
        /// </summary>
        [Category("Group")]
        [Description("Expand action to perform when double clicking a group node.")]
        [DefaultValue(typeof(NodeExpandAction), "Expand")]
        public NodeExpandAction GroupDoubleClickAction
        {
            get { return _groupExpandActionDoubleClick; }

            set
            {
                if (_groupExpandActionDoubleClick != value)
                {
                    _groupExpandActionDoubleClick = value;
                    RaiseEvent077();
                }
            }
        }

        /// <summary>
        /// Only allow a single node to be expanded per level.
        /// </summary>
        [DefaultValue(false)]
        [Category("Group")]
        [Description("Should other nodes at same level collapse when group node is expanded.")]
        public bool CollapseOtherNodesOnGroupExpand
        {
            get { return _alwaysCollapseGroupOtherNodesAtSameLevel; }

            set
            {
                if (_alwaysCollapseGroupOtherNodesAtSameLevel != value)
                {
                    _alwaysCollapseGroupOtherNodesAtSameLevel = value;

                    // If we are now restricting amount of expanded nodes then check to
                    // make sure we only have one expanded at the collapsed level
                    if (_alwaysCollapseGroupOtherNodesAtSameLevel)
                    {
                        // Only the top-level Nodes collection is checked. The loop stops at the
                        // first visible node that is already expanded, so loop equals Nodes.Count
                        // only when no visible top-level node is expanded.
                        int loop = 0;
                        TreeNode2 first = null;

                        for (loop = 0; loop < Nodes.Count; loop++)
                        {
                            TreeNode2 node = Nodes[loop];

                            if (node.Visible)
                            {
                                if (node.Expanded)
                                    break;
                                else
                                {
                                    // Remember the first node at correct level that has children
                                    if ((node.Nodes.VisibleCount > 0) && (first == null))
                                        first = node;
                                }
                            }
                        }

                        // If we did not find an expanded node at this level, then we need
                        // to expand the first node to ensure we only have one expanded at
                        // any level!
                        if ((loop == Nodes.Count) && (first != null))
                            first.Expand();
                    }

                    RaiseEvent078();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets if spare space should be used when drawing a group.
        /// </summary>
        [Description("Allocate any spare space between last node and end of control to expanded group.")]
        [DefaultValue(false)]
        [Category("Group")]
        public bool ExpandGroupToFillSpace
        {
            get { return _expandGroupToAvailableSpace; }

            set
            {
                if (_expandGroupToAvailableSpace != value)
                {
                    _expandGroupToAvailableSpace = value;
                    RaiseEvent079();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Returns true if the image box area should be drawn.
        /// </summary>
        [Category("Group - ImageBox")]
        [DefaultValue(false)]
        [Description("Show an image box at start of group nodes.")]
        public bool ShowGroupImageBox
        {
            get { return _showImageBoxNodeArea; }

            set
            {
                if (_showImageBoxNodeArea != value)
                {
                    _showImageBoxNodeArea = value;
                    RaiseEvent062();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Returns true if the image box column should be drawn.
        /// </summary>
        [Category("Group - ImageBox")]
        [DefaultValue(true)]
        [Description("Should the image box column be drawn.")]
        public bool DrawImageBoxColumn
        {
            get { return _showImageBoxNodeColumn; }

            set
            {
                if (_showImageBoxNodeColumn != value)
                {
                    _showImageBoxNodeColumn = value;
                    RaiseEvent063();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets if a image box area border should be drawn.
        /// </summary>
        [DefaultValue(true)]
        [Category("Group - ImageBox")]
        [Description("Should the image box border be drawn.")]
        public bool DrawImageBoxBorder
        {
            get { return _groupImageBoxBorder; }

            set
            {
                if (_groupImageBoxBorder != value)
                {
                    _groupImageBoxBorder = value;
                    RaiseEvent066();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Returns the image box area width.
        /// </summary>
        [DefaultValue(20)]
        [Category("Group - ImageBox")]
        [Description("Width of image box area.")]
        public int ImageBoxWidth
        {
            get { return _groupImageBoxAreaWidth; }

            set
            {
                // The value is clamped before the comparison, so with a current width of 1,
                // setting 0 or -5 changes nothing and raises no event. The width is always at
                // least 1.
                if (value < 1) 
                    value = 1;

                if (_groupImageBoxAreaWidth != value)
                {
                    _groupImageBoxAreaWidth = value;
                    RaiseEvent064();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Returns the gap between image box area and the text.
        /// </summary>
        [DefaultValue(6)]
        [Description("Spacing gap between the image box and group text.")]
        [Category("Group - ImageBox")]
        public int ImageBoxTextGap
        {
            get { return _groupImageBoxTextGap; }

            set
            {
                // The value is clamped before the comparison, as for ImageBoxWidth. The gap is
                // always at least 1.
                if (value < 1)
                    value = 1;

                if (_groupImageBoxTextGap != value)
                {
                    _groupImageBoxTextGap = value;
                    RaiseEvent065();
                    RequestRepaint();
                }
            }
        }


        #endregion
        #region Sub Node

        /// <summary>
        /// Gets and sets the action to perform when a node is clicked.
        /// </summary>
        [DefaultValue(typeof(NodeExpandAction), "None")]
        [Description("Expand action to take when node is clicked.")]
        [Category("Nodes")]
        public NodeExpandAction NodeClickAction
        {
            get { return _nodeExpandActionClick; }

            set
            {
                if (_nodeExpandActionClick != value)
                {
                    _nodeExpandActionClick = value;
                    RaiseEvent082();
                }
            }
        }

        /// <summary>
        /// Gets and sets the action to perform when a node is double clicked.
        /// </summary>
        [Description("Expand action to take when node is double clicked.")]
        [Category("Nodes")]
        [DefaultValue(typeof(NodeExpandAction), "Toggle")]
        public NodeExpandAction NodeDoubleClickAction
        {
            get { return _nodeExpandActionDoubleClick; }

            set
            {
                if (_nodeExpandActionDoubleClick != value)
                {
                    _nodeExpandActionDoubleClick = value;
                    RaiseEvent083();
                }
            }
        }

        /// <summary>
        /// Only allow a single node to be expanded per level.
        /// </summary>
        [Category("Nodes")]
        [Description("Should other nodes at same level collapse when node is expanded.")]
        [DefaultValue(false)]
        public bool CollapseSiblingsOnExpand
        {
            get { return _alwaysCollapseNormalOtherNodesAtSameLevel; }

            set
            {
                if (_alwaysCollapseNormalOtherNodesAtSameLevel != value)
                {
                    _alwaysCollapseNormalOtherNodesAtSameLevel = value;
                    RaiseEvent084();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets if the node should use the full tree view width or just text width.
        /// </summary>
        [DefaultValue(false)]
        [Description("Should a node be selectable and drawn to right extent.")]
        [Category("Nodes")]
        public bool DrawNodesToRightExtent
        {
            get { return _showFullNode; }

            set
            {
                if (_showFullNode != value)
                {
                    _showFullNode = value;
                    RaiseEvent085();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets if each change should be immediately drawn, or batched up for faster operation.
        /// </summary>
        [DefaultValue(false)]
        [Category("Nodes")]
        [Description("Should each change be shown immediately.")]
        public bool ShowChangesImmediately
        {
            get { return _immediatelyShowChanges; }

            set
            {
                if (_immediatelyShowChanges != value)
                {
                    _immediatelyShowChanges = value;
                    RaiseEvent086();
                }
            }
        }

        /// <summary>
        /// Gets and sets if the node tooltips should be displayed.
        /// </summary>
        [Description("Should tooltips be shown when node cannot be fully seen.")]
        [DefaultValue(true)]
        [Category("Nodes")]
        public bool ShowNodeHints
        {
            get { return _autoShowToolTips; }

            set
            {
                if (_autoShowToolTips != value)
                {
                    _autoShowToolTips = value;
                    RaiseEvent087();
                }
            }
        }

        /// <summary>
        /// Gets and sets if the node specific tooltips should be used.
        /// </summary>
        [Description("Should node specific tooltips be used if defined for the individual node.")]
        [Category("Nodes")]
        [DefaultValue(true)]
        public bool ShowNodeTooltips
        {
            get { return _useNodeSpecificToolTips; }

            set
            {
                if (_useNodeSpecificToolTips != value)
                {
                    _useNodeSpecificToolTips = value;
                    RaiseEvent088();
                }
            }
        }

        /// <summary>
        /// Gets and sets if nodes are selectable.
        /// </summary>
        [Description("Can nodes be selected.")]
        [Category("Nodes")]
        [DefaultValue(true)]
        public bool NodesSelectable
        {
            get { return _nodesSelectable; }

            set
            {
                if (_nodesSelectable != value)
                {
                    _nodesSelectable = value;
                    RaiseEvent089();
                }
            }
        }

        /// <summary>
        /// Gets and sets if nodes are go into edit when second click happens after a delay.
        /// </summary>
        [Description("Do nodes enter editing after a delayed second click.")]
        [DefaultValue(true)]
        [Category("Nodes")]
        public bool EditOnDelayedClick
        {
            get { return _labelEditOnSlowDoubleClick; }

            set
            {
                if (_labelEditOnSlowDoubleClick != value)
                {
                    _labelEditOnSlowDoubleClick = value;
                    RaiseEvent090();
                }
            }
        }

        /// <summary>
        /// Gets and sets if node labels are editable.
        /// </summary>
        [DefaultValue(true)]
        [Description("Can nodes labels be edited.")]
        [Category("Nodes")]
        public bool NodeLabelsEditable
        {
            get { return _nodeLabelsEditable; }

            set
            {
                if (_nodeLabelsEditable != value)
                {
                    _nodeLabelsEditable = value;
                    RaiseEvent091();
                }
            }
        }

        /// <summary>
        /// Gets and sets if node expand or collapse allowed.
        /// </summary>
        [DefaultValue(true)]
        [Category("Nodes")]
        [Description("Can user expand or collapse nodes.")]
        public bool UserCanExpandCollapse
        {
            get { return _expandCollapseUser; }

            set
            {
                if (_expandCollapseUser != value)
                {
                    _expandCollapseUser = value;
                    RaiseEvent092();
                }
            }
        }

        /// <summary>
        /// Gets and sets if nodes should expanded when dragging hovers over them.
        /// </summary>
        [Description("Should nodes expand when dragging hovers over them.")]
        [DefaultValue(true)]
        [Category("Nodes")]
        public bool ExpandNodeOnDragHover
        {
            get { return _expandDropHilight; }

            set
            {
                if (_expandDropHilight != value)
                {
                    _expandDropHilight = value;
                    RaiseEvent093();
                }
            }
        }

        /// <summary>
        /// Gets and sets the indicators options for node expand/collpase.
        /// </summary>
        [DefaultValue(typeof(ControlFlags), "None")]
        [Description("How should indicators be shown.")]
        [Category("Nodes")]
        public ControlFlags Indicators
        {
            get { return _indicators; }

            set
            {
                if (_indicators != value)
                {
                    _indicators = value;
                    RaiseEvent094();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets the gap in pixels between nodes
        /// </summary>
        [DefaultValue(0)]
        [Category("Nodes")]
        [Description("Defines the vertical pixel gap between nodes.")]
        public int ItemSpacing
        {
            get { return _nodeGap; }

            set
            {
                // No clamp is applied here, so whatever value is assigned is stored.
                if (_nodeGap != value)
                {
                    _nodeGap = value;
                    RaiseEvent096();
                    RecalculateNodePositions();
                }
            }
        }
        /// <summary>
        /// Gets and sets the minimum height for a node.
        /// </summary>
        [Description("Defines the minimum height for a node.")]
        [Category("Nodes")]
        public int CustomFontHeight
        {
            get { return _nodeHeightMinimum; }

            set
            {
                // Both sizes and positions are recalculated, because the minimum height changes
                // each node's height and therefore every node below it.
                if (_nodeHeightMinimum != value)
                {
                    _nodeHeightMinimum = value;
                    RaiseEvent097();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets the maximum height for a node.
        /// </summary>
        [Description("Defines the maximum height for a node.")]
        [Category("Nodes")]
        [DefaultValue(9999)]
        public int NodeMaxHeight
        {
            get { return _nodeHeightMaximum; }

            set
            {
                if (_nodeHeightMaximum != value)
                {
                    _nodeHeightMaximum = value;
                    RaiseEvent098();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets and sets the node image list.
        /// </summary>
        [Description("The image list from which node images are taken.")]
        [Category("Images")]
        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return _imageList; }

            set
            {
                // A different image list can change node widths, so sizes and then positions are
                // recalculated.
                if (_imageList != value)
                {
                    _imageList = value;
                    RaiseEvent110();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets access to the default image to use for a node.
        /// </summary>
        [Category("Images")]
        [DefaultValue(-1)]
        [Description("The default image index for nodes.")]
        public int DefaultImageIndex
        {
            get { return _imageIndex; }

            set
            {
                if (_imageIndex != value)
                {
                    _imageIndex = value;

                    // -1 is the lowest stored value, and anything below it is stored as -1. The
                    // test runs after the inequality check, so setting -5 while the index is -1
                    // still raises the change and recalculates.
                    if (_imageIndex < -1)
                        _imageIndex = -1;

                    RaiseEvent111();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Gets access to the default image to use for a selected node.
        /// </summary>
        [Category("Images")]
        [Description("The default selected image index for nodes.")]
        [DefaultValue(-1)]
        public int DefaultSelectedImageIndex
        {
            get { return _selectedImageIndex; }

            set
            {
                if (_selectedImageIndex != value)
                {
                    _selectedImageIndex = value;

                    // Values below -1 are stored as -1. The change still raises the event, as with
                    // DefaultImageIndex.
                    if (_selectedImageIndex < -1)
                        _selectedImageIndex = -1;

                    RaiseEvent112();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Returns the gap between start of node and start of image.
        /// </summary>
        [Category("Images")]
        [DefaultValue(0)]
        [Description("Pixel gap between start of node and start of image.")]
        public int ImageStartOffset
        {
            get { return _imageToLeftGap; }

            set
            {
                if (_imageToLeftGap != value)
                {
                    _imageToLeftGap = value;

                    // Negative gaps are stored as 0. The event still fires even if the stored
                    // value does not change.
                    if (_imageToLeftGap < 0)
                        _imageToLeftGap = 0;

                    RaiseEvent113();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        /// <summary>
        /// Returns the gap between end of image and start of text.
        /// </summary>
        [Category("Images")]
        [Description("Pixel gap between end of image and start of text.")]
        [DefaultValue(3)]
        public int ImageTextGap
        {
            get { return _imageToTextGap; }

            set
            {
                if (_imageToTextGap != value)
                {
                    _imageToTextGap = value;

                    // Negative gaps are stored as 0. The event still fires even if the stored
                    // value does not change.
                    if (_imageToTextGap < 0)
                        _imageToTextGap = 0;

                    RaiseEvent114();
                    RecalculateNodeSizes();
                    RecalculateNodePositions();
                }
            }
        }

        #endregion
        #region Main Node Colors
        /// <summary>
        /// Gets and sets how the node text is rendered.
        /// </summary>
        [DefaultValue(typeof(TextRenderingHint), "SystemDefault")]
        [Category("Nodes")]
        [Description("Control how text is rendered.")]
        public TextRenderingHint TextRenderingHint
        {
            get { return _textRenderingHint; }

            set
            {
                if (_textRenderingHint != value)
                {
                    _textRenderingHint = value;
                    RaiseEvent099();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the hot tracking background color to use for a node.
        /// </summary>
        [Category("Nodes")]
        [Description("Node background color for hot tracking.")]
        [DefaultValue(typeof(Color), "Empty")]
        public Color HotBackColor
        {
            get { return _nodeHotBackColor; }

            set
            {
                if (_nodeHotBackColor != value)
                {
                    // Brushes built from the previous colour are disposed so they are recreated
                    // with the new one.
                    _nodeHotBackColor = value;
                    DisposeArrowBrushes();
                    RaiseEvent100();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the hot tracking text color to use for a node.
        /// </summary>
        [Description("Node foreground color for hot tracking.")]
        [Category("Nodes")]
        [DefaultValue(typeof(Color), "Empty")]
        public Color HotForeColor
        {
            get { return _nodeHotColor; }

            set
            {
                if (_nodeHotColor != value)
                {
                    _nodeHotColor = value;
                    RaiseEvent101();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected background color to use for a node.
        /// </summary>
        [DefaultValue(typeof(Color), "Highlight")]
        [Category("Nodes")]
        [Description("Node background color for selected nodes.")]
        public Color SelectedBackColor
        {
            get { return _nodeSelectedBackColor; }

            set
            {
                if (_nodeSelectedBackColor != value)
                {
                    // Brushes built from the previous colour are disposed so they are recreated
                    // with the new one.
                    _nodeSelectedBackColor = value;
                    DisposeArrowBrushes();
                    RaiseEvent102();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected background color to use for a node without focus.
        /// </summary>
        [Category("Nodes")]
        [Description("Node background color for selected nodes without focus.")]
        [DefaultValue(typeof(Color), "Color")]
        public Color SelectedInactiveBackColor
        {
            get { return _nodeSelectedNoFocusBackColor; }

            set
            {
                if (_nodeSelectedNoFocusBackColor != value)
                {
                    // Brushes built from the previous colour are disposed so they are recreated
                    // with the new one.
                    _nodeSelectedNoFocusBackColor = value;
                    DisposeArrowBrushes();
                    RaiseEvent103();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected text color to use for a node.
        /// </summary>
        [Category("Nodes")]
        [DefaultValue(typeof(Color), "HighlightText")]
        [Description("Node foreground color for selected nodes.")]
        public Color SelectedForeColor
        {
            get { return _nodeSelectedColor; }

            set
            {
                if (_nodeSelectedColor != value)
                {
                    _nodeSelectedColor = value;
                    RaiseEvent104();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets the node font style when hot tracking.
        /// </summary>
        [Category("Nodes")]
        [Description("Node font style to apply when hot tracking.")]
        [DefaultValue(typeof(FontStyle), "Regular")]
        public FontStyle HotFontStyle
        {
            get { return _nodeHotFontStyle; }

            set
            {
                if (_nodeHotFontStyle != value)
                {
                    // A font style change can alter text measurements, so node sizes are
                    // recalculated before the repaint.
                    _nodeHotFontStyle = value;
                    RaiseEvent106();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// When true then apply the HotFontStyle
        /// </summary>
        [DefaultValue(false)]
        [Description("Should the HotFontStyle be used.")]
        [Category("Nodes")]
        public bool UseHotFontStyle
        {
            get { return _useNodeHotFontStyle; }

            set
            {
                if (_useNodeHotFontStyle != value)
                {
                    _useNodeHotFontStyle = value;
                    RaiseEvent107();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Gets and sets how the nodes are selected.
        /// </summary>
        [DefaultValue(typeof(SelectionMode), "Multiple")]
        [Description("Specify how selection operates.")]
        [Category("Nodes")]
        public SelectionMode SelectionBehavior
        {
            get { return _selectByMouse; }

            set
            {
                if (_selectByMouse != value)
                {
                    _selectByMouse = value;

                    // Switching mode trims the current selection to what the new mode allows.
                    // Multiple needs no trimming.
                    switch (_selectByMouse)
                    {
                        // None mode clears every selected node.
                        case SelectionMode.None:
                            foreach (TreeNode2 n in SelectedNodes)
                                DeselectNode(n, false);
                            break;
                        // Single mode keeps SelectedNodes[0] and clears the rest. With three
                        // selected nodes, indexes 1 and 2 are cleared.
                        case SelectionMode.Single:
                            if (selectedNodes.Count > 1)
                            {
                                GroupNodeCollection nodes = SelectedNodes;
                                for (int i = 1; i < nodes.Count; i++)
                                    DeselectNode(nodes[i], false);
                            }
                            break;
                    }

                    RaiseEvent105();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Should a selection operatrion operate only of the same level.
        /// </summary>
        [Description("Should only nodes at the same level be selected.")]
        [Category("Nodes")]
        [DefaultValue(false)]
        public bool SelectSameLevelOnly
        {
            get { return _selectSameLevelOnly; }

            set
            {
                // The value is stored without a change test and without raising any notification.
                _selectSameLevelOnly = value;
            }
        }

        /// <summary>
        /// Gets and sets the node font style when selected.
        /// </summary>
        [DefaultValue(typeof(FontStyle), "Regular")]
        [Category("Nodes")]
        [Description("Node font style to apply for selected nodes.")]
        public FontStyle SelectedFontStyle
        {
            get { return _nodeSelectedFontStyle; }

            set
            {
                if (_nodeSelectedFontStyle != value)
                {
                    // A font style change can alter text measurements, so node sizes are
                    // recalculated before the repaint.
                    _nodeSelectedFontStyle = value;
                    RaiseEvent108();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }

        /// <summary>
        /// When true then apply the SelectedFontStyle
        /// </summary>
        [DefaultValue(false)]
        [Description("Should the SelectedFontStyle be used.")]
        [Category("Nodes")]
        public bool UseSelectedFontStyle
        {
            get { return _useNodeSelectedFontStyle; }

            set
            {
                if (_useNodeSelectedFontStyle != value)
                {
                    _useNodeSelectedFontStyle = value;
                    RaiseEvent109();
                    RecalculateNodeSizes();
                    RequestRepaint();
                }
            }
        }
        #endregion
        #endregion

        #region Event Raising
        /// <summary>
        /// Raises the node selecting event and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseNodeSelecting(TreeNode2 node)
        {
            // With no subscribers Cancel stays false, so the method returns true and the operation
            // proceeds.
            NodeCancelEventArgs args = new NodeCancelEventArgs(node);

            if (NodeSelecting != null)
                NodeSelecting(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Raises the drag enter event for the control.
        /// </summary>
        public virtual void OnControlDragEnter(DragEventArgs e)
        {
            if (ControlDragEnter != null)
                ControlDragEnter(this, e);
        }

        /// <summary>
        /// Raises the layout updated event.
        /// </summary>
        public virtual void OnLayoutUpdated(EventArgs e)
        {
            if (LayoutUpdated != null)
                LayoutUpdated(this, e);
        }

        /// <summary>
        /// Raises the drag over event for the control.
        /// </summary>
        public virtual void OnControlDragOver(DragEventArgs e)
        {
            if (ControlDragOver != null)
                ControlDragOver(this, e);
        }

        /// <summary>
        /// Raises the drag drop event for the control.
        /// </summary>
        public virtual void OnControlDragDrop(DragEventArgs e)
        {
            if (ControlDragDrop != null)
                ControlDragDrop(this, e);
        }

        /// <summary>
        /// Raises the drag enter event for a node.
        /// </summary>
        public virtual void OnNodeDragEnter(TreeNode2 node, DragEventArgs e)
        {
            if (NodeDragEnter != null)
                NodeDragEnter(this, node, e);
        }

        /// <summary>
        /// Raises the drag leave event for a node.
        /// </summary>
        public virtual void OnNodeDragLeave(TreeNode2 node)
        {
            if (NodeDragLeave != null)
                NodeDragLeave(this, new NodeEventArgs(node));
        }

        /// <summary>
        /// Raises the drag over event for a node.
        /// </summary>
        public virtual void OnNodeDragOver(TreeNode2 node, DragEventArgs e)
        {
            if (NodeDragOver != null)
                NodeDragOver(this, node, e);
        }

        /// <summary>
        /// Raises the drag drop event for a node.
        /// </summary>
        public virtual void OnNodeDragDrop(TreeNode2 node, DragEventArgs e)
        {
            if (NodeDragDrop != null)
                NodeDragDrop(this, node, e);
        }

        /// <summary>
        /// Raises the node mouse action event.
        /// </summary>
        public virtual void OnNodeMouseAction(NodeActionEventArgs e)
        {
            if (NodeMouseAction != null)
                NodeMouseAction(this, e);
        }

        /// <summary>
        /// Raises the drag enter event for a group.
        /// </summary>
        public virtual void OnGroupDragEnter(TreeNode2 node, DragEventArgs e)
        {
            if (GroupDragEnter != null)
                GroupDragEnter(this, node, e);
        }

        /// <summary>
        /// Raises the drag leave event for a group.
        /// </summary>
        public virtual void OnGroupDragLeave(TreeNode2 node)
        {
            if (GroupDragLeave != null)
                GroupDragLeave(this, new NodeEventArgs(node));
        }

        /// <summary>
        /// Raises the drag over event for a group.
        /// </summary>
        public virtual void OnGroupDragOver(TreeNode2 node, DragEventArgs e)
        {
            if (GroupDragOver != null)
                GroupDragOver(this, node, e);
        }

        /// <summary>
        /// Raises the drag drop event for a group.
        /// </summary>
        public virtual void OnGroupDragDrop(TreeNode2 node, DragEventArgs e)
        {
            if (GroupDragDrop != null)
                GroupDragDrop(this, node, e);
        }

        /// <summary>
        /// Raises the node expanding event and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseNodeExpanding(TreeNode2 node)
        {
            // With no subscribers the method returns true, which lets the expansion go ahead.
            NodeCancelEventArgs args = new NodeCancelEventArgs(node);

            if (NodeExpanding != null)
                NodeExpanding(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Raises the node expanded event.
        /// </summary>
        public virtual void RaiseNodeExpanded(TreeNode2 node)
        {
            NodeEventArgs args = new NodeEventArgs(node);

            if (NodeExpanded != null)
                NodeExpanded(this, args);
        }

        /// <summary>
        /// Raises the node collapsed event.
        /// </summary>
        public virtual void RaiseNodeCollapsed(TreeNode2 node)
        {
            NodeEventArgs args = new NodeEventArgs(node);

            if (NodeCollapsed != null)
                NodeCollapsed(this, args);
        }

        /// <summary>
        /// Raises the node collapsing event and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseNodeCollapsing(TreeNode2 node)
        {
            // With no subscribers the method returns true, which lets the collapse go ahead.
            NodeCancelEventArgs args = new NodeCancelEventArgs(node);

            if (NodeCollapsing != null)
                NodeCollapsing(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Raises the node activated event.
        /// </summary>
        public virtual void RaiseNodeActivated(TreeNode2 node)
        {
            NodeEventArgs args = new NodeEventArgs(node);

            if (NodeActivated != null)
                NodeActivated(this, args);
        }

        /// <summary>
        /// Raises the event before a node is edited and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseNodeBeforeEdit(TreeNode2 node)
        {
            // With no subscribers the method returns true, which lets editing begin.
            NodeCancelEventArgs args = new NodeCancelEventArgs(node);

            if (NodeBeforeEdit != null)
                NodeBeforeEdit(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Raises the event after a node has been edited.
        /// </summary>
        public virtual void RaiseNodeAfterEdit(TreeNode2 node)
        {
            NodeEventArgs args = new NodeEventArgs(node);

            if (NodeAfterEdit != null)
                NodeAfterEdit(this, args);
        }

        /// <summary>
        /// Raises the event before a node is selected and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseBeforeNodeSelect(TreeNode2 node)
        {
            // With no subscribers the method returns true, which allows the selection.
            NodeCancelEventArgs args = new NodeCancelEventArgs(node);

            if (BeforeNodeSelect != null)
                BeforeNodeSelect(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Raises the event after a node has been selected.
        /// </summary>
        public virtual void RaiseAfterNodeSelect(TreeNode2 node)
        {
            NodeEventArgs args = new NodeEventArgs(node);

            if (AfterNodeSelect != null)
                AfterNodeSelect(this, args);
        }

        /// <summary>
        /// Raises the event before a label is edited, allowing the label to be changed.
        /// </summary>
        public virtual bool RaiseBeforeLabelEdit(TreeNode2 node, ref string label)
        {
            // Handlers may replace the label. The possibly changed text is copied back to the
            // caller even when the edit is cancelled.
            NodeLabelEventArgs args = new NodeLabelEventArgs(node, label);

            if (BeforeLabelEdit != null)
                BeforeLabelEdit(this, args);

            label = args.Label;
            return !args.Cancel;
        }

        /// <summary>
        /// Raises the event after a label is edited, allowing the label to be changed.
        /// </summary>
        public virtual bool RaiseAfterLabelEdit(TreeNode2 node, ref string label)
        {
            // Handlers may replace the label. The text is copied back to the caller whether or not
            // they cancel.
            NodeLabelEventArgs args = new NodeLabelEventArgs(node, label);

            if (AfterLabelEdit != null)
                AfterLabelEdit(this, args);

            label = args.Label;
            return !args.Cancel;
        }

        /// <summary>
        /// Raises the settings changed event.
        /// </summary>
        public virtual void OnSettingsChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the validating event and returns false if it was cancelled.
        /// </summary>
        public virtual bool RaiseValidating()
        {
            // With no subscribers the method returns true, meaning validation passed.
            CancelEventArgs args = new CancelEventArgs();

            if (TreeValidating != null)
                TreeValidating(this, args);

            return !args.Cancel;
        }
        #endregion

        /// <summary>
        /// Release resources used by the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only when disposing is true. The base class is always
            // called afterwards so its own cleanup still runs.
            if (disposing)
            {
                DisposeCorePens();
                HideTooltip();

                // Each timer is stopped before it is disposed so that no tick can fire into a
                // control that is partly torn down.
                editTimer.Stop();
                hoverTimer.Stop();
                scrollTimer.Stop();
                tooltipTimer.Stop();
                editTimer.Dispose();
                hoverTimer.Dispose();
                scrollTimer.Dispose();
                tooltipTimer.Dispose();

                // The handlers are detached from the scroll bars, theme objects and padding before
                // those objects are disposed. This stops any late notification from reaching this
                // control.
                verticalScrollBar.ValueChanged -= new EventHandler(OnVerticalScroll);
                horizontalScrollBar.ValueChanged -= new EventHandler(OnHorizontalScroll);
                themeRenderer.ThemeChanged -= new EventHandler(OnThemeChanged);
                themeRenderer.ThemeClosed -= new EventHandler(OnThemeChanged);
                imeFilter.ThemeChanged -= new EventHandler(OnThemeChanged);
                imeFilter.ThemeClosed -= new EventHandler(OnThemeChanged);
                padding.Changed -= new EventHandler(RaiseEvent005);

                // The scroll corner and scroll bars are removed from Controls here. This keeps the
                // base disposal from disposing them as children a second time through the
                // collection.
                Controls.Remove(scrollCorner);
                Controls.Remove(horizontalScrollBar);
                Controls.Remove(verticalScrollBar);

                SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

                // The render cache, theme renderer and filter are disposed last, after every
                // handler that could use them has been removed.
                renderCache.Dispose();
                themeRenderer.Dispose();
                imeFilter.Dispose();
            }

            base.Dispose(disposing);
        }
	}
}
