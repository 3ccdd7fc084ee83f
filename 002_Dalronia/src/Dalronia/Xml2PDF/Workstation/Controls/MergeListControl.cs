/*
 * Manages an ordered list of input documents for merging, shown as a four-column details list
 * view: file name, document format, file size and stylesheet. Files come in through open and
 * folder dialogs or by dropping them from outside the control, and rows can be reordered with
 * buttons, the context menu, dragging or column sorting. Each row stores its full path in the item
 * Tag, the byte count in the size sub-item Tag and the stylesheet path in the last sub-item Tag.
 * Entries turns the rows, in display order, into operation items. SyncUI is called after most
 * changes to enable buttons and menu items for the current selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Drawing;
using Dalronia.Publisher;
using Dalronia.Xml2PDF.Workstation.Utils;
using Dalronia.Xml2PDF.Workstation.Properties;

namespace Dalronia.Xml2PDF.Workstation.Controls
{
    /// <summary>
    /// User control that owns the merge list view, its button panel and its context menu;
    /// ListChanged subscribers are notified when a file row is added or removed.
    /// </summary>
    internal class MergeListControl : UserControl
    {
        /// <summary>
        /// True while a drag of outside files that includes at least one known format is over the
        /// list; DragOver and updateInsertionMark then allow the row count as an insertion index,
        /// meaning after the last row.
        /// </summary>
        private bool m_insertBefore;
        /// <summary>
        /// Holds the two sort-arrow images plus one shell icon per added file, each keyed by the
        /// file's full path.
        /// </summary>
        private ImageList imageList;
        /// <summary>
        /// Target row index computed by DragOver and read by the insertion mark and by DragDrop.
        /// </summary>
        private int m_insertionIndex;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBoxInsertionMark;
        private ListView listViewMergeList;
        private ColumnHeader columnHeaderFileName;
        private ColumnHeader columnHeaderDocumentFormat;
        private ColumnHeader columnHeaderFileSize;
        private ColumnHeader columnHeaderStylesheet;
        private Panel panelMergeListOperations;
        private Ui.Controls.BrowseButton buttonRemoveStylesheet;
        private Ui.Controls.BrowseButton buttonAssociateStylesheet;
        private Ui.Controls.BrowseButton buttonRemove;
        private Ui.Controls.BrowseButton buttonMoveDown;
        private Ui.Controls.BrowseButton buttonMoveUp;
        private ContextMenuStrip cmsMergeListControl;
        private ToolStripMenuItem menuItemMoveUp;
        private ToolStripMenuItem menuItemMoveDown;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem menuItemRemove;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuItemAssociateStylesheet;
        private ToolStripMenuItem menuItemRemoveStylesheet;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuItemChangeDocumentFormat;

        /// <summary>
        /// InitializeComponent must run first because the later steps use the designer-created
        /// controls; SyncUI runs last so the buttons start disabled while nothing is selected.
        /// </summary>
        public MergeListControl()
        {
            InitializeComponent();
            InitComponents();
            InitEvents();
            InitDocumentFormatMenu();
            SyncUI();
        }

        /// <summary>
        /// One sort direction flag per column, four in all, matching the four columns; true means
        /// the next click on that column sorts ascending, and each click flips it.
        /// </summary>
        private bool[] m_sortAscending = new bool[] { true, true, true, true };

        /// <summary>
        /// Maps a format's display name to its menu item, so the drop-down can check the entry
        /// matching a row's format text.
        /// </summary>
        private Dictionary<string, ToolStripMenuItem> docFormatMap = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// Signature of the ListChanged notification; it carries no arguments, so subscribers read
        /// Entries or HasItems themselves.
        /// </summary>
        public delegate void MergeListChangedHandler();
        private MergeListChangedHandler changedListItem;
        /// <summary>
        /// Custom accessors keep the handler chain in changedListItem, which AddFileItem and
        /// buttonRemove_Click invoke directly.
        /// </summary>
        public event MergeListChangedHandler ListChanged
        {
            // Builds a new combined delegate and publishes it with CompareExchange; if another
            // thread replaced the field in between, the exchange returns that newer value and the
            // loop retries on it, so no subscription is lost.
            add
            {
                MergeListChangedHandler prev;
                MergeListChangedHandler setTo = changedListItem;
                do
                {
                    prev = setTo;
                    MergeListChangedHandler temp = (MergeListChangedHandler)Delegate.Combine(prev, value);
                    setTo = System.Threading.Interlocked.CompareExchange(ref changedListItem, temp, prev);
                } while (setTo != prev);
            }
            // Same retry loop as add, using Delegate.Remove to build the new chain.
            remove
            {
                MergeListChangedHandler prev;
                MergeListChangedHandler setTo = changedListItem;
                do
                {
                    prev = setTo;
                    MergeListChangedHandler temp = (MergeListChangedHandler)Delegate.Remove(prev, value);
                    setTo = System.Threading.Interlocked.CompareExchange(ref changedListItem, temp, prev);
                } while (setTo != prev);
            }
        }

        #region Public functions

        /// <summary>
        /// Add files
        /// </summary>
        public void AddFiles()
        {
            // Appended rows break any column order, so the sort arrows are cleared first.
            ClearColumnSortImages();
            
            FileDialogs.OpenResult fileDlg = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.MergeFiles);
            if (fileDlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            // AddFileItem drops files whose format is unknown, so a multi-selection may add fewer
            // rows than files chosen.
            foreach (string fileName in fileDlg.FileNames)
            {
                AddFileItem(fileName);
            }

            SyncUI();
        }

        /// <summary>
        /// Add all files in directory
        /// </summary>
        /// <param name="recursive">recursive</param>
        public void AddFolder(bool recursive)
        {
            // Both folder choices open the same kind of dialog with a different purpose; the flag
            // is also passed on to AddDirectory.
            FileDialogs.FolderResult fileDlg = recursive ? FileDialogs.ShowFolderDialog(FileDialogs.FolderPurpose.FolderWithSubfolders) : FileDialogs.ShowFolderDialog(FileDialogs.FolderPurpose.SourceFolder);
            
            if (fileDlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            AddDirectory(fileDlg.SelectedPath, recursive);
        }

        public bool HasItems 
        {
            get { return listViewMergeList.Items.Count > 0; }
        }

        public void ClearAll()
        {
            // Clearing only proceeds on an explicit Yes; closing the box counts as No.
            if (System.Windows.Forms.MessageBox.Show("You are about to clear all Merge List entries. Are you sure?",
                                                    "Clear Merge List",
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            ClearColumnSortImages();
            listViewMergeList.Items.Clear();

            SyncUI();
        }

        /// <summary>
        /// Builds a new list on every get, in the order rows currently appear, so sorting or moving
        /// rows changes the merge order.
        /// </summary>
        public List<Operation.OperationItem> Entries
        {
            get
            {
                List<Operation.OperationItem> itemList = new List<Operation.OperationItem>();

                foreach (ListViewItem item in listViewMergeList.Items)
                {
                    // Full path as stored by AddFileItem; the visible text holds only the file
                    // name.
                    string fileName = (string)item.Tag;
                    // With four columns, Count - 1 is index 3, the stylesheet column; its Tag is
                    // null when none was associated or after removal.
                    string stylesheet = (string)item.SubItems[listViewMergeList.Columns.Count - 1].Tag;
                    // Count - 3 is index 1, the format column, whose text is mapped back to a
                    // format by name, so a format picked from the context menu takes effect here.
                    itemList.Add(new Operation.OperationItem(fileName, stylesheet, APEngine.GetInputFormatByName(item.SubItems[listViewMergeList.Columns.Count - 3].Text)));                    
                }

                return itemList;
            }
        }

        #endregion Public functions

        #region Private Functions
        /// <summary>
        /// Swaps the row at index with its neighbour by removing the neighbour and reinserting it
        /// at index; moving up from 3 puts row 2 at 3, leaving the original at 2, and moving down
        /// from 3 puts row 4 at 3, leaving the original at 4.
        /// </summary>
        private void MoveItem(int index, bool up)
        {
            // Rejects moving the first row up, moving the last row down, and any index outside the
            // list.
            if ((up && index < 1)
                || (up && index > listViewMergeList.Items.Count - 1)
                || (!up && index < 0)
                || (!up && index > listViewMergeList.Items.Count - 2))
                return;

            int newIndex = up ? -1 : 1;
            ListViewItem item = listViewMergeList.Items[index + newIndex];
            
            item.Remove();
            listViewMergeList.Items.Insert(index, item);
        }

        /// <summary>
        /// Inserts one row for fileName at index, which may be from 0 up to the row count
        /// inclusive; out-of-range indexes and files whose format parses as unknown are ignored.
        /// </summary>
        private void AddFileItem(string fileName, int index)
        {
            if (index < 0 || index > listViewMergeList.Items.Count || FileFilters.ParseFormat(fileName) == LegacyFormat.Unknown)
                return;

            ListViewItem li = new ListViewItem();

            // The format column shows the name of the format detected from the file, the same name
            // that Entries later maps back.
            ListViewItem.ListViewSubItem docFormat = new ListViewItem.ListViewSubItem(null, APEngine.GetInputFormatName(APEngine.DetectInputFormat(fileName)));
            ListViewItem.ListViewSubItem size = new ListViewItem.ListViewSubItem();
            ListViewItem.ListViewSubItem stylesheet = new ListViewItem.ListViewSubItem();
            // An empty stylesheet text is what SyncUI reads as "no stylesheet associated".
            stylesheet.Text = String.Empty;

            double fileSize;
            string sizeFormat = " B";

            li.Text = Path.GetFileName(fileName);
            li.Tag = fileName;

            // The file's small shell icon is stored under its full path so the row can refer to it
            // through ImageKey.
            imageList.Images.Add(fileName, Dalronia.Arabic.Controls.ShellIcons.GetFileIcon(fileName, Dalronia.Arabic.Controls.ShellIcons.ShellIconType.Small) as Icon);
            li.ImageKey = fileName;
            
            fileSize = new FileInfo(fileName).Length;

            // The raw byte count is stored before scaling, because sorting by the size column
            // compares this Tag rather than the formatted text.
            size.Tag = fileSize;
            // Scales at most twice: 512 bytes stays "512 B", 2048 becomes "2 KB", and 1,536,000
            // becomes 1500 then about 1.46, shown as "1.46 MB".
            if (fileSize >= 1024)
            {
                fileSize /= 1024;
                sizeFormat = " KB";
            }

            if (fileSize >= 1024)
            {
                fileSize /= 1024;
                sizeFormat = " MB";
            }

            size.Text = fileSize.ToString("#.##") + sizeFormat;

            li.SubItems.Add(docFormat);
            li.SubItems.Add(size);
            li.SubItems.Add(stylesheet);

            listViewMergeList.Items.Insert(index, li);

            // Subscribers are notified once per inserted row, so adding several files raises the
            // event several times.
            if (changedListItem != null)
                changedListItem();
        }

        /// <summary>
        /// Appends at the end and remembers the file as the merge dialog's last path, so the dialog
        /// reopens near it.
        /// </summary>
        private void AddFileItem(string fileName)
        {
            AddFileItem(fileName, listViewMergeList.Items.Count);
            SettingsHelper.FileMergerMergeDialogLastPath = fileName;
        }

        /// <summary>
        /// Adds the files of one directory and, when recursive, then descends depth first into each
        /// subdirectory after that directory's files.
        /// </summary>
        private void AddDirectory(string directory, bool recursive)
        {
            string[] subDirectories;
            string[] subFiles;

            // Any failure while listing this directory shows a message and skips it, including its
            // subdirectories; siblings already queued by a parent call are still processed.
            try
            {
                subDirectories = Directory.GetDirectories(directory);
                subFiles = Directory.GetFiles(directory);               
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Cannot process directory: "  + directory);
                return;
            }

            foreach(string subFile in subFiles)
            {
                FileFilters.IsValidInput(subFile, FileFilters.FilterKind.AllDocuments);
                // Goes through AddFileItem, which appends and discards files of unknown format.
                AddFileItem(subFile);
            }

            if (recursive)
            {
                foreach (string subDirectory in subDirectories)
                {
                    AddDirectory(subDirectory, true);
                }
            }
        }

        /// <summary>
        /// Column comparer
        /// </summary>
        class MergeListItemComparer : IComparer
        {

            public int Compare(object xo, object yo)
            {
                MergeListViewItemWrapper itemX = xo as MergeListViewItemWrapper;
                MergeListViewItemWrapper itemY = yo as MergeListViewItemWrapper;

                if (itemX == null || itemY == null)
                {
                    throw new ArgumentException("Both comparable objects must be of MergeListViewItemWrapper type");
                }

                return itemX.CompareTo(itemY);
            }
        }

        /// <summary>
        /// Wrapper for ListViewItem, used for comparison to support column sort by text and by file size
        /// </summary>
        class MergeListViewItemWrapper: IComparable
        {
            private ListViewItem listViewItem;
            private int columnToCompare;

            public MergeListViewItemWrapper(ListViewItem _listViewItem, int _columnToCompare)
            {
                listViewItem = _listViewItem;
                columnToCompare = _columnToCompare;
            }

            public MergeListViewItemWrapper Clone()
            {
                MergeListViewItemWrapper item = new MergeListViewItemWrapper(listViewItem, columnToCompare);
                return item;
            }

            /// <summary>
            /// Column 2, the size column, compares the stored byte counts numerically, so 900 B
            /// sorts before 2 KB even though the text "2 KB" would sort first.
            /// </summary>
            public int CompareTo(object otherObject)
            {
                MergeListViewItemWrapper otherItem = otherObject as MergeListViewItemWrapper;

                switch (columnToCompare)
                {
                    case 2:
                        return decimal.Compare(decimal.Parse(listViewItem.SubItems[2].Tag.ToString()),
                                                decimal.Parse(otherItem.listViewItem.SubItems[2].Tag.ToString()));
                }

                // Every other column compares display text with the current culture, case
                // sensitive.
                return StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, false)
                    .Compare(listViewItem.SubItems[columnToCompare].Text, otherItem.listViewItem.SubItems[columnToCompare].Text);
            }

            public ListViewItem ListViewItem
            {
                get { return listViewItem; }
            }
        }
        #endregion Private Functions

        #region Event Handling

        /// <summary>
        /// Rows are moved from top to bottom, so each selected row swaps with the row above before
        /// the next one is handled; the first row cannot move up and MoveItem leaves it in place.
        /// </summary>
        void buttonMoveUp_Click(object sender, EventArgs e)
        {
            ClearColumnSortImages();
            
            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                MoveItem(item.Index, true);
            }

            SyncUI();
        }

        void buttonMoveDown_Click(object sender, EventArgs e)
        {
            ClearColumnSortImages();

            // Inserting at position 0 reverses the selection, so the lowest selected row moves
            // down first and cannot be swapped back by a selected row above it.
            List<ListViewItem> initialSelection = new List<ListViewItem>();
            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                initialSelection.Insert(0, item);
            }

            foreach (ListViewItem item in initialSelection)
            {
                MoveItem(item.Index, false);
            }

            SyncUI();
        }

        void buttonRemove_Click(object sender, EventArgs e)
        {
            ClearColumnSortImages();
            if (listViewMergeList.SelectedItems.Count == 0)
                return;

            // The first selected index is kept so that, after removal, the row that now occupies
            // that spot can be selected.
            int selIndex = listViewMergeList.SelectedItems[0].Index;

            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                listViewMergeList.Items.Remove(item);
            }

            if (listViewMergeList.Items.Count != 0)
            {
                // If the removed rows were at the end, the index is pulled back to the new last
                // row; with 5 rows and index 4 removed, Count is 4 and the index becomes 3.
                if (selIndex == listViewMergeList.Items.Count)
                    selIndex--;

                listViewMergeList.Items[selIndex].Selected = true;
            }

            SyncUI();

            if (changedListItem != null)
                changedListItem();
        }

        void listViewMergeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SyncUI();
        }

        /// <summary>
        /// Sets the same chosen stylesheet on every selected row; cancelling the dialog changes
        /// nothing.
        /// </summary>
        void buttonAddStylesheet_Click(object sender, EventArgs e)
        {
            ClearColumnSortImages();
            
            FileDialogs.OpenResult stylesheetDlg = FileDialogs.ShowOpenDialog(FileDialogs.OpenPurpose.MergeStylesheet);
            if (stylesheetDlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                // The column shows the full path through FileInfo, while the Tag keeps the
                // dialog's file name, which Entries passes on.
                item.SubItems[listViewMergeList.Columns.Count - 1].Text = new FileInfo(stylesheetDlg.FileName).FullName;
                item.SubItems[listViewMergeList.Columns.Count - 1].Tag = stylesheetDlg.FileName;
            }

            // Remembers the stylesheet's folder for the next time the dialog opens.
            SettingsHelper.FileMergerAssociateStylesheetDialogLastPath = new FileInfo(stylesheetDlg.FileName).Directory.FullName;

            SyncUI();
        }

        void buttonRemoveStylesheet_Click(object sender, EventArgs e)
        {
            ClearColumnSortImages();

            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                // Clears both the text, which SyncUI checks, and the Tag, which Entries reads.
                item.SubItems[listViewMergeList.Columns.Count - 1].Text = String.Empty;
                item.SubItems[listViewMergeList.Columns.Count - 1].Tag = null;
            }

            SyncUI();
        }

        /// <summary>
        /// Removes the arrow from every header; called before any change that leaves the rows out
        /// of sorted order.
        /// </summary>
        private void ClearColumnSortImages()
        {
            foreach (ColumnHeader columnHeader in listViewMergeList.Columns)
            {
                columnHeader.ImageKey = null;
            }
        }

        private void listViewMergeList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ClearColumnSortImages();
            SortByColumn(e.Column);
        }

        /// <summary>
        /// Sorts all rows ascending with the comparer, then refills the list forward or backward
        /// depending on the column's direction flag, shows the matching arrow, and flips the flag
        /// for the next click.
        /// </summary>
        private void SortByColumn(int columnIndex)
        {
            ArrayList listViewItemColl = new ArrayList();

            foreach (ListViewItem listViewItem in listViewMergeList.Items)
            {
                MergeListViewItemWrapper listViewItemWrapper = new MergeListViewItemWrapper(listViewItem, columnIndex);
                listViewItemColl.Add(listViewItemWrapper.Clone());
            }

            listViewItemColl.Sort(new MergeListItemComparer());
            // The list is emptied and refilled with the same item objects in the new order.
            listViewMergeList.Items.Clear();

            if (m_sortAscending[columnIndex])
            {
                foreach (MergeListViewItemWrapper item in listViewItemColl)
                {
                    listViewMergeList.Items.Add(item.ListViewItem);
                }

                listViewMergeList.Columns[columnIndex].ImageKey = AppSettings.Default.SortAscendingImageKey;
            }
            else
            {
                for (int i = listViewItemColl.Count-1; i > -1; i--)
                {
                    listViewMergeList.Items.Add((listViewItemColl[i] as MergeListViewItemWrapper).ListViewItem);
                }

                listViewMergeList.Columns[columnIndex].ImageKey = AppSettings.Default.SortDescendingImageKey;
            }
         
            m_sortAscending[columnIndex] = !m_sortAscending[columnIndex];

            SyncUI();
        }

        /// <summary>
        /// Positions the two-pixel bar at m_insertionIndex; the bar sits at the top of the target
        /// row, or just below a row when the drop lands after it.
        /// </summary>
        private void updateInsertionMark(int insertIndex)
        {
            if (listViewMergeList.Items.Count == 0)
                return;

            if (m_insertBefore)
            {
                // For outside files, the row count means after the last row, so the bar is drawn
                // below the last row.
                if (m_insertionIndex == listViewMergeList.Items.Count) 
                {
                    pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4,
                                                                listViewMergeList.Items[m_insertionIndex - 1].Bounds.Location.Y + listViewMergeList.Items[0].Bounds.Height + 8);
                }
                else
                {
                    pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4,
                                                                    listViewMergeList.Items[m_insertionIndex].Bounds.Location.Y + 8);
                }
            }
            
            else
            { 
                // Inside the list, hovering over a selected row hides the bar, since dropping
                // there moves nothing.
                if (listViewMergeList.Items[m_insertionIndex].Selected) 
                {
                    pictureBoxInsertionMark.Visible = false;
                    return;
                }
                else 
                {
                    // Dragging upward, when the first selected row is below the target, draws the
                    // bar above the target; dragging downward draws it below.
                    if (listViewMergeList.SelectedItems[0].Index > m_insertionIndex) 
                    {
                        pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4,
                                                                        listViewMergeList.Items[m_insertionIndex].Bounds.Location.Y + 8);
                    }
                    else 
                    {
                        pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4,
                                                                        listViewMergeList.Items[m_insertionIndex].Bounds.Location.Y + listViewMergeList.Items[0].Bounds.Height + 8);
                    }
                }
            }
            pictureBoxInsertionMark.Visible = true;
        }

        /// <summary>
        /// Recomputes enabled state and captions from the current selection; with nothing selected,
        /// every button and the matching menu items are disabled.
        /// </summary>
        private void SyncUI()
        {
            if (listViewMergeList.SelectedItems.Count == 0)
            {
                buttonAssociateStylesheet.Enabled = buttonRemoveStylesheet.Enabled = buttonMoveUp.Enabled = buttonMoveDown.Enabled
                    = buttonRemove.Enabled = menuItemMoveUp.Enabled = menuItemMoveDown.Enabled = menuItemRemove.Enabled = false;
                return;
            }

            buttonAssociateStylesheet.Enabled = menuItemRemove.Enabled = buttonRemove.Enabled = true;

            // For one row, a non-empty stylesheet column switches the caption to Change and
            // enables removal.
            if (listViewMergeList.SelectedItems.Count == 1)
            {
                if (listViewMergeList.SelectedItems[0].SubItems[listViewMergeList.Columns.Count - 1].Text != String.Empty)
                {
                    buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Change stylesheet...";
                    buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = true;
                }
                else
                {
                    buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Associate stylesheet...";
                    buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = false;
                }
            }
            else
            {
                // With several rows selected, removal stays enabled whether or not any of them has
                // a stylesheet.
                buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = true;
                buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Associate stylesheet...";
            }

            // Move up is offered only when the first selected row is not at the top, and move down
            // only when the last selected row is not at the bottom.
            bool canMoveUp = listViewMergeList.SelectedItems[0].Index != 0;
            buttonMoveUp.Enabled = canMoveUp;
            menuItemMoveUp.Enabled = canMoveUp;

            bool canMoveDown = listViewMergeList.SelectedItems[listViewMergeList.SelectedItems.Count - 1].Index != listViewMergeList.Items.Count - 1;
            buttonMoveDown.Enabled = canMoveDown;
            menuItemMoveDown.Enabled = canMoveDown;
        }
        
        /// <summary>
        /// Creates the image list and adds the sort-arrow bitmaps under the keys SortByColumn
        /// assigns to column headers; file icons are added later by AddFileItem.
        /// </summary>
        private void InitComponents()
        {
            imageList = new ImageList();
            imageList.Images.Add(AppSettings.Default.SortAscendingImageKey, ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sort_up_16_10.png"));
            imageList.Images.Add(AppSettings.Default.SortDescendingImageKey, ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sort_down_16_10.png"));
            listViewMergeList.SmallImageList = imageList;       
        }

        /// <summary>
        /// Context menu items reuse the button handlers, so menu and buttons behave identically;
        /// list and drag handlers are also attached here.
        /// </summary>
        private void InitEvents()
        {
            menuItemMoveUp.Click += new System.EventHandler(buttonMoveUp_Click);
            menuItemMoveDown.Click += new System.EventHandler(buttonMoveDown_Click);
            menuItemRemove.Click += new System.EventHandler(buttonRemove_Click);
            menuItemAssociateStylesheet.Click += new System.EventHandler(buttonAddStylesheet_Click);
            menuItemRemoveStylesheet.Click += new System.EventHandler(buttonRemoveStylesheet_Click);
            menuItemChangeDocumentFormat.DropDownOpened += new System.EventHandler(menuItemChangeDocumentFormat_DropDownOpened);
            
            listViewMergeList.SelectedIndexChanged += new System.EventHandler(listViewMergeList_SelectedIndexChanged);
            listViewMergeList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(listViewMergeList_ColumnClick);
            listViewMergeList.KeyDown += new System.Windows.Forms.KeyEventHandler(listViewMergeList_KeyDown);
            listViewMergeList.DragDrop += new System.Windows.Forms.DragEventHandler(listView_DragDrop);
            listViewMergeList.DragEnter += new System.Windows.Forms.DragEventHandler(listView_DragEnter);
            listViewMergeList.DragLeave += new System.EventHandler(listView_DragLeave);
            listViewMergeList.DragOver += new System.Windows.Forms.DragEventHandler(listView_DragOver);
            listViewMergeList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(listViewMergeList_ItemDrag);
        }

        /// <summary>
        /// Adds one drop-down item per known format, skipping Unknown, and records each in
        /// docFormatMap under its display name.
        /// </summary>
        private void InitDocumentFormatMenu()
        {
            List<LegacyFormat> formats = FileFilters.GetFormats();
            ToolStripMenuItem formatMenuItem;
            foreach (LegacyFormat format in formats)
            {
                if (format != LegacyFormat.Unknown)
                {
                    formatMenuItem = new ToolStripMenuItem(FileFilters.GetFormatName(format));
                    formatMenuItem.Click += new System.EventHandler(menuItemChangeDocumentFormatDropDownConvert_Clicked);
                    docFormatMap[formatMenuItem.Text] = formatMenuItem;
                    menuItemChangeDocumentFormat.DropDownItems.Add(formatMenuItem);
                }
            }
        }
        
        /// <summary>
        /// Replaces the format text of every selected row with the clicked entry's name and checks
        /// that entry; only the text changes, and Entries reads it back through
        /// GetInputFormatByName.
        /// </summary>
        private void menuItemChangeDocumentFormatDropDownConvert_Clicked(object sender, System.EventArgs e)
        {
            ClearColumnSortImages();
            ClearDocumentFormatMenuChecks();

            ToolStripMenuItem menuItemCollection = sender as System.Windows.Forms.ToolStripMenuItem;
            menuItemCollection.Checked = true;

            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                item.SubItems[1].Text = menuItemCollection.Text;
            }
        }

        /// <summary>
        /// Checks the entry matching the row's current format only when exactly one row is
        /// selected; otherwise all entries stay unchecked.
        /// </summary>
        private void menuItemChangeDocumentFormat_DropDownOpened(object sender, System.EventArgs e)
        {
            ClearDocumentFormatMenuChecks();
            if (listViewMergeList.SelectedItems.Count != 1)
            {
                ClearDocumentFormatMenuChecks();
                return;
            }

            if (docFormatMap.ContainsKey(listViewMergeList.SelectedItems[0].SubItems[1].Text))
            {
                docFormatMap[listViewMergeList.SelectedItems[0].SubItems[1].Text].Checked = true;
            }
        }

        private void ClearDocumentFormatMenuChecks()
        {
            foreach (ToolStripMenuItem item in menuItemChangeDocumentFormat.DropDownItems)
            {
                if (item.Checked)
                {
                    item.Checked = false;
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects every row, and Delete acts like the Remove button, including its handling
        /// of an empty selection.
        /// </summary>
        void listViewMergeList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                foreach (ListViewItem item in listViewMergeList.Items)
                {
                    item.Selected = true;
                }
            }
            else if (e.KeyCode == Keys.Delete)
            {
                this.buttonRemove_Click(sender, e);
            }
        }

        /// <summary>
        /// Right-click opens the context menu at the mouse position.
        /// </summary>
        private void listViewMergeList_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                cmsMergeListControl.Show(this, e.X, e.Y);
            }
        }

        /// <summary>
        /// Starts an internal move drag whose data is the selected-items collection, the type that
        /// DragEnter looks for.
        /// </summary>
        private void listViewMergeList_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            listViewMergeList.DoDragDrop(listViewMergeList.SelectedItems, System.Windows.Forms.DragDropEffects.Move);
        }
        
        /// <summary>
        /// Runs only when DragEnter accepted the drag as a move; it updates the target index and
        /// the insertion bar, then scrolls the list when the pointer is near an edge.
        /// </summary>
        private void listView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Effect != DragDropEffects.Move)
                return;

            Point clientMousePos = listViewMergeList.PointToClient(new Point(e.X, e.Y));
            ListViewItem dragToItem = listViewMergeList.GetItemAt(clientMousePos.X, clientMousePos.Y);

            if (dragToItem != null)
            {
                // Only the last row is split. For files from outside the list, a drop in its lower
                // third means append after it (index Count), and anywhere else means insert before it.
                if (dragToItem.Index == listViewMergeList.Items.Count - 1)
                {
                    if (m_insertBefore && clientMousePos.Y > dragToItem.Bounds.Height * 2 / 3 + dragToItem.Bounds.Top)
                    {
                        m_insertionIndex = listViewMergeList.Items.Count;

                    }
                    else
                    {
                        m_insertionIndex = dragToItem.Index;                        
                    }

                }
                else
                {
                    m_insertionIndex = dragToItem.Index;
                }
            }
            else
            {
                // Outside files dropped below all rows go to the end; for an internal drag over
                // empty space the previous target index is kept.
                if (m_insertBefore) 
                {
                    m_insertionIndex = listViewMergeList.Items.Count;
                }              
            }

            updateInsertionMark(m_insertionIndex);

            if (listViewMergeList.Items.Count == 0)
                return;

            Rectangle r;
            r = listViewMergeList.ClientRectangle;
            // Within one row height of the bottom edge, the list scrolls down one row per DragOver
            // call while rows remain below.
            if (r.Bottom - clientMousePos.Y < listViewMergeList.Items[0].Bounds.Height) 
            {
                if (listViewMergeList.TopItem.Index < listViewMergeList.Items.Count - 1)
                    listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index + 1];
                return;
            }
            // Within two row heights of the top edge, it scrolls up one row unless the first row
            // is already at the top.
            if (clientMousePos.Y - listViewMergeList.ClientRectangle.Top  < listViewMergeList.Items[0].Bounds.Height * 2
                && listViewMergeList.TopItem.Index != 0) 
            {
                listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index - 1];
            }  
        }

        /// <summary>
        /// Need to rearrange the selected items in the right order
        /// </summary>
        private void listView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // A file list in the data means files dragged from outside; otherwise the drop is a
            // reorder of the selected rows.
            object draggedObjects = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);

            if (listViewMergeList.SelectedItems.Count == 0 && draggedObjects == null)
                return;

            if (draggedObjects != null)
            {
                // foreign drag operation e.g. Windows Explorer
                m_insertBefore = false;
                string[] arFiles = draggedObjects as string[];
                
                foreach (string filename in arFiles)
                {
                    // filter out the unknown file types
                    if(FileFilters.ParseFormat(filename) != LegacyFormat.Unknown)
                    {
                        // Each accepted file is inserted at the current target index through the
                        // same checks as other additions, and raises ListChanged.
                        AddFileItem(filename, m_insertionIndex);                  
                    }              
                }

                ClearColumnSortImages();
            }
            else if (listViewMergeList.SelectedItems != null)
            {
                // internal drag operation        
                ListViewItem[] selectedItems = new System.Windows.Forms.ListViewItem[listViewMergeList.SelectedItems.Count];
                
                for (int i = 0; i < listViewMergeList.SelectedItems.Count; i++)
                {
                    selectedItems[i] = listViewMergeList.SelectedItems[i];
                }

                for (int dragItemIterator = 0; dragItemIterator < selectedItems.Length; dragItemIterator++)
                {
                    // create a copy of the dragged item and then delete the original item
                    ListViewItem itemOrig = selectedItems[dragItemIterator];
                    int insertIndex = m_insertionIndex;

                    // check to see if user is not trying to drag item before itself
                    if (insertIndex == itemOrig.Index)
                        return;
                    else if (itemOrig.Index < insertIndex)
                        insertIndex++;
                    else
                        insertIndex = m_insertionIndex + dragItemIterator;

                    // A clone is inserted because a ListView item cannot be in the list twice, so
                    // the original is removed only after its copy is placed.
                    ListViewItem droppedItem = (ListViewItem)itemOrig.Clone();
                    listViewMergeList.Items.Insert(insertIndex, droppedItem);
                    listViewMergeList.Items.Remove(itemOrig);
                    // Keeps the moved rows selected so they can be dragged or moved again at once.
                    droppedItem.Selected = true;

                    // remove images used for sorting
                    foreach (ColumnHeader h in listViewMergeList.Columns)
                    {
                        h.ImageKey = null;
                    } 
                }
            }

            pictureBoxInsertionMark.Visible = false;
        }

        /// <summary>
        /// Hides the bar and forgets the outside-drag mode when the pointer leaves the list without
        /// dropping.
        /// </summary>
        private void listView_DragLeave(object sender, System.EventArgs e)
        {
            pictureBoxInsertionMark.Visible = false;
            m_insertBefore = false;
        }

        /// <summary>
        /// Picks the drag effect: Move for a file list with at least one known format, which also
        /// sets the outside-drag mode, Move for the list's own selected-items collection, and None
        /// otherwise, which makes DragOver ignore the drag.
        /// </summary>
        private void listView_DragEnter(object sender, DragEventArgs e)
        {
            object draggedObject = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
            
            if (draggedObject != null)
            {
                // foreign object dragged into list
                string[] arFiles = draggedObject as string[];
                foreach (string filename in arFiles)
                {
                    // check for the known filetypes
                    if (FileFilters.ParseFormat(filename) != LegacyFormat.Unknown)
                    {
                        e.Effect = DragDropEffects.Move;
                        m_insertBefore = true;
                        return;
                    }
                }
            }

            // internal drag and drop
            int count = e.Data.GetFormats().Length;
            for (int i = 0; i < count; i++)
            {
                // Recognises the data format named after the selected-items collection type that
                // listViewMergeList_ItemDrag passes to DoDragDrop.
                if (e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
                {
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            }

            e.Effect = DragDropEffects.None;
        }

        #endregion Event Handling

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container, which owns the context menu, before the base control
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: the list fills the top, the button panel docks at the bottom,
        /// and the insertion bar starts hidden; button clicks and the list's MouseClick are wired
        /// here, other handlers in InitEvents.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeListControl));
            this.pictureBoxInsertionMark = new System.Windows.Forms.PictureBox();
            this.listViewMergeList = new System.Windows.Forms.ListView();
            this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDocumentFormat = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileSize = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStylesheet = new System.Windows.Forms.ColumnHeader();
            this.panelMergeListOperations = new System.Windows.Forms.Panel();
            this.buttonRemoveStylesheet = new Ui.Controls.BrowseButton();
            this.buttonAssociateStylesheet = new Ui.Controls.BrowseButton();
            this.buttonRemove = new Ui.Controls.BrowseButton();
            this.buttonMoveDown = new Ui.Controls.BrowseButton();
            this.buttonMoveUp = new Ui.Controls.BrowseButton();
            this.cmsMergeListControl = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAssociateStylesheet = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveStylesheet = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemChangeDocumentFormat = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInsertionMark)).BeginInit();
            this.panelMergeListOperations.SuspendLayout();
            this.cmsMergeListControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxInsertionMark
            // 
            this.pictureBoxInsertionMark.BackColor = System.Drawing.Color.DimGray;
            this.pictureBoxInsertionMark.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBoxInsertionMark.InitialImage = null;
            this.pictureBoxInsertionMark.Location = new System.Drawing.Point(7, 55);
            this.pictureBoxInsertionMark.Name = "pictureBoxInsertionMark";
            this.pictureBoxInsertionMark.Size = new System.Drawing.Size(30, 2);
            this.pictureBoxInsertionMark.TabIndex = 6;
            this.pictureBoxInsertionMark.TabStop = false;
            this.pictureBoxInsertionMark.Visible = false;
            // 
            // listViewMergeList
            // 
            this.listViewMergeList.AllowDrop = true;
            this.listViewMergeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewMergeList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewMergeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFileName,
            this.columnHeaderDocumentFormat,
            this.columnHeaderFileSize,
            this.columnHeaderStylesheet});
            this.listViewMergeList.FullRowSelect = true;
            this.listViewMergeList.Location = new System.Drawing.Point(10, 10);
            this.listViewMergeList.Margin = new System.Windows.Forms.Padding(10, 10, 10, 3);
            this.listViewMergeList.Name = "listViewMergeList";
            this.listViewMergeList.Size = new System.Drawing.Size(721, 220);
            this.listViewMergeList.TabIndex = 5;
            this.listViewMergeList.UseCompatibleStateImageBehavior = false;
            this.listViewMergeList.View = System.Windows.Forms.View.Details;
            this.listViewMergeList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listViewMergeList_MouseClick);
            // 
            // columnHeaderFileName
            // 
            this.columnHeaderFileName.Text = "File Name";
            this.columnHeaderFileName.Width = 315;
            // 
            // columnHeaderDocumentFormat
            // 
            this.columnHeaderDocumentFormat.Text = "Document Format";
            this.columnHeaderDocumentFormat.Width = 116;
            // 
            // columnHeaderFileSize
            // 
            this.columnHeaderFileSize.Text = "File Size";
            this.columnHeaderFileSize.Width = 99;
            // 
            // columnHeaderStylesheet
            // 
            this.columnHeaderStylesheet.Text = "Stylesheet";
            this.columnHeaderStylesheet.Width = 194;
            // 
            // panelMergeListOperations
            // 
            this.panelMergeListOperations.Controls.Add(this.buttonRemoveStylesheet);
            this.panelMergeListOperations.Controls.Add(this.buttonAssociateStylesheet);
            this.panelMergeListOperations.Controls.Add(this.buttonRemove);
            this.panelMergeListOperations.Controls.Add(this.buttonMoveDown);
            this.panelMergeListOperations.Controls.Add(this.buttonMoveUp);
            this.panelMergeListOperations.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelMergeListOperations.Location = new System.Drawing.Point(0, 230);
            this.panelMergeListOperations.Name = "panelMergeListOperations";
            this.panelMergeListOperations.Size = new System.Drawing.Size(741, 38);
            this.panelMergeListOperations.TabIndex = 4;
            // 
            // buttonRemoveStylesheet
            // 
            this.buttonRemoveStylesheet.BackColor = System.Drawing.SystemColors.Info;
            this.buttonRemoveStylesheet.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sheetremove_24.png");
            this.buttonRemoveStylesheet.Location = new System.Drawing.Point(415, 0);
            this.buttonRemoveStylesheet.Name = "buttonRemoveStylesheet";
            this.buttonRemoveStylesheet.Size = new System.Drawing.Size(143, 37);
            this.buttonRemoveStylesheet.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonRemoveStylesheet.TabIndex = 4;
            this.buttonRemoveStylesheet.Text = "Remove stylesheet";
            this.buttonRemoveStylesheet.Click += new System.EventHandler(this.buttonRemoveStylesheet_Click);
            // 
            // buttonAssociateStylesheet
            // 
            this.buttonAssociateStylesheet.BackColor = System.Drawing.SystemColors.Info;
            this.buttonAssociateStylesheet.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sheetadd_24.png");
            this.buttonAssociateStylesheet.Location = new System.Drawing.Point(266, 0);
            this.buttonAssociateStylesheet.Name = "buttonAssociateStylesheet";
            this.buttonAssociateStylesheet.Size = new System.Drawing.Size(143, 37);
            this.buttonAssociateStylesheet.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonAssociateStylesheet.TabIndex = 4;
            this.buttonAssociateStylesheet.Text = "Associate stylesheet...";
            this.buttonAssociateStylesheet.Click += new System.EventHandler(this.buttonAddStylesheet_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.BackColor = System.Drawing.SystemColors.Info;
            this.buttonRemove.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.minus_16.png");
            this.buttonRemove.Location = new System.Drawing.Point(178, 0);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(81, 37);
            this.buttonRemove.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonRemove.TabIndex = 4;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.BackColor = System.Drawing.SystemColors.Info;
            this.buttonMoveDown.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.down_16.png");
            this.buttonMoveDown.Location = new System.Drawing.Point(92, 0);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(81, 37);
            this.buttonMoveDown.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonMoveDown.TabIndex = 4;
            this.buttonMoveDown.Text = "Move down";
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.BackColor = System.Drawing.SystemColors.Info;
            this.buttonMoveUp.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.up_16.png");
            this.buttonMoveUp.Location = new System.Drawing.Point(0, 0);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(81, 37);
            this.buttonMoveUp.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonMoveUp.TabIndex = 4;
            this.buttonMoveUp.Text = "Move up";
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // cmsMergeListControl
            // 
            this.cmsMergeListControl.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemMoveUp,
            this.menuItemMoveDown,
            this.toolStripSeparator3,
            this.menuItemRemove,
            this.toolStripSeparator1,
            this.menuItemAssociateStylesheet,
            this.menuItemRemoveStylesheet,
            this.toolStripSeparator2,
            this.menuItemChangeDocumentFormat});
            this.cmsMergeListControl.Name = "cmsMergeListControl";
            this.cmsMergeListControl.Size = new System.Drawing.Size(208, 154);
            // 
            // menuItemMoveUp
            // 
            this.menuItemMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("menuItemMoveUp.Image")));
            this.menuItemMoveUp.Name = "menuItemMoveUp";
            this.menuItemMoveUp.Size = new System.Drawing.Size(207, 22);
            this.menuItemMoveUp.Text = "Move Up";
            // 
            // menuItemMoveDown
            // 
            this.menuItemMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("menuItemMoveDown.Image")));
            this.menuItemMoveDown.Name = "menuItemMoveDown";
            this.menuItemMoveDown.Size = new System.Drawing.Size(207, 22);
            this.menuItemMoveDown.Text = "Move Down";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(204, 6);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRemove.Image")));
            this.menuItemRemove.Name = "menuItemRemove";
            this.menuItemRemove.Size = new System.Drawing.Size(207, 22);
            this.menuItemRemove.Text = "Remove";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(204, 6);
            // 
            // menuItemAssociateStylesheet
            // 
            this.menuItemAssociateStylesheet.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sheetadd_16.png");
            this.menuItemAssociateStylesheet.Name = "menuItemAssociateStylesheet";
            this.menuItemAssociateStylesheet.Size = new System.Drawing.Size(207, 22);
            this.menuItemAssociateStylesheet.Text = "Associate Stylesheet...";
            // 
            // menuItemRemoveStylesheet
            // 
            this.menuItemRemoveStylesheet.Image = ImageLoader.LoadBitmap("Dalronia.Xml2PDF.Workstation.Resources.sheetremove_16.png");
            this.menuItemRemoveStylesheet.Name = "menuItemRemoveStylesheet";
            this.menuItemRemoveStylesheet.Size = new System.Drawing.Size(207, 22);
            this.menuItemRemoveStylesheet.Text = "Remove Stylesheet";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(204, 6);
            // 
            // menuItemChangeDocumentFormat
            // 
            this.menuItemChangeDocumentFormat.Name = "menuItemChangeDocumentFormat";
            this.menuItemChangeDocumentFormat.Size = new System.Drawing.Size(207, 22);
            this.menuItemChangeDocumentFormat.Text = "Change document format";
            // 
            // MergeListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.Controls.Add(this.pictureBoxInsertionMark);
            this.Controls.Add(this.listViewMergeList);
            this.Controls.Add(this.panelMergeListOperations);
            this.Name = "MergeList";
            this.Size = new System.Drawing.Size(741, 268);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInsertionMark)).EndInit();
            this.panelMergeListOperations.ResumeLayout(false);
            this.cmsMergeListControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
