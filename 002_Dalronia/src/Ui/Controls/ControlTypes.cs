using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TabStripPanel = Ui.Controls.TabControl;
using DocumentTab = Ui.Controls.TabPage;

namespace Ui.Controls
{
	/// <summary>
	/// Defines the check state of an item.
	/// </summary>
	public enum CheckState
	{
		/// <summary>
		/// No item is checked
		/// </summary>
		Unchecked = 0,
		/// <summary>
		/// Some items checked and some unchecked
		/// </summary>
		Indeterminate = 1,
		/// <summary>
		/// All items are checked
		/// </summary>
		Checked = 2
	}

	/// <summary>
	/// Where a segment lies in a sequence.
	/// </summary>
	internal enum SegmentPosition
	{
		First = 0,
		Middle,
		Last,
	};

	/// <summary>
	/// Alignment of tabs along the strip.
	/// </summary>
	internal enum TabAlignment
    {
        Near = 0,
        Center = 1,
        Far = 2
    }

	/// <summary>
	/// Colour themes; Light and Dark follow as 6 and 7.
	/// </summary>
	internal enum ThemeMode
    {
        Office2007Blue = 0,
        Office2007Silver = 1,
        Office2007Black = 2,
        Office2010Blue = 3,
        Office2010Silver = 4,
        Office2010Black = 5,
        Light,
        Dark
    }

	/// <summary>
	/// Raised when the selected tab changes.
	/// </summary>
	/// <param name="sender">The sender of the event</param>
	/// <param name="oldTab">The previously selected tab</param>
	/// <param name="newTab">The newly selected tab</param>
	internal delegate void SelectionChangedHandler(TabStripPanel sender, DocumentTab oldTab, DocumentTab newTab);

	#region Docking enums
	/// <summary>
	/// Lists the 3 quick colour schemes the IDE can be quickly setup to use
	/// </summary>
	internal enum ColorTheme
	{
		/// <summary>
		/// This Colour scheme is based around Windows default Highlight Colour. Generally Blue.
		/// </summary>
		Blue = 0,
		/// <summary>
		/// This Colour scheme is based around Windows Display control "Silver"
		/// </summary>
		Silver = 1,
		/// <summary>
		/// This Colour scheme is based around Windows Display control "Black"
		/// </summary>
		Black = 2
	}

	/// <summary>
	/// Defines the behaviour of the tab strip
	/// tabs passing off the edge of the control.
	/// </summary>
	internal enum TabOverflow
	{
		/// <summary>
		/// Tabs will clip when moved off the edge.
		/// </summary>
		Clip,
		/// <summary>
		/// Tabs will be compressed as tabs
		/// become too small to support the Image and Text.
		/// </summary>
		Compress,
		/// <summary>
		/// Light and Dark are placed between Compress and Minimize, so Minimize is 4.
		/// </summary>
		Light,
		Dark,
		/// <summary>
		/// Tabs will be minimized down 
		/// to the Text size when not selected.
		/// </summary>
		Minimize
	}


	/// <summary>
	/// Specifies a side of a control.
	/// </summary>
	internal enum Side
	{
		/// <summary>
		/// Values run from 0 in the order Top, Left, Bottom, Right.
		/// </summary>
		Top,
		Left,
		Bottom,
		Right
	}

	/// <summary>
	/// Used to specify which element is to the Left or ToBottom of a new Divider
	/// </summary>
	internal enum Alignment2
	{
		/// <summary>
		/// Near is 0, Far is 1.
		/// </summary>
		Near,
		Far
	};

	/// <summary>
	/// Specifies a rotation angle in degrees.
	/// </summary>
	internal enum RotationAngle
	{
		/// <summary>
		/// None is -1; the others equal their angle in degrees, and RightToLeft is 180.
		/// </summary>
		None = -1,
		Angle0 = 0,
		Angle45 = 45,
		Angle90 = 90,
		Angle135 = 135,
		RightToLeft = 180,
		Angle225 = 225,
		Angle270 = 270,
		Angle315 = 315
	}

