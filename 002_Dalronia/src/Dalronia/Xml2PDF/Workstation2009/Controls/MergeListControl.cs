/*
 * Keeps an ordered list of files for a merge job in a four-column ListView (name, document format,
 * size, stylesheet) and turns its rows into ConversionJob job items through Entries. Files come in
 * from file and folder dialogs or by dropping them from outside the list. Rows are reordered with
 * the move buttons, by clicking a column header to sort, or by dragging inside the list. The drag
 * handlers share destinationIndex and insertBefore: DragEnter picks the mode, DragOver computes
 * the target and moves the insertion-mark picture box, and DragDrop acts on both. After most
 * changes, UserInterfaceOptimizationsPostOperations resets which buttons and menu items are
 * enabled and what they say.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Dalronia.Xml2PDF.Workstation2009.Utils;
using Dalronia.Xml2PDF.Workstation2009.Controls;
using Dalronia.Publisher;
using Dalronia.UI.Controls;
using App.Ui.Controls;
using App.Ui.Styling;

namespace Dalronia.Xml2PDF.Workstation2009.Controls {
    /// <summary>
    /// Represents Merge List - a grid-based files selection and ordering tool.
    /// </summary>
    internal class MergeListControl : UserControl {
        /// <summary>
        /// Represents CompareTo method of MergeListItemWrapper type.
        /// </summary>
        private class MergeListComparer : IComparer {
            /// <summary>
            /// Adapts the wrapper's CompareTo to IComparer so ArrayList.Sort in SortList can use
            /// it; anything that is not a MergeListItemWrapper causes an ArgumentException.
            /// </summary>
            public int Compare(object x, object y) {
                MergeListItemWrapper wrapper1 = x as MergeListItemWrapper;
                MergeListItemWrapper wrapper2 = y as MergeListItemWrapper;
                if (wrapper1 == null || wrapper2 == null)
                    throw new ArgumentException("Both comparable objects must be of MergeListViewItemWrapper type");
                return wrapper1.CompareTo(wrapper2);
            }
        }
        /// <summary>
        /// Provides comparison functionality based on sorting requirements of MergeList.
        /// </summary>
        private class MergeListItemWrapper : IComparable {
            /// <summary>
            /// The row being compared; a wrapper only holds a reference to it and never changes it.
            /// </summary>
            private ListViewItem listViewItem;
            /// <summary>
            /// The column the sort key is read from; 0 to 3 in the column order set up by
            /// InitializeComponent.
            /// </summary>
            private int columnIndex;
            public ListViewItem ListViewItem {
                get { return this.listViewItem; }
            }
            public MergeListItemWrapper(ListViewItem listViewItem, int columnIndex) {
                this.listViewItem = listViewItem;
                this.columnIndex = columnIndex;
            }
            /// <summary>
            /// Returns a new wrapper that holds the same ListViewItem reference, so sorting the
            /// clones still moves the real rows.
            /// </summary>
            public MergeListItemWrapper Clone() {
                MergeListItemWrapper clone = new MergeListItemWrapper(
                    this.listViewItem,
                    this.columnIndex);
                return clone;
            }
            public int CompareTo(object obj) {
                MergeListItemWrapper comparable = obj as MergeListItemWrapper;
                int comparableCellIndex = this.columnIndex;
                // Column 2 is the size column: its Tag holds the raw byte count (a double), so
                // sorting is numeric. For example, 900 B sorts before 1.5 KB, whereas comparing
                // the text would not give that order.
                if (comparableCellIndex == 2)
                    return Decimal.Compare(
                            Decimal.Parse(this.listViewItem.SubItems[2].Tag.ToString()),
                            Decimal.Parse(comparable.listViewItem.SubItems[2].Tag.ToString()));
                else {
                    // Every other column compares the visible text with the current culture, and
                    // case counts because ignoreCase is false.
                    return StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, false).Compare(
                        this.listViewItem.SubItems[this.columnIndex].Text,
                        comparable.listViewItem.SubItems[this.columnIndex].Text);
                }
            }
        }

        public delegate void MergeListChangedHandler();
        /// <summary>
        /// Raised after AddFileToMergeList inserts a row and after menuItemRemove_Click removes
        /// rows.
        /// </summary>
        public event MergeListChangedHandler ListChanged;

        /// <summary>
        /// True while files dragged in from outside are over the list; set by DragEnter, cleared by
        /// DragDrop and DragLeave. It decides whether a drop below the last row may target Count.
        /// </summary>
        private bool insertBefore = false;
        private ImageList imageList;
        /// <summary>
        /// Drop target row index computed by DragOver; -1 until the first drag hits a row.
        /// </summary>
        private int destinationIndex = -1;
        /// <summary>
        /// Next sort direction for each of the four columns, where true means ascending; SortList
        /// flips the entry after each sort, so the first click on a column sorts ascending.
        /// </summary>
        private bool[] sorted = new bool[] { true, true, true, true };
        /// <summary>
        /// Maps a format name to its context menu item, so that DropDownOpened can check the item
        /// whose text matches the selected row's format cell.
        /// </summary>
        private Dictionary<string, ToolStripMenuItem> formatMenuItemDictionary = new Dictionary<string, ToolStripMenuItem>();

        public MergeListControl() {
            // InitializeComponent must run first because every later step uses the controls it
            // creates. FillImageList must come before any file is added, because file icons go
            // into that image list.
            InitializeComponent();
            FillImageList();
            AttachEventHandlers();
            PopulateContextMenuPublishersList();
            // Disables the selection-dependent buttons, since the list starts out empty.
            UserInterfaceOptimizationsPostOperations();
        }

        private void MoveIndex(int index, bool moveUp) {
            // Rejects moves that would leave the list. For example, with 5 rows, moving up needs
            // an index from 1 to 4 and moving down needs an index from 0 to 3.
            if ((moveUp && index < 1) ||
                (moveUp && index > listViewMergeList.Items.Count - 1) ||
                (!moveUp && index < 0) ||
                (!moveUp && index > listViewMergeList.Items.Count - 2)
                ) return;
            int dir = moveUp ? -1 : 1;
            ListViewItem current = listViewMergeList.Items[index];
            // For a move up this is the row above; for a move down it is the row below.
            ListViewItem upper = listViewMergeList.Items[index + dir];
            upper.Remove();
            // Taking out the neighbour and putting it back at index swaps the two rows. Example:
            // move up at index 3 takes out row 2, which shifts row 3 down to 2, then inserts the
            // old row 2 at 3.
            listViewMergeList.Items.Insert(index, upper);
        }

        private void AddFileToMergeList(string filePath, int insertionIndex) {
            // Valid positions run from 0 to Count, where Count means append. The initial
            // destinationIndex of -1 is rejected here, as are unsupported files.
            if (insertionIndex < 0 || insertionIndex > listViewMergeList.Items.Count) return;
            //Check if this file is supported by the application
            if (DocumentFormats.GetSupportedDocumentTypeFromFile(filePath) == DocumentFormat.Invalid) return;
            ListViewItem fileListViewItem = new ListViewItem();
            ListViewItem.ListViewSubItem formatSubItem = new ListViewItem.ListViewSubItem();
            ListViewItem.ListViewSubItem sizeSubItem = new ListViewItem.ListViewSubItem();
            ListViewItem.ListViewSubItem stylesheetSubItem = new ListViewItem.ListViewSubItem();
            stylesheetSubItem.Text = "";
            double fileSize; string mag = " B";
            fileListViewItem.Text = new FileInfo(filePath).Name;
            // The full path lives in Tag; Entries reads it back as the job's input file.
            fileListViewItem.Tag = filePath;
            // Icons are keyed by full path in the same image list that holds the sort arrows, and
            // the row's ImageKey uses that path.
            imageList.Images.Add(filePath, FileIconHelper.GetIconFromFile(filePath, FileIconHelper.Size.Small) as Icon);
            fileListViewItem.ImageKey = filePath;

            fileSize = new FileInfo(filePath).Length;
            // The unscaled byte count is kept in Tag for numeric sorting before the value is
            // reduced for display.
            sizeSubItem.Tag = fileSize;
            
            // Divides by 1024 at most twice. For example, 2,621,440 bytes gives 2560 KB and then
            // "2.5 MB", and 1536 bytes gives "1.5 KB".
            if (fileSize >= 1024) { fileSize = fileSize / 1024; mag = " KB"; }
            if (fileSize >= 1024) { fileSize = fileSize / 1024; mag = " MB"; }
            sizeSubItem.Text = fileSize.ToString("#.##") + mag;

            // Sub-items are added in column order: index 1 is the format, 2 the size and 3 the
            // stylesheet (Columns.Count - 1). Other code relies on these indices.
            formatSubItem.Text = APEngine.ExternalFormatFromInternal(APEngine.GetDocumentType(filePath));
            fileListViewItem.SubItems.Add(formatSubItem);
            fileListViewItem.SubItems.Add(sizeSubItem);
            fileListViewItem.SubItems.Add(stylesheetSubItem);
            listViewMergeList.Items.Insert(insertionIndex, fileListViewItem);

            if (this.ListChanged != null) this.ListChanged();
        }
        private void AddFileToMergeList(string filePath) {
            // Appends at the end, then stores the added file's path in the settings.
            AddFileToMergeList(filePath, listViewMergeList.Items.Count);
            AppSettings.LastMergeAddFileDirectory = filePath;
        }
        private void AddDirectoryToMergeList(string path, bool processRecursive) {
            string[] directories, files;
            // If either listing fails, a message box names the directory and that folder is
            // skipped. Files already added from other folders stay in the list.
            try {
                directories = Directory.GetDirectories(path);
                files = Directory.GetFiles(path);
            } catch {
                MessageBox.Show("Cannot process directory: " + path);
                return;
            }

            foreach (string arc_path in files) {
                DocumentFormats.ResolveSupportedFile(arc_path, DocumentFormats.PathCheckMode.ResolveOnlyEPUBFiles);
                // Unsupported files are filtered out inside AddFileToMergeList, so every file is
                // passed along here.
                AddFileToMergeList(arc_path);
            }
            // Goes depth first: a folder's own files are added before its subfolders are walked,
            // and the list order follows that.
            if (processRecursive) {
                foreach (string dir_path in directories) {
                    AddDirectoryToMergeList(dir_path, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from sorted wrappers, in ascending or reverse order depending on
        /// sorted[columnIndex], and puts the matching arrow image on the clicked column header.
        /// </summary>
        private void SortList(int columnIndex) {
            ArrayList sortableCollection = new ArrayList();
            
            foreach (ListViewItem item in listViewMergeList.Items) {
                MergeListItemWrapper matchingItemWrapper = new MergeListItemWrapper(item, columnIndex);
                sortableCollection.Add(matchingItemWrapper.Clone());
            }
            // ArrayList.Sort is not stable, so rows with equal keys can come out in any order.
            sortableCollection.Sort(new MergeListComparer());

            listViewMergeList.Items.Clear();
            if (this.sorted[columnIndex]) {
                foreach (MergeListItemWrapper wrapper in sortableCollection) {
                    listViewMergeList.Items.Add(wrapper.ListViewItem);
                }
                listViewMergeList.Columns[columnIndex].ImageKey = Dalronia.Xml2PDF.Workstation2009.Properties.Settings.Default.SortAscendingImageKey;
            } else {
                // For a descending sort, the ascending result is read back to front instead of
                // being sorted again.
                for (int i = sortableCollection.Count - 1; i > -1; i--) {
                    listViewMergeList.Items.Add((sortableCollection[i] as MergeListItemWrapper).ListViewItem);
                }
                listViewMergeList.Columns[columnIndex].ImageKey = Dalronia.Xml2PDF.Workstation2009.Properties.Settings.Default.SortDescendingImageKey;
            }

            sorted[columnIndex] = !sorted[columnIndex];

            // Refreshes the buttons, because the selected rows may now be first or last.
            UserInterfaceOptimizationsPostOperations();
        }

        /// <summary>
        /// The parameter is not read; the field this.destinationIndex decides the position. Every
        /// position uses the first row's X plus 4 and a fixed vertical offset of 8.
        /// </summary>
        private void PositionInsertionMark(int destinationIndex) {
 
            //Position the insertion mark.
            if (listViewMergeList.Items.Count == 0) return;
            // External file drag: the mark sits at the top edge of the target row. When the target
            // is Count, it sits below the last row instead, at the last row's Y plus one row
            // height.
            if (this.insertBefore) {
                if (this.destinationIndex == listViewMergeList.Items.Count) {
                    pictureBoxInsertionMark.Location = new Point(
                            listViewMergeList.Items[0].Bounds.Location.X + 4,
                            listViewMergeList.Items[this.destinationIndex - 1].Bounds.Location.Y +
                                listViewMergeList.Items[0].Bounds.Height + 8);
                } else {
                    pictureBoxInsertionMark.Location = new Point(
                            listViewMergeList.Items[0].Bounds.Location.X + 4,
                            listViewMergeList.Items[this.destinationIndex].Bounds.Location.Y + 8);
                }
            } else {
                // Internal drag: no mark is shown for an invalid index or when the pointer is over
                // one of the rows being dragged.
                if (this.destinationIndex < 0 || this.destinationIndex >= listViewMergeList.Items.Count || listViewMergeList.Items[this.destinationIndex].Selected) {
                    pictureBoxInsertionMark.Visible = false;
                    return;
                }
                // When the dragged rows start below the target, DragDrop puts them above it, so
                // the mark goes on the target's top edge; otherwise it goes on the bottom edge.
                if (listViewMergeList.SelectedItems[0].Index > this.destinationIndex) {
                    pictureBoxInsertionMark.Location = new Point(
                        listViewMergeList.Items[0].Bounds.Location.X + 4,
                        listViewMergeList.Items[this.destinationIndex].Bounds.Location.Y + 8);
                } else {
                    pictureBoxInsertionMark.Location = new Point(
                            listViewMergeList.Items[0].Bounds.Location.X + 4,
                            listViewMergeList.Items[this.destinationIndex].Bounds.Location.Y +
                                listViewMergeList.Items[0].Bounds.Height + 8);
                }
            }

            pictureBoxInsertionMark.Visible = true;
        }

        /// <summary>
        /// Clears the sort arrows. Any manual reorder, add or edit calls this because the list no
        /// longer matches the last sort.
        /// </summary>
        private void RemoveSortingIndicatorsFromColumns() {
            foreach (ColumnHeader column in listViewMergeList.Columns) {
                column.ImageKey = null;
            }
        }

        private void RemoveCheckFromPublishersList() {
            foreach (ToolStripMenuItem item in menuItemChangeDocumentFormat.DropDownItems) {
                if (item.Checked) item.Checked = false;
            }
        }

        /// <summary>
        /// Keeps the buttons and their menu twins in step with the selection. Nothing selected
        /// disables the selection-dependent actions; a single row with a stylesheet gets "Change
        /// stylesheet..."; several rows always allow removing the stylesheet.
        /// </summary>
        private void UserInterfaceOptimizationsPostOperations() {
            //Disable unnecessary buttons and ungrey the ones that are required
            if (listViewMergeList.SelectedItems.Count == 0) {
                buttonAssociateStylesheet.Enabled = buttonRemove.Enabled = buttonMoveDown.Enabled = buttonMoveUp.Enabled = buttonRemoveStylesheet.Enabled = menuItemMoveUp.Enabled = menuItemMoveDown.Enabled = menuItemRemove.Enabled = false;
            } else {
                buttonAssociateStylesheet.Enabled = menuItemRemove.Enabled = buttonRemove.Enabled = true;
                if (listViewMergeList.SelectedItems.Count == 1) {
                    // The last column is the stylesheet column; its text is empty when none is
                    // associated.
                    if (listViewMergeList.SelectedItems[0].SubItems[(listViewMergeList.Columns.Count - 1)].Text != string.Empty) {
                        buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Change stylesheet...";
                        buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = true;
                    } else {
                        buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Associate stylesheet...";
                        buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = false;
                    }
                } else {
                    buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = true;
                    buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Associate stylesheet...";
                }

                // SelectedItems is in list order, so the first selected row decides whether moving
                // up is possible and the last decides moving down. This keeps MoveIndex away from
                // its edges.
                menuItemMoveUp.Enabled = buttonMoveUp.Enabled = (listViewMergeList.SelectedItems[0].Index == 0) ? false : true;

                menuItemMoveDown.Enabled = buttonMoveDown.Enabled = (listViewMergeList.SelectedItems[listViewMergeList.SelectedItems.Count - 1].Index == listViewMergeList.Items.Count - 1) ? false : true;

                
            }
        }

        #region UI Creation Methods
        private void FillImageList() {
            imageList = new ImageList();
            // The sort arrow images go in under the keys from settings, which SortList later sets
            // as column header ImageKeys. Column headers take their images from SmallImageList.
            imageList.Images.Add(Dalronia.Xml2PDF.Workstation2009.Properties.Settings.Default.SortAscendingImageKey, (Image)ResourceLoader.GetImage(@"Dalronia.Xml2PDF.Workstation2009.Resources.sort_up_16_10.png"));
            imageList.Images.Add(Dalronia.Xml2PDF.Workstation2009.Properties.Settings.Default.SortDescendingImageKey, (Image)ResourceLoader.GetImage(@"Dalronia.Xml2PDF.Workstation2009.Resources.sort_down_16_10.png"));

            listViewMergeList.SmallImageList = imageList;
        }
        private void AttachEventHandlers() {
            // Menu item clicks are wired here, while the matching buttons are wired to the same
            // handlers in InitializeComponent.
            menuItemMoveUp.Click += menuItemMoveUp_Click;
            menuItemMoveDown.Click += menuItemMoveDown_Click;
            menuItemRemove.Click += menuItemRemove_Click;
            menuItemAssociateStylesheet.Click += menuItemAssociateStylesheet_Click;
            menuItemRemoveStylesheet.Click += menuItemRemoveStylesheet_Click;
            menuItemChangeDocumentFormat.DropDownOpened += menuItemChangeDocumentFormat_DropDownOpened;
            listViewMergeList.SelectedIndexChanged += listViewMergeList_SelectedIndexChanged;
            listViewMergeList.ColumnClick += listViewMergeList_ColumnClick;
            listViewMergeList.KeyDown += listViewMergeList_KeyDown;
            listViewMergeList.DragDrop += listViewMergeList_DragDrop;
            listViewMergeList.DragEnter += listViewMergeList_DragEnter;
            listViewMergeList.DragLeave += listViewMergeList_DragLeave;
            listViewMergeList.DragOver += listViewMergeList_DragOver;
            listViewMergeList.ItemDrag += listViewMergeList_ItemDrag;
        }
        private void PopulateContextMenuPublishersList() {
            // Adds one menu entry per format, skipping Invalid. Each entry shares
            // menuItemSetPublisher_Click and is recorded by its display text; when two formats
            // have the same name, the dictionary keeps the later one.
            var publishers = DocumentFormats.GetUsedDocumentTypes();

            ToolStripMenuItem item;
            foreach (DocumentFormat publisherID in publishers) {
                if (publisherID == DocumentFormat.Invalid) continue;
                item = new ToolStripMenuItem(DocumentFormats.GetExternalFormatName(publisherID));
                item.Click += menuItemSetPublisher_Click;
                formatMenuItemDictionary[item.Text] = item;
                menuItemChangeDocumentFormat.DropDownItems.Add(item);
            }
        }
        #endregion

        #region Events for Control Subscriptions
        
        private void menuItemMoveUp_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();
            // Selected rows are handled top to bottom, so a block of adjacent selected rows moves
            // up together and keeps its order. Example: rows 2 and 3 become 1 and 2.
            foreach (ListViewItem item in listViewMergeList.SelectedItems) {
                MoveIndex(item.Index, true);
            }
            UserInterfaceOptimizationsPostOperations();
        }
        private void menuItemMoveDown_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();
            List<ListViewItem> itemsToBeMoved = new List<ListViewItem>();
            // Inserting each row at the front reverses the list, so the bottom row moves down
            // first. Otherwise an upper selected row would swap places with the selected row below
            // it.
            foreach (ListViewItem item in listViewMergeList.SelectedItems) {
                itemsToBeMoved.Insert(0, item);
            }
            foreach (ListViewItem item in itemsToBeMoved) {
                MoveIndex(item.Index, false);
            }
            UserInterfaceOptimizationsPostOperations();
        }
        private void menuItemRemove_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();
            if (listViewMergeList.SelectedItems.Count == 0) return;

            // After removal the selection stays at the same position, or moves to the new last row
            // if that position no longer exists. Example: removing rows 3 and 4 from 5 leaves 3
            // rows, so the mark 3 becomes 2.
            int indexMark = listViewMergeList.SelectedItems[0].Index;
            foreach (ListViewItem item in listViewMergeList.SelectedItems) {
                listViewMergeList.Items.Remove(item);
            }
            if (listViewMergeList.Items.Count != 0) {
                if (indexMark == listViewMergeList.Items.Count) indexMark--;
                listViewMergeList.Items[indexMark].Selected = true;
            }
            UserInterfaceOptimizationsPostOperations();

            if (this.ListChanged != null) this.ListChanged();
        }
        private void listViewMergeList_SelectedIndexChanged(object sender, EventArgs e) {
            UserInterfaceOptimizationsPostOperations();
        }

        private void menuItemAssociateStylesheet_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();

            FileDialogs.FileChooserDialog xslFileDialog = FileDialogs.ShowFileChooser(FileDialogs.FileChooserPurpose.AssociateStylesheet);
            if (xslFileDialog.DialogResult != DialogResult.OK) return;

            // Every selected row gets the same stylesheet. The Text shows the full path; Tag holds
            // the path the dialog returned, and Entries reads that Tag.
            foreach (ListViewItem item in listViewMergeList.SelectedItems) {
                item.SubItems[listViewMergeList.Columns.Count - 1].Text = new FileInfo(xslFileDialog.FileName).FullName;
                item.SubItems[listViewMergeList.Columns.Count - 1].Tag = xslFileDialog.FileName;
            }

            // Saves the stylesheet's folder so the next stylesheet dialog can start there.
            AppSettings.LastAssociateStylesheetsDirectory = new FileInfo(xslFileDialog.FileName).Directory.FullName;
            UserInterfaceOptimizationsPostOperations();
        }
        private void menuItemRemoveStylesheet_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();

            foreach (ListViewItem item in listViewMergeList.SelectedItems) {
                // Clearing Tag makes Entries pass a null stylesheet for these rows.
                item.SubItems[listViewMergeList.Columns.Count - 1].Text = string.Empty;
                item.SubItems[listViewMergeList.Columns.Count - 1].Tag = null;
            }
            UserInterfaceOptimizationsPostOperations();
        }

        private void listViewMergeList_ColumnClick(object sender, ColumnClickEventArgs e) {
            RemoveSortingIndicatorsFromColumns();
            // The old arrows are cleared first so that only the clicked column shows one after
            // SortList.
            this.SortList(e.Column);
        }

        private void menuItemSetPublisher_Click(object sender, EventArgs e) {
            RemoveSortingIndicatorsFromColumns();
            RemoveCheckFromPublishersList();
            // Only one format entry is shown as checked at a time, namely the one just clicked.
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            item.Checked = true;

            foreach (ListViewItem udpateItem in listViewMergeList.SelectedItems) {
                // Only the format column text changes. Entries later converts this text back to a
                // format, so it must match the menu item names.
                udpateItem.SubItems[1].Text = item.Text;
            }
        }

        /// <summary>
        /// The check mark is shown only when exactly one row is selected and its format text is one
        /// of the menu items.
        /// </summary>
        private void menuItemChangeDocumentFormat_DropDownOpened(object sender, EventArgs e) {
            RemoveCheckFromPublishersList();
            if (listViewMergeList.SelectedItems.Count != 1) {
                RemoveCheckFromPublishersList();
                return;
            }
            if (formatMenuItemDictionary.ContainsKey(listViewMergeList.SelectedItems[0].SubItems[1].Text)) {
                formatMenuItemDictionary[listViewMergeList.SelectedItems[0].SubItems[1].Text].Checked = true;
            }
        }

        private void listViewMergeList_KeyDown(object sender, KeyEventArgs e) {
            // Ctrl+A selects every row; Delete runs the same code as the Remove button.
            if (e.Control && e.KeyCode == Keys.A) {
                foreach (ListViewItem listViewItem in listViewMergeList.Items) {
                    listViewItem.Selected = true;
                }
            } else if (e.KeyCode == Keys.Delete) {
                menuItemRemove_Click(sender, e);
            }
        }
        private void listViewMergeList_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                // Opens the context menu at the click point on a right click.
                ContextMenuStripMergeListControl.Show(this, e.X, e.Y);
            }
        }
        private void listViewMergeList_ItemDrag(object sender, ItemDragEventArgs e) {
            // The data passed is the SelectedItems collection itself. DragEnter recognises it by
            // that collection's type name as a data format.
            listViewMergeList.DoDragDrop(listViewMergeList.SelectedItems, DragDropEffects.Move);
        }
        private void listViewMergeList_DragOver(object sender, DragEventArgs e) {
            // DragEnter sets Effect to None when neither supported files nor list rows are being
            // dragged, so nothing here runs for them.
            if (e.Effect != DragDropEffects.Move) return;

            
            Point localPoint = listViewMergeList.PointToClient(new Point(e.X, e.Y));
            ListViewItem overloadedItem = listViewMergeList.GetItemAt(localPoint.X, localPoint.Y);
            if (overloadedItem != null) {
                // Only the last row has a lower band. For files from outside the list, a pointer in
                // the bottom third of that row targets Count, which means appending after the last item.
                if (overloadedItem.Index == listViewMergeList.Items.Count - 1) {
                    // Integer arithmetic: a row with top 100 and height 18 gives a threshold of
                    // 100 + 12 = 112. A pointer at Y 113 over the last row targets Count, which
                    // means append.
                    if (insertBefore && localPoint.Y > overloadedItem.Bounds.Height * 2 / 3 + overloadedItem.Bounds.Top) {
                        destinationIndex = listViewMergeList.Items.Count;
                    } else destinationIndex = overloadedItem.Index;
                } else {
                    destinationIndex = overloadedItem.Index;
                }
            } else {
                // Over empty space, external files target the end of the list. For an internal
                // drag, the previous destinationIndex is kept.
                if (insertBefore)
                    destinationIndex = listViewMergeList.Items.Count;
            }

            PositionInsertionMark(destinationIndex);

            //Implement automatic scrolling if needed
            if (listViewMergeList.Items.Count != 0) {
                Rectangle rect = listViewMergeList.ClientRectangle;
                // A pointer within one row height of the bottom scrolls down one row and skips the
                // upward check. A pointer within two row heights of the top scrolls up one row
                // unless the first row is already on top.
                if (rect.Bottom - localPoint.Y < listViewMergeList.Items[0].Bounds.Height) {
                    if (listViewMergeList.TopItem.Index < listViewMergeList.Items.Count - 1)
                        listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index + 1];
                    return;
                }
                if (localPoint.Y - listViewMergeList.ClientRectangle.Top < listViewMergeList.Items[0].Bounds.Height * 2 && listViewMergeList.TopItem.Index != 0) {
                    listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index - 1];
                }
            }
        }
        private void listViewMergeList_DragDrop(object sender, DragEventArgs e) {
            object file = e.Data.GetData(DataFormats.FileDrop);

            // Nothing to do when no files are dropped and no rows are selected.
            if (listViewMergeList.SelectedItems.Count == 0 && file == null) return;

            if (file != null) { //File is being added from outside
                // Reset here because DragLeave does not fire after a successful drop.
                insertBefore = false;

                string[] f = file as string[];
                // Each supported path is passed to AddFileToMergeList at the current
                // destinationIndex.
                foreach (string path in f) {
                    if (DocumentFormats.GetSupportedDocumentTypeFromFile(path) != DocumentFormat.Invalid)
                        AddFileToMergeList(path, destinationIndex);
                }
                RemoveSortingIndicatorsFromColumns();
            } else if (listViewMergeList.SelectedItems != null) { // Item is being dragged from within the list
                // The selection is copied into an array first, because removing and inserting rows
                // changes SelectedItems while the loop runs.
                ListViewItem[] items = new ListViewItem[listViewMergeList.SelectedItems.Count];

                //copy elements to array for future reordering
                for (int i = 0; i < listViewMergeList.SelectedItems.Count; i++) {
                    items[i] = listViewMergeList.SelectedItems[i];
                }
                for (int i = 0; i < items.Length; i++) {
                    ListViewItem avatar = items[i] as ListViewItem;

                    int index = destinationIndex;

                    //check if dropped on itself
                    if (index == avatar.Index)
                        return;

                    //fix drop index based on drag import item index
                    if (avatar.Index < index) {
                        index++;
                    } else {
                        // For rows below the target, the offset i keeps several dragged rows
                        // together in their original order. Example: D (index 3) dropped on 1
                        // gives A,D',B,C.
                        index = destinationIndex + i;
                    }

                    //insert item and clone subitems
                    ListViewItem avatarCopy = (ListViewItem)avatar.Clone();
                    listViewMergeList.Items.Insert(index, avatarCopy);
                    listViewMergeList.Items.Remove(avatar);
                    avatarCopy.Selected = true;

                    foreach (ColumnHeader column in listViewMergeList.Columns) {
                        column.ImageKey = null;
                    }

                }
            }

            // Hides the insertion mark once the drop is done.
            pictureBoxInsertionMark.Visible = false;
        }

        
        /// <summary>
        /// Hides the mark when the pointer leaves, so a stale mark is not left behind after a
        /// cancelled drag.
        /// </summary>
        private void listViewMergeList_DragLeave(object sender, EventArgs e) {
            pictureBoxInsertionMark.Visible = false;
            insertBefore = false;
        }
        private void listViewMergeList_DragEnter(object sender, DragEventArgs e) {
            object file = e.Data.GetData(DataFormats.FileDrop);
            // One supported file is enough to accept the drop and switch to external mode.
            // Unsupported files are filtered out again on drop.
            if (file != null) {
                string[] f = file as string[];

                foreach (string path in f) {
                    if (DocumentFormats.GetSupportedDocumentTypeFromFile(path) != DocumentFormat.Invalid) {
                        e.Effect = DragDropEffects.Move;
                        insertBefore = true;
                        return;
                    }
                }
            }
            int formatCount = e.Data.GetFormats().Length;
            for (int i = 0; i < formatCount; i++) {
                // A drag from ItemDrag carries the SelectedItems collection, whose format name is
                // its nested type's full name. Matching that name accepts internal reordering.
                if (!e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection")) continue;
                e.Effect = DragDropEffects.Move;
                return;
            }
            // Any other data is refused, so DragOver and DragDrop ignore it.
            e.Effect = DragDropEffects.None;
        }

        #endregion

        #region Public Properties and Methods
        /// <summary>
        /// Shows OpenFileDialog and add selected file to Merge List.
        /// </summary>
        public void AddFilesFromDialog() {
            RemoveSortingIndicatorsFromColumns();
            // Adds every file chosen in the dialog at the end of the list, in the dialog's order.
            FileDialogs.FileChooserDialog outputFileOpenDialog = FileDialogs.ShowFileChooser(FileDialogs.FileChooserPurpose.MergeFiles);
            if (outputFileOpenDialog.DialogResult != DialogResult.OK) return;
            foreach (string path in outputFileOpenDialog.FileNames) {
                AddFileToMergeList(path);
            }
            UserInterfaceOptimizationsPostOperations();
        }

        /// <summary>
        /// Shows a folder dialog and adds all supported files to Merge List, processing subdirectories as needed
        /// </summary>
        public void AddFolder(bool processRecursive) {
            // The dialog purpose differs only in whether subfolders will be included.
            FileDialogs.FolderChooserDialog stylesheetFolderDialog = processRecursive ? FileDialogs.ShowFolderChooser(FileDialogs.FolderChooserPurpose.MergeFolderRecursive) : FileDialogs.ShowFolderChooser(FileDialogs.FolderChooserPurpose.MergeFolder);
            if (stylesheetFolderDialog.DialogResult != DialogResult.OK) return;

            AddDirectoryToMergeList(stylesheetFolderDialog.SelectedPath, processRecursive);
        }
        /// <summary>
        /// Clears the Merge List
        /// </summary>
        public void ClearAll() {
            // The list is cleared only if the user answers Yes.
            if (MessageBox.Show("You are about to clear all Merge List entries. Are you sure?", "Clear Merge List", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            RemoveSortingIndicatorsFromColumns();
            listViewMergeList.Items.Clear();
            UserInterfaceOptimizationsPostOperations();
        }

        /// <summary>
        /// Gets a value that indicated whether the Merge List contains at least one item.
        /// </summary>
        public bool HasItems {
            get {
                return (listViewMergeList.Items.Count == 0) ? false : true;
            }
        }
        /// <summary>
        /// Gets the paths of the collected files with their related stylesheet paths and document formats.
        /// </summary>
        public List<ConversionJob.JobItem> Entries {
            get {
                // Builds one job item per row in list order, so the merge order is the order shown
                // on screen.
                List<ConversionJob.JobItem> foo = new List<ConversionJob.JobItem>();
                foreach (ListViewItem listViewItem in listViewMergeList.Items) {
                    string item1, item2;
                    item1 = listViewItem.Tag as string;
                    // This is the stylesheet Tag, which is null when no stylesheet is associated.
                    item2 = listViewItem.SubItems[(listViewMergeList.Columns.Count - 1)].Tag as string;
                    // Columns.Count - 3 is column 1, the format column. Its text is converted back
                    // to a DocumentFormat, so a format chosen from the context menu takes effect
                    // here.
                    foo.Add(new ConversionJob.JobItem(item1, item2, APEngine.GetSupportedDocumentTypeFromExternalFormat(listViewItem.SubItems[listViewMergeList.Columns.Count - 3].Text)));
                }
                return foo;
            }
        }

        #endregion

        #region Component Designer

        /// <summary>
        /// The components container holds the context menu strip, which is disposed with this
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the list, its four columns, the button panel and the context menu. The column
        /// order set here fixes the sub-item indices used throughout. Each button's Click goes to
        /// the same handler as its menu item, and the list's MouseClick opens the menu.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeListControl));
            this.pictureBoxInsertionMark = new System.Windows.Forms.PictureBox();
            this.listViewMergeList = new System.Windows.Forms.ListView();
            this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPublisher = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileSize = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStylesheetName = new System.Windows.Forms.ColumnHeader();
            this.panelMergeListOperations = new System.Windows.Forms.Panel();
            this.buttonRemoveStylesheet = new ImageButton();
            this.buttonAssociateStylesheet = new ImageButton();
            this.buttonRemove = new ImageButton();
            this.buttonMoveDown = new ImageButton();
            this.buttonMoveUp = new ImageButton();
            this.ContextMenuStripMergeListControl = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemAssociateStylesheet = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveStylesheet = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemChangeDocumentFormat = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInsertionMark)).BeginInit();
            this.panelMergeListOperations.SuspendLayout();
            this.ContextMenuStripMergeListControl.SuspendLayout();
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
            this.columnHeaderPublisher,
            this.columnHeaderFileSize,
            this.columnHeaderStylesheetName});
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
            // columnHeaderPublisher
            // 
            this.columnHeaderPublisher.Text = "Document Format";
            this.columnHeaderPublisher.Width = 116;
            // 
            // columnHeaderFileSize
            // 
            this.columnHeaderFileSize.Text = "File Size";
            this.columnHeaderFileSize.Width = 99;
            // 
            // columnHeaderStylesheetName
            // 
            this.columnHeaderStylesheetName.Text = "Stylesheet";
            this.columnHeaderStylesheetName.Width = 194;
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
            this.buttonRemoveStylesheet.Image = ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetremove_24.png");
            this.buttonRemoveStylesheet.Location = new System.Drawing.Point(415, 0);
            this.buttonRemoveStylesheet.Name = "buttonRemoveStylesheet";
            this.buttonRemoveStylesheet.Size = new System.Drawing.Size(143, 37);
            this.buttonRemoveStylesheet.Style = VisualStyle.Office2007Black;
            this.buttonRemoveStylesheet.TabIndex = 4;
            this.buttonRemoveStylesheet.Text = "Remove stylesheet";
            this.buttonRemoveStylesheet.Click += new System.EventHandler(this.menuItemRemoveStylesheet_Click);
            // 
            // buttonAssociateStylesheet
            // 
            this.buttonAssociateStylesheet.BackColor = System.Drawing.SystemColors.Info;
            this.buttonAssociateStylesheet.Image = ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetadd_24.png");
            this.buttonAssociateStylesheet.Location = new System.Drawing.Point(266, 0);
            this.buttonAssociateStylesheet.Name = "buttonAssociateStylesheet";
            this.buttonAssociateStylesheet.Size = new System.Drawing.Size(143, 37);
            this.buttonAssociateStylesheet.Style = VisualStyle.Office2007Black;
            this.buttonAssociateStylesheet.TabIndex = 4;
            this.buttonAssociateStylesheet.Text = "Associate stylesheet...";
            this.buttonAssociateStylesheet.Click += new System.EventHandler(this.menuItemAssociateStylesheet_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.BackColor = System.Drawing.SystemColors.Info;
            this.buttonRemove.Image = ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.minus_16.png");
            this.buttonRemove.Location = new System.Drawing.Point(178, 0);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(81, 37);
            this.buttonRemove.Style = VisualStyle.Office2007Black;
            this.buttonRemove.TabIndex = 4;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new System.EventHandler(this.menuItemRemove_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.BackColor = System.Drawing.SystemColors.Info;
            this.buttonMoveDown.Image = ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.down_16.png");
            this.buttonMoveDown.Location = new System.Drawing.Point(92, 0);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(81, 37);
            this.buttonMoveDown.Style = VisualStyle.Office2007Black;
            this.buttonMoveDown.TabIndex = 4;
            this.buttonMoveDown.Text = "Move down";
            this.buttonMoveDown.Click += new System.EventHandler(this.menuItemMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.BackColor = System.Drawing.SystemColors.Info;
            this.buttonMoveUp.Image = ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.up_16.png");
            this.buttonMoveUp.Location = new System.Drawing.Point(0, 0);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(81, 37);
            this.buttonMoveUp.Style = VisualStyle.Office2007Black;
            this.buttonMoveUp.TabIndex = 4;
            this.buttonMoveUp.Text = "Move up";
            this.buttonMoveUp.Click += new System.EventHandler(this.menuItemMoveUp_Click);
            // 
            // ContextMenuStripMergeListControl
            // 
            this.ContextMenuStripMergeListControl.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemMoveUp,
            this.menuItemMoveDown,
            this.toolStripSeparator1,
            this.menuItemRemove,
            this.toolStripSeparator2,
            this.menuItemAssociateStylesheet,
            this.menuItemRemoveStylesheet,
            this.toolStripSeparator3,
            this.menuItemChangeDocumentFormat});
            this.ContextMenuStripMergeListControl.Name = "cmsMergeListControl";
            this.ContextMenuStripMergeListControl.Size = new System.Drawing.Size(208, 154);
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
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator3";
            this.toolStripSeparator1.Size = new System.Drawing.Size(204, 6);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRemove.Image")));
            this.menuItemRemove.Name = "menuItemRemove";
            this.menuItemRemove.Size = new System.Drawing.Size(207, 22);
            this.menuItemRemove.Text = "Remove";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator1";
            this.toolStripSeparator2.Size = new System.Drawing.Size(204, 6);
            // 
            // menuItemAssociateStylesheet
            // 
            this.menuItemAssociateStylesheet.Image = ((System.Drawing.Image)(ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetadd_16.png")));
            this.menuItemAssociateStylesheet.Name = "menuItemAssociateStylesheet";
            this.menuItemAssociateStylesheet.Size = new System.Drawing.Size(207, 22);
            this.menuItemAssociateStylesheet.Text = "Associate Stylesheet...";
            // 
            // menuItemRemoveStylesheet
            // 
            this.menuItemRemoveStylesheet.Image = ((System.Drawing.Image)(ResourceLoader.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetremove_16.png")));
            this.menuItemRemoveStylesheet.Name = "menuItemRemoveStylesheet";
            this.menuItemRemoveStylesheet.Size = new System.Drawing.Size(207, 22);
            this.menuItemRemoveStylesheet.Text = "Remove Stylesheet";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator2";
            this.toolStripSeparator3.Size = new System.Drawing.Size(204, 6);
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
            this.ContextMenuStripMergeListControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Container that owns the context menu strip so that Dispose can release it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// A thin grey bar that the drag code moves to show where a drop will land; it starts out
        /// hidden.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxInsertionMark;
        private System.Windows.Forms.ListView listViewMergeList;
        private System.Windows.Forms.ColumnHeader columnHeaderFileName;
        private System.Windows.Forms.ColumnHeader columnHeaderPublisher;
        private System.Windows.Forms.ColumnHeader columnHeaderFileSize;
        private System.Windows.Forms.ColumnHeader columnHeaderStylesheetName;
        private System.Windows.Forms.Panel panelMergeListOperations;
        private ImageButton buttonRemoveStylesheet;
        private ImageButton buttonAssociateStylesheet;
        private ImageButton buttonRemove;
        private ImageButton buttonMoveDown;
        private ImageButton buttonMoveUp;
        private System.Windows.Forms.ContextMenuStrip ContextMenuStripMergeListControl;
        private System.Windows.Forms.ToolStripMenuItem menuItemMoveUp;
        private System.Windows.Forms.ToolStripMenuItem menuItemMoveDown;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem menuItemAssociateStylesheet;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemoveStylesheet;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem menuItemChangeDocumentFormat;
        #endregion
    }
}