	/// <summary>
	/// Defines the direction of a gradient.
	/// </summary>
	internal enum GradientMode
	{
		/// <summary>
		/// Gradient start side.
		/// </summary>
		Top = 0,
		Bottom = 1,
		Left = 2,
		Right = 3,
		Center = 4
	}

	/// <summary>
	/// Defines the direction of an arrow button.
	/// </summary>
	internal enum ArrowButton
	{
		/// <summary>
		/// None is 0; the directions follow from 1.
		/// </summary>
		None = 0,
		Left = 1,
		Right = 2,
		Up = 3,
		Down = 4,
		Fill = 5,
		Custom = 6
	}
	#endregion

	/// <summary>
	/// Defines the border style of a control.
	/// </summary>
	public enum BorderStyle2
    {
        /// <summary>
        /// Defines no border.
        /// </summary>
        None,
        /// <summary>
        /// Defines a sunken border.
        /// </summary>
        Sunken,
        /// <summary>
        /// Defines a raised border.
        /// </summary>
        Raised,
        /// <summary>
        /// Defines a dotted border.
        /// </summary>
        Dotted,
        /// <summary>
        /// Defines a dashed border.
        /// </summary>
        Dashed,
        /// <summary>
        /// Defines a solid border.
        /// </summary>
        Solid
    }

	/// <summary>
	/// Defines the office color style of a control
	/// </summary>
	internal enum OfficeStyle
	{
		/// <summary>
		/// Use this to get the ColorTable inherited from the Parent
		/// </summary>
		Inherit,
		/// <summary>
		/// White background
		/// </summary>
		White,
		/// <summary>
		/// Black background
		/// </summary>
		Black,
		/// <summary>
		/// Silver background
		/// </summary>
		Silver
	}

	/// <summary>
	/// Tab navigation buttons to show; All (0x0f) sets all four bits.
	/// </summary>
	internal enum TabVisibility
	{
		First = 0x1,
		Previous = 0x2,
		Next = 0x4,
		Last = 0x8,
		All = 0x0f
	}


	/// <summary>
	/// How a sequence of documents is displayed.
	/// </summary>
	internal enum SequenceDisplay
    {
        Manual = 0,
        Tabbed = 1,
        List = 2,
        MultiPane = 3,
        Mdi = 4,
        TabbedDocument = 5
    }

	/// <summary>
	/// Defines the side of a button.
	/// </summary>
	internal enum ButtonSide
    {
        /// <summary>
        /// Side of the control a button sits on.
        /// </summary>
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }

	/// <summary>
	/// Raised when a tab is dragged.
	/// </summary>
	internal delegate void TabDragEventHandler(TabStripPanel sender, DocumentTab tab, System.Windows.Forms.MouseEventArgs e);

	/// <summary>
	/// Raised on a mouse event of the tab strip.
	/// </summary>
	internal delegate void TabMouseEventHandler(TabStripPanel sender, System.Windows.Forms.MouseEventArgs e);


	/// <summary>
	/// Raised when a tab has been moved.
	/// </summary>
	internal delegate void TabMovedEventHandler(TabStripPanel sender, DocumentTab tab, int moveIndex);

	/// <summary>
	/// Raised when a tab is double clicked.
	/// </summary>
	internal delegate void TabDoubleClickEventHandler(TabStripPanel sender, DocumentTab tabPage);

	#region Tree enums
	/// <summary>
	/// State of a drag in the tree.
	/// </summary>
	internal enum DragState
    {
        Idle = 0,
        Dragging = 1,
        Canceled = 2
    }


	/// <summary>
	/// Amount of indent for child nodes.
	/// </summary>
	internal enum IndentStyle
	{
		None = 0,
		Wide = 1,
		Narrow = 2
	}

	/// <summary>
	/// Defines what style a Treeview should use when drawing the expanding +/- buttons.
	/// </summary>
	public enum LineStyle
	{
		/// <summary>
		/// Use a solid line when drawing buttons. This is the default.
		/// </summary>
		Solid = 0,
		/// <summary>
		/// Use a dotted line when drawing buttons
		/// </summary>
		Dot = 1,
		/// <summary>
		/// Use a dashed line when drawing buttons
		/// </summary>
		Dash = 2
	}

	/// <summary>
	/// Defines the available icon glyphs
	/// </summary>
	internal enum IconKind
    {
        /// <summary>
        /// No glyph.
        /// </summary>
        None = -1,
        /// <summary>
        /// External Link glyph
        /// </summary>
        ExternalLink = 0,
        /// <summary>
        /// Single File glyph
        /// </summary>
        SingleFile = 1,
        /// <summary>
        /// Double File glyph
        /// </summary>
        DoubleFile = 2,
        /// <summary>
        /// Move To glyph
        /// </summary>
        MoveTo = 3,
        /// <summary>
        /// Export To glyph
        /// </summary>
        ExportTo = 4,
        /// <summary>
        /// Sendto glyph
        /// </summary>
        SendTo = 5,
        /// <summary>
        /// Revert To glyph
        /// </summary>
        RevertTo = 6,
        /// <summary>
        /// Revert glyph
        /// </summary>
        Revert = 7,
        /// <summary>
        /// Refresh glyph
        /// </summary>
        Refresh = 8,
        /// <summary>
        /// On Top glyph
        /// </summary>
        OnTop = 9,
        /// <summary>
        /// Close glyph
        /// </summary>
        Close = 10,
        /// <summary>
        /// Close Down glyph
        /// </summary>
        CloseDown = 11,
        /// <summary>
        /// Opt Out glyph
        /// </summary>
        OptOut = 12,
        /// <summary>
        /// Open glyph
        /// </summary>
        Open = 13,
        /// <summary>
        /// New File glyph
        /// </summary>
        NewFile = 14,
        /// <summary>
        /// Land In glyph
        /// </summary>
        LandIn = 15,
        /// <summary>
        /// Maximize glyph
        /// </summary>
        Maximize = 16,
        /// <summary>
        /// Lock glyph
        /// </summary>
        Lock = 17,
        /// <summary>
        /// Delete glyph
        /// </summary>
        Delete = 18,
        /// <summary>
        /// Cab Lock glyph
        /// </summary>
        CabLock = 19,
        /// <summary>
        /// Guard glyph
        /// </summary>
        Guard = 20,
        /// <summary>
        /// Goto Web glyph
        /// </summary>
        GotoWeb = 21,
        /// <summary>
        /// Envelope glyph
        /// </summary>
        Envelope = 22,
        /// <summary>
        /// Find Add glyph
        /// </summary>
        FindAdd = 23,
        /// <summary>
        /// C Drive glyph
        /// </summary>
        CDrive = 24,
        /// <summary>
        /// Favourites glyph
        /// </summary>
        Favourites = 25,
        /// <summary>
        /// Download glyph
        /// </summary>
        Download = 26,
        /// <summary>
        /// D Drive glyph
        /// </summary>
        DDrive = 27,
        /// <summary>
        /// Copy To glyph
        /// </summary>
        CopyTo = 28,
        /// <summary>
        /// Cab Edit glyph
        /// </summary>
        CabEdit = 29,
        /// <summary>
        /// OK glyph
        /// </summary>
        Tick = 30,
        /// <summary>
        /// Attachment glyph
        /// </summary>
        Attachment = 31,
        /// <summary>
        /// Hotspot glyph
        /// </summary>
        Hotspot = 32,
        /// <summary>
        /// Warning glyph
        /// </summary>
        Exclamation = 33,
        /// <summary>
        /// Error glyph
        /// </summary>
        Error = 34,
        /// <summary>
        /// Question glyph
        /// </summary>
        Question = 35,
        /// <summary>
        /// Query Edit glyph
        /// </summary>
        QueryEdit = 36,
        /// <summary>
        /// Folder Open glyph
        /// </summary>
        FolderOpen = 37,
        /// <summary>
        /// Remove glyph
        /// </summary>
        Remove = 38
    }

	/// <summary>
	/// Where a colour is taken from.
	/// </summary>
	internal enum ColorSource
	{
		System = 0,
		Custom,
		Parent
	}

	/// <summary>
	/// Visibility of a box.
	/// </summary>
	internal enum BoxVisibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
        Auto = 3
    }
	#endregion
}
