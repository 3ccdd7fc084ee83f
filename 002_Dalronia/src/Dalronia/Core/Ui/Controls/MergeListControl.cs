using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Dalronia.Interop.Controls;
using Dalronia.Configuration2;
using Dalronia.Dialogs;
using Dalronia.Publisher;
using Dalronia.Workstation;
using Ui.Controls;
using Ui.Rendering;

namespace Dalronia.Core.Ui.Controls
{
    using BorderStyle = System.Windows.Forms.BorderStyle;
    using Point = System.Drawing.Point;
    public class MergeListControl : UserControl
    {
        private IContainer components;
        private PictureBox pictureBoxInsertionMark;
        private ListView listViewMergeList;
        private ColumnHeader columnHeaderFileName;
        private ColumnHeader columnHeaderDocumentFormat;
        private ColumnHeader columnHeaderFileSize;
        private ColumnHeader columnHeaderStylesheet;
        private Panel panelMergeListOperations;
        private ThemedButton buttonRemoveStylesheet;
        private ThemedButton buttonAssociateStylesheet;
        private ThemedButton buttonRemove;
        private ThemedButton buttonMoveDown;
        private ThemedButton buttonMoveUp;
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

        // Whether files are being dragged into the list from outside
        bool draggingFiles;

        ImageList imageList;

        bool[] sortDirections = {true, true, true, true};

        Dictionary<string, ToolStripMenuItem> formatMenuItems =
            new Dictionary<string, ToolStripMenuItem>();
            
        int dropIndex = 0;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MergeListControl));
            this.pictureBoxInsertionMark = new PictureBox();
            this.listViewMergeList = new ListView();
            this.columnHeaderFileName = new ColumnHeader();
            this.columnHeaderDocumentFormat = new ColumnHeader();
            this.columnHeaderFileSize = new ColumnHeader();
            this.columnHeaderStylesheet = new ColumnHeader();
            this.panelMergeListOperations = new Panel();
            this.buttonRemoveStylesheet = new ThemedButton();
            this.buttonAssociateStylesheet = new ThemedButton();
            this.buttonRemove = new ThemedButton();
            this.buttonMoveDown = new ThemedButton();
            this.buttonMoveUp = new ThemedButton();
            this.cmsMergeListControl = new ContextMenuStrip(this.components);
            this.menuItemMoveUp = new ToolStripMenuItem();
            this.menuItemMoveDown = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.menuItemRemove = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuItemAssociateStylesheet = new ToolStripMenuItem();
            this.menuItemRemoveStylesheet = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.menuItemChangeDocumentFormat = new ToolStripMenuItem();
            ((ISupportInitialize)this.pictureBoxInsertionMark).BeginInit();
            this.panelMergeListOperations.SuspendLayout();
            this.cmsMergeListControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxInsertionMark
            // 
            this.pictureBoxInsertionMark.BackColor = Color.DimGray;
            this.pictureBoxInsertionMark.BackgroundImageLayout = ImageLayout.None;
            this.pictureBoxInsertionMark.InitialImage = null;
            this.pictureBoxInsertionMark.Location = new Point(7, 55);
            this.pictureBoxInsertionMark.Name = "pictureBoxInsertionMark";
            this.pictureBoxInsertionMark.Size = new Size(30, 2);
            this.pictureBoxInsertionMark.TabIndex = 6;
            this.pictureBoxInsertionMark.TabStop = false;
            this.pictureBoxInsertionMark.Visible = false;
            // 
            // listViewMergeList
            // 
            this.listViewMergeList.AllowDrop = true;
            this.listViewMergeList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewMergeList.BorderStyle = BorderStyle.FixedSingle;
            this.listViewMergeList.Columns.AddRange(new ColumnHeader[] {
                this.columnHeaderFileName,
                this.columnHeaderDocumentFormat,
                this.columnHeaderFileSize,
                this.columnHeaderStylesheet});
            this.listViewMergeList.FullRowSelect = true;
            this.listViewMergeList.Location = new Point(10, 10);
            this.listViewMergeList.Margin = new Padding(10, 10, 10, 3);
            this.listViewMergeList.Name = "listViewMergeList";
            this.listViewMergeList.Size = new Size(721, 220);
            this.listViewMergeList.TabIndex = 5;
            this.listViewMergeList.UseCompatibleStateImageBehavior = false;
            this.listViewMergeList.View = View.Details;
            this.listViewMergeList.MouseClick += new MouseEventHandler(this.ListView_MouseClick);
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
            this.panelMergeListOperations.Dock = DockStyle.Bottom;
            this.panelMergeListOperations.Location = new Point(0, 230);
            this.panelMergeListOperations.Name = "panelMergeListOperations";
            this.panelMergeListOperations.Size = new Size(741, 38);
            this.panelMergeListOperations.TabIndex = 4;
            // 
            // buttonRemoveStylesheet
            // 
            this.buttonRemoveStylesheet.BackColor = SystemColors.Info;
            this.buttonRemoveStylesheet.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetremove_24.png");
            this.buttonRemoveStylesheet.Location = new Point(415, 0);
            this.buttonRemoveStylesheet.Name = "buttonRemoveStylesheet";
            this.buttonRemoveStylesheet.Size = new Size(143, 37);
            this.buttonRemoveStylesheet.Style = VisualStyle.Office2007Silver;
            this.buttonRemoveStylesheet.TabIndex = 4;
            this.buttonRemoveStylesheet.Text = "Remove stylesheet";
            this.buttonRemoveStylesheet.Click += new EventHandler(this.RemoveStylesheet_Click);
            // 
            // buttonAssociateStylesheet
            // 
            this.buttonAssociateStylesheet.BackColor = SystemColors.Info;
            this.buttonAssociateStylesheet.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetadd_24.png");
            this.buttonAssociateStylesheet.Location = new Point(266, 0);
            this.buttonAssociateStylesheet.Name = "buttonAssociateStylesheet";
            this.buttonAssociateStylesheet.Size = new Size(143, 37);
            this.buttonAssociateStylesheet.Style = VisualStyle.Office2007Silver;
            this.buttonAssociateStylesheet.TabIndex = 4;
            this.buttonAssociateStylesheet.Text = "Associate stylesheet...";
            this.buttonAssociateStylesheet.Click += new EventHandler(this.AssociateStylesheet_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.BackColor = SystemColors.Info;
            this.buttonRemove.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.minus_16.png");
            this.buttonRemove.Location = new Point(178, 0);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(81, 37);
            this.buttonRemove.Style = VisualStyle.Office2007Silver;
            this.buttonRemove.TabIndex = 4;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new EventHandler(this.Remove_Click);
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.BackColor = SystemColors.Info;
            this.buttonMoveDown.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.down_16.png");
            this.buttonMoveDown.Location = new Point(92, 0);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new Size(81, 37);
            this.buttonMoveDown.Style = VisualStyle.Office2007Silver;
            this.buttonMoveDown.TabIndex = 4;
            this.buttonMoveDown.Text = "Move down";
            this.buttonMoveDown.Click += new EventHandler(this.MoveDown_Click);
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.BackColor = SystemColors.Info;
            this.buttonMoveUp.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.up_16.png");
            this.buttonMoveUp.Location = new Point(0, 0);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new Size(81, 37);
            this.buttonMoveUp.Style = VisualStyle.Office2007Silver;
            this.buttonMoveUp.TabIndex = 4;
            this.buttonMoveUp.Text = "Move up";
            this.buttonMoveUp.Click += new EventHandler(this.MoveUp_Click);
            // 
            // cmsMergeListControl
            // 
            this.cmsMergeListControl.Items.AddRange(new ToolStripItem[] {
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
            this.cmsMergeListControl.Size = new Size(208, 154);
            // 
            // menuItemMoveUp
            // 
            this.menuItemMoveUp.Image = (Image)resources.GetObject("menuItemMoveUp.Image");
            this.menuItemMoveUp.Name = "menuItemMoveUp";
            this.menuItemMoveUp.Size = new Size(207, 22);
            this.menuItemMoveUp.Text = "Move Up";
            // 
            // menuItemMoveDown
            // 
            this.menuItemMoveDown.Image = (Image)resources.GetObject("menuItemMoveDown.Image");
            this.menuItemMoveDown.Name = "menuItemMoveDown";
            this.menuItemMoveDown.Size = new Size(207, 22);
            this.menuItemMoveDown.Text = "Move Down";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(204, 6);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Image = (Image)resources.GetObject("menuItemRemove.Image");
            this.menuItemRemove.Name = "menuItemRemove";
            this.menuItemRemove.Size = new Size(207, 22);
            this.menuItemRemove.Text = "Remove";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(204, 6);
            // 
            // menuItemAssociateStylesheet
            // 
            this.menuItemAssociateStylesheet.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetadd_16.png");
            this.menuItemAssociateStylesheet.Name = "menuItemAssociateStylesheet";
            this.menuItemAssociateStylesheet.Size = new Size(207, 22);
            this.menuItemAssociateStylesheet.Text = "Associate Stylesheet...";
            // 
            // menuItemRemoveStylesheet
            // 
            this.menuItemRemoveStylesheet.Image = ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sheetremove_16.png");
            this.menuItemRemoveStylesheet.Name = "menuItemRemoveStylesheet";
            this.menuItemRemoveStylesheet.Size = new Size(207, 22);
            this.menuItemRemoveStylesheet.Text = "Remove Stylesheet";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(204, 6);
            // 
            // menuItemChangeDocumentFormat
            // 
            this.menuItemChangeDocumentFormat.Name = "menuItemChangeDocumentFormat";
            this.menuItemChangeDocumentFormat.Size = new Size(207, 22);
            this.menuItemChangeDocumentFormat.Text = "Change document format";
            // 
            // MergeList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Info;
            this.Controls.Add(this.pictureBoxInsertionMark);
            this.Controls.Add(this.listViewMergeList);
            this.Controls.Add(this.panelMergeListOperations);
            this.Name = "MergeList";
            this.Size = new Size(741, 268);
            ((ISupportInitialize)this.pictureBoxInsertionMark).EndInit();
            this.panelMergeListOperations.ResumeLayout(false);
            this.cmsMergeListControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public MergeListControl()
        {
            InitializeComponent();

            LoadIcons();
            SetupEventHandlers();
            InitializeFormatMenu();
            // Update the UI
            UpdateControls();
        }

        // <summary>
        // Moves an item up or down in the list
        // </summary>
        // <param name="index">Current item index. For example, if we want to move the first item down (to index 1), we pass 0.</param>
        // <param name="moveUp">Set it to true to move the item up, or false to move it down.</param>
        void MoveItem(int index, bool moveUp)
        {
            // Check wether we are not trying to move the first item up or the last item down, cuz that wont work!
            if ((moveUp && index < 1) || (moveUp && index > listViewMergeList.Items.Count - 1) ||
                (!moveUp && index < 0) || (!moveUp && index > listViewMergeList.Items.Count-2))
            {
                return;
            }

            // Set the multiplier value. ie. if we move up, we traverse the array decreasing index
            // so we need to add -1. 
            int mov = moveUp ? -1 : 1;

            // Get the neighbouring list view item at the destination position (index+mov)
            ListViewItem destItem = listViewMergeList.Items[index + mov];

            // Remove it from the list
            destItem.Remove();

            // Insert it at the current index, so both items swap places
            listViewMergeList.Items.Insert(index, destItem);

        }

        // <summary>
        // Adds a document to the merge list ie. creates a new entry in the list view
        // </summary>
        // <param name="path">Full path to the document file</param>
        void AddDocument(string path, int index)
        {
            // Make sure we have a valid document
            if (index < 0 || index > listViewMergeList.Items.Count ||
                FileTypeHelper.GetDocumentFormat(path) == TransformSourceKind.Unknown)
                return;

            // Create new ListViewItem for the file and set props.
            ListViewItem item = new ListViewItem();
            ListViewItem.ListViewSubItem subItem1 = new ListViewItem.ListViewSubItem();
            ListViewItem.ListViewSubItem subItem2 = new ListViewItem.ListViewSubItem();
            ListViewItem.ListViewSubItem subItem3 = new ListViewItem.ListViewSubItem();

            //blank subitem for stylesheet, we are going to set this later...
            subItem3.Text = string.Empty;

            //variables for calculating file size
            double fileSize;
            string suffix=" B";

            #region "item properties and styles"

            item.Text = new FileInfo(path).Name;

            item.Tag = path;

            //add icon of the document to the image list
            imageList.Images.Add(path, Icon.ExtractAssociatedIcon(path));

            //use full file path as icon image key
            item.ImageKey = path;

            //get file size
            fileSize = new FileInfo(path).Length;
            //save it the Tag property for sorting purposes
            subItem2.Tag = fileSize;

            //get file size in convinient form...
            if (fileSize >= 1024) { fileSize /= 1024; suffix = " KB"; }
            if (fileSize >= 1024) { fileSize /= 1024; suffix = " MB"; }

            subItem2.Text = fileSize.ToString("#.##") + suffix;

            subItem1.Text = APEngine.GetInputName(APEngine.DetectInputFormat(path));

            #endregion

            //add subitems to the item
            item.SubItems.Add(subItem1);
            item.SubItems.Add(subItem2);
            item.SubItems.Add(subItem3);

            //insert it into the list
            listViewMergeList.Items.Insert(index, item);

            //raise the event to enable relevant GUI tools
            if (FilesChanged != null)
                FilesChanged();

        }

        void AddDocument(string path)
        {
            AddDocument(path, listViewMergeList.Items.Count);

            //remember the added file for future use
            Resources2.LastMergeFile = path;

        }

        // <summary>
        // Recursive method for adding directories to the merge list
        // </summary>
        // <param name="path">Full path to the directory</param>
        // <param name="recurse">Whether to add all subfolders too.</param>
        void AddDirectoryContents(string path, bool recurse)
        {

            string[] directories, files;

            try
            {
                directories = Directory.GetDirectories(path);
                files = Directory.GetFiles(path);
            }
            catch
            {
                // One unreadable directory shows a message and is skipped, but the walk through
                // its sibling directories continues.
                MessageBox.Show("Cannot process directory: " + path);
                return;
            }

            foreach (string s in files)
            {
                //quality of files is being checked by AddDocument
                FileTypeHelper.IsFileOfType(s, FileTypeHelper.FileTypeKind.Document);
                AddDocument(s);
            }
            if (recurse)
            {
                foreach (string s in directories)
                {
                    AddDirectoryContents(s, true);
                }
            }
        }

        // <summary>
        // Sorts the list according to colums
        // </summary>
        void SortByColumn(int column)
        {
            // Put all items into an array
            ArrayList sortList = new ArrayList();

            foreach (ListViewItem item in listViewMergeList.Items)
            {
                //initialize each array item with ListViewItem and column index
                MergeListViewItemWrapper cur = new MergeListViewItemWrapper(item, column);
                //need to make a copy of the object since we are changing the properties
                //comparison may go wrong otherwise...
                sortList.Add(cur.Clone());
            }

            //sort the list 
            sortList.Sort(new MergeListItemComparer());

            //Clear the old entries
            listViewMergeList.Items.Clear();

            //'forward' or 'backward', depending on the direction of sort
            if (sortDirections[column])
            {
                foreach (MergeListViewItemWrapper lvim in sortList)
                {
                    listViewMergeList.Items.Add(lvim.ListViewItem);
                }

                //Set corresponding column header to display sorting direction icons:
                listViewMergeList.Columns[column].ImageKey =
                    AppSettings.Default.SortAscendingImageKey;
            }
            else
            {
                for (int i = sortList.Count - 1; i > -1; i--)
                {
                    listViewMergeList.Items.Add((sortList[i] as MergeListViewItemWrapper).ListViewItem);
                }

                listViewMergeList.Columns[column].ImageKey =
                    AppSettings.Default.SortDescendingImageKey;
            }

            //reverse the sort direction for the given column
            sortDirections[column] = !sortDirections[column];

            //Update the UI
            UpdateControls();

        }

        // <summary>
        // Draws indication what couse the item is going to be dropped to
        // </summary>
        void ShowInsertionMark(int position)
        {
            if (listViewMergeList.Items.Count == 0)
                return;

            if (draggingFiles)
            {
                // dropIndex equals Items.Count when dropping after the last row, so the mark goes
                // below the previous row, not on a row that does not exist.
                if (this.dropIndex == listViewMergeList.Items.Count)
                {
                    this.pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4, listViewMergeList.Items[this.dropIndex-1].Bounds.Location.Y + listViewMergeList.Items[0].Bounds.Height + 8);
                }
                else
                {
                    this.pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4, listViewMergeList.Items[this.dropIndex].Bounds.Location.Y + 8);
                }
            }
            else
            {
                // No mark is shown when hovering over a selected row, because dropping there does
                // nothing.
                if (listViewMergeList.Items[this.dropIndex].Selected)
                {
                    this.pictureBoxInsertionMark.Visible = false;
                    return;
                }
                // When dragging items down, the mark goes below the target row; when dragging up,
                // it goes above it. This matches where ListView_DragDrop will place them.
                if (listViewMergeList.SelectedItems[0].Index > this.dropIndex)
                {
                    this.pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4, listViewMergeList.Items[this.dropIndex].Bounds.Location.Y + 8);
                }
                else
                {
                    this.pictureBoxInsertionMark.Location = new Point(listViewMergeList.Items[0].Bounds.Location.X + 4, listViewMergeList.Items[this.dropIndex].Bounds.Location.Y + listViewMergeList.Items[0].Bounds.Height + 8);
                }
            }
            this.pictureBoxInsertionMark.Visible = true;
        }

        // <summary>
        // Resets the ImageKey property for list columns
        // </summary>
        void ClearSortIcons()
        {
            foreach (ColumnHeader columnHeader in listViewMergeList.Columns)
            {
                columnHeader.ImageKey = null;
            }
        }

        // <summary>
        // Unchecks all menus under document format menu
        // </summary>
        void UncheckFormatMenus()
        {
            foreach (ToolStripMenuItem item in menuItemChangeDocumentFormat.DropDownItems)
            {
                if (item.Checked) item.Checked = false;
            }
        }

        // <summary>
        // Enables/disables the GUI controls (buttons, menus) based on the number of selected files
        // </summary>
        void UpdateControls()
        {
            if (listViewMergeList.SelectedItems.Count == 0)
            {
                buttonAssociateStylesheet.Enabled = buttonRemoveStylesheet.Enabled = buttonMoveUp.Enabled = buttonMoveDown.Enabled = buttonRemove.Enabled = menuItemMoveUp.Enabled = menuItemMoveDown.Enabled = menuItemRemove.Enabled = false;
                return;
            }

            buttonAssociateStylesheet.Enabled = menuItemRemove.Enabled = buttonRemove.Enabled = true;

            //Make sure the label reads the right thing.
            if (listViewMergeList.SelectedItems.Count == 1)
            {
                // The last column holds the stylesheet. A non-empty cell means one is attached, so
                // the action reads "Change".
                if (listViewMergeList.SelectedItems[0].SubItems[listViewMergeList.Columns.Count - 1].Text != string.Empty)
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
                // With several items selected, Remove stylesheet stays enabled even if none has
                // one.
                buttonRemoveStylesheet.Enabled = menuItemRemoveStylesheet.Enabled = true;
                buttonAssociateStylesheet.Text = menuItemAssociateStylesheet.Text = "Associate stylesheet...";
            }

            //only enable the move up menu if the selected item isn't the first item in the list
            menuItemMoveUp.Enabled = buttonMoveUp.Enabled = (listViewMergeList.SelectedItems[0].Index == 0) ? false : true;

            //only enable the move down menu if the selected item isn't the last item in the list
            menuItemMoveDown.Enabled = buttonMoveDown.Enabled = (listViewMergeList.SelectedItems[listViewMergeList.SelectedItems.Count - 1].Index == listViewMergeList.Items.Count - 1) ? false : true;
        }

        // <summary>
        // Load icons used by the tool
        // </summary>
        void LoadIcons()
        {
            //load image list for the small icons (sort icons)
            imageList = new ImageList();
            imageList.Images.Add(AppSettings.Default.SortAscendingImageKey, ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sort_up_16_10.png"));
            imageList.Images.Add(AppSettings.Default.SortDescendingImageKey, ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.sort_down_16_10.png"));
            listViewMergeList.SmallImageList = imageList;

        }

        // <summary>
        // Setup event handlers
        // </summary>
        void SetupEventHandlers()
        {
            menuItemMoveUp.Click += new EventHandler(MoveUp_Click);
            menuItemMoveDown.Click += new EventHandler(MoveDown_Click);
            menuItemRemove.Click += new EventHandler(Remove_Click);

            menuItemAssociateStylesheet.Click += new EventHandler(AssociateStylesheet_Click);
            menuItemRemoveStylesheet.Click += new EventHandler(RemoveStylesheet_Click);

            menuItemChangeDocumentFormat.Click += new EventHandler(ChangeDocumentFormat_Click);
            menuItemChangeDocumentFormat.DropDownOpened += new EventHandler(ChangeDocumentFormat_DropDownOpened);

            listViewMergeList.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            listViewMergeList.ColumnClick += new ColumnClickEventHandler(ListView_ColumnClick);
            listViewMergeList.KeyDown += new KeyEventHandler(ListView_KeyDown);

            listViewMergeList.DragDrop += new DragEventHandler(ListView_DragDrop);
            listViewMergeList.DragEnter += new DragEventHandler(ListView_DragEnter);
            listViewMergeList.DragLeave += new EventHandler(ListView_DragLeave);
            listViewMergeList.DragOver += new DragEventHandler(ListView_DragOver);
            listViewMergeList.ItemDrag += new ItemDragEventHandler(ListView_ItemDrag);

        }

        void InitializeFormatMenu()
        {
            //initialize the menuItemChangeDocumentFormat menu
            List<TransformSourceKind> list =
             FileTypeHelper.GetSupportedFormats();

            foreach (TransformSourceKind format in list)
            {
                if (format != TransformSourceKind.Unknown)
                {
                    ToolStripMenuItem item =
                        new ToolStripMenuItem(FileTypeHelper.GetFormatName(format));
                    item.Click +=
                        new EventHandler(ChangeDocumentFormat_Click);

                    // Entries are keyed by display name because sub-item 1 stores the format as
                    // text.
                    formatMenuItems[item.Text] = item;

                    this.menuItemChangeDocumentFormat.DropDownItems.Add(item);
                }
            }
        }

        void MoveUp_Click(object sender, EventArgs e)
        {
            ClearSortIcons();

            // Top-down order matters: each item moves into a slot its selected predecessor has
            // already left.
            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                MoveItem(item.Index, true);
            }
            UpdateControls();
        }

        void MoveDown_Click(object sender, EventArgs e)
        {
            ClearSortIcons();

            List<ListViewItem> items = new List<ListViewItem>();

            // Selected items are reversed so the lowest one moves first; otherwise a lower
            // selected neighbour would block the one above it.
            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                items.Insert(0, item);
            }
            foreach (ListViewItem item in items)
            {
                MoveItem(item.Index, false);
            }

            UpdateControls();
        }

        void Remove_Click(object sender, EventArgs e)
        {
            ClearSortIcons();

            if (listViewMergeList.SelectedItems.Count == 0) return;

            // The first selected index is kept so the item that slides into that slot can be
            // selected after removal; if that slot is past the new end, the last item is chosen
            // instead.
            int q = listViewMergeList.SelectedItems[0].Index;

            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                listViewMergeList.Items.Remove(item);
            }

            //if we still have some items in the list
            if (listViewMergeList.Items.Count != 0)
            {
                //if we just removed the last item...
                if (q == listViewMergeList.Items.Count) q--;

                //Select a 'new' item
                listViewMergeList.Items[q].Selected = true;
            }

            UpdateControls();

            //raise the event to enable/disable relevant GUI tools
            if (FilesChanged != null)
                FilesChanged();
        }

        void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        void AssociateStylesheet_Click(object sender, EventArgs e)
        {
            ClearSortIcons();

            DialogHelper.OpenDialogResult xsltDialog = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.MergeListStylesheet);

            if (xsltDialog.DialogResult != DialogResult.OK) return;

            foreach (ListViewItem lstViewSelectedItem in listViewMergeList.SelectedItems)
            {
                // Text shows the full path; Tag holds the path as returned by the dialog and is
                // what MergeItems sends on.
                lstViewSelectedItem.SubItems[listViewMergeList.Columns.Count - 1].Text =
                    new FileInfo(xsltDialog.FileName).FullName;

                lstViewSelectedItem.SubItems[listViewMergeList.Columns.Count - 1].Tag =
                    xsltDialog.FileName;
            }

            //remember the directory of added file for future use
            Resources2.LastStylesheetDirectory = new FileInfo(xsltDialog.FileName).Directory.FullName;

            UpdateControls();

        }

        void RemoveStylesheet_Click(object sender, EventArgs e)
        {
            ClearSortIcons();

            foreach (ListViewItem lstViewSelectedItem in listViewMergeList.SelectedItems)
            {
                // Both the Text and the Tag are cleared, because MergeItems reads Tag.
                lstViewSelectedItem.SubItems[listViewMergeList.Columns.Count - 1].Text = string.Empty;
                lstViewSelectedItem.SubItems[listViewMergeList.Columns.Count - 1].Tag = null;
            }

            UpdateControls();

        }

        void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ClearSortIcons();
            SortByColumn(e.Column);
        }

        void ChangeDocumentFormat_Click(object sender, EventArgs e)
        {
            if (sender == menuItemChangeDocumentFormat) return;

            ClearSortIcons();

            UncheckFormatMenus();
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            menu.Checked = true;

            //change the doc format for all currently selected files.
            foreach (ListViewItem item in listViewMergeList.SelectedItems)
            {
                item.SubItems[1].Text = menu.Text;
            }
        }

        void ChangeDocumentFormat_DropDownOpened(object sender, EventArgs e)
        {
            // Un-check all format menus first
            UncheckFormatMenus();

            // Format check marks are shown only for a single selection; with several selected the
            // menu opens with nothing checked.
            if (listViewMergeList.SelectedItems.Count != 1)
            {
                UncheckFormatMenus();
                return;
            }

            //comparison done using the string contents
            if (formatMenuItems.ContainsKey(listViewMergeList.SelectedItems[0].SubItems[1].Text))
            {
                this.formatMenuItems[listViewMergeList.SelectedItems[0].SubItems[1].Text].Checked = true;
            }
        }

        void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                // select all list items.
                foreach (ListViewItem item in listViewMergeList.Items)
                {
                    item.Selected = true;
                }

            }
            else if (e.KeyCode == Keys.Delete)
            {
                // delete selected list items.
                Remove_Click(sender, e);
            }
        }

        // <summary>
        // Displays the context menu for the merge list GUI
        // </summary>
        void ListView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                cmsMergeListControl.Show(this, e.X, e.Y);
            }
        }

        // <summary>
        // Initiares a list item drag-and-drop operation
        // </summary>
        void ListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            listViewMergeList.DoDragDrop(listViewMergeList.SelectedItems, DragDropEffects.Move);
        }

        // <summary>
        // Is called when an item is being dragged over the list area.
        // </summary>
        void ListView_DragOver(object sender, DragEventArgs e)
        {
            // Let's see if where we are allowed to...
            // (see SetupEventHandlers for definition of the ItemDrag event)
            if (e.Effect != DragDropEffects.Move)
                return;

            // Convert OLE drag-n-drop coords into controls' ones
            Point point = listViewMergeList.PointToClient(new Point(e.X, e.Y));

            // what the hell is it...?!
            ListViewItem item = listViewMergeList.GetItemAt(point.X, point.Y);

            // indicate whether the items being dragged from outside or not.
            if (item != null)
            {
                if (item.Index == listViewMergeList.Items.Count - 1)
                {
                    // Only an outside file drag can target the slot after the last item, and only
                    // when the pointer is in the lower third of that row. An internal reorder onto
                    // the last row drops at its index.
                    if (draggingFiles && point.Y > item.Bounds.Height * 2 / 3 + item.Bounds.Top)
                    {
                        dropIndex = listViewMergeList.Items.Count;
                    }
                    else
                    {
                        dropIndex = item.Index;
                    }
                }
                else
                {
                    dropIndex = item.Index;
                }
            }
            else if (draggingFiles)
            {
                dropIndex = listViewMergeList.Items.Count;
            }


            // Show where we are going to drop these items...
            ShowInsertionMark(dropIndex);

            // Scroll the list up or down, if needed
            if (listViewMergeList.Items.Count != 0)
            {
                Rectangle rect = listViewMergeList.ClientRectangle;
                // scroll down when dragging over:
                if ((rect.Bottom - point.Y < listViewMergeList.Items[0].Bounds.Height * 1))
                {
                    if (listViewMergeList.TopItem.Index + 1 < listViewMergeList.Items.Count)
                        listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index + 1];

                    // scroll up when dragging over:
                }
                else if (point.Y - listViewMergeList.ClientRectangle.Top < listViewMergeList.Items[0].Bounds.Height * 2 && listViewMergeList.TopItem.Index != 0)
                {
                    listViewMergeList.TopItem = listViewMergeList.Items[listViewMergeList.TopItem.Index - 1];
                }
            }
        }

        // <summary>
        // Complete the list item drag-and-drop operation...
        // </summary>
        void ListView_DragDrop(object sender, DragEventArgs e)
        {
            string[] files;
            object fileList = e.Data.GetData(DataFormats.FileDrop);
            if (listViewMergeList.SelectedItems.Count == 0 && fileList == null) return;
            // If fileList is not null - we are dealing with files!
            if (fileList != null)
            {
                // Reset here because a completed drop raises no DragLeave.
                draggingFiles = false;
                files = (string[])fileList;
                foreach (string path in files)
                {
                    if (FileTypeHelper.GetDocumentFormat(path) != TransformSourceKind.Unknown)
                    {
                        AddDocument(path, this.dropIndex);
                    }
                }

                ClearSortIcons();
            }
            else //or we changing the items' positions in pre-generated list...
            {
                // The selection is copied first because the inserts and removes below change
                // SelectedItems while the loop runs.
                ListViewItem[] temp = new ListViewItem[listViewMergeList.SelectedItems.Count];
                for (int q = 0; q < listViewMergeList.SelectedItems.Count; q++)
                {
                    temp[q] = listViewMergeList.SelectedItems[q];
                }

                for (int q = 0; q < temp.Length; q++)
                {
                    ListViewItem item = temp[q];
                    int index = this.dropIndex;

                    // If any dragged item is already at the drop index, the whole drop stops here,
                    // and items moved earlier in this loop stay where they were put.
                    if (index == item.Index) return;

                    // Because the clone is inserted before the original is removed, an item moving
                    // down lands one past dropIndex before the removal. After the removal it sits
                    // at dropIndex. Items moving up are placed at dropIndex + q so the dragged
                    // block keeps its order.
                    if (item.Index < index)
                        index++;
                    else
                        index = dropIndex + q;

                    // A ListViewItem can belong to only one list at a time, so a clone is inserted
                    // and the original is removed afterwards.
                    ListViewItem insert = (ListViewItem)item.Clone();

                    listViewMergeList.Items.Insert(index, insert);
                    listViewMergeList.Items.Remove(item);

                    insert.Selected = true;

                    //clear all sort icons
                    foreach (ColumnHeader columnHeader in listViewMergeList.Columns)
                    {
                        columnHeader.ImageKey = null;
                    }
                }
            }
            pictureBoxInsertionMark.Visible = false;
        }

        // Called when item is dragged outside merge list
        void ListView_DragLeave(object sender, EventArgs e)
        {
            pictureBoxInsertionMark.Visible = false;
            draggingFiles = false;
        }

        // <summary>
        // Is called when something is dragged into the list control
        // </summary>
        void ListView_DragEnter(object sender, DragEventArgs e)
        {
            //do we have any fiiiiles?
            object fileList =
                e.Data.GetData(DataFormats.FileDrop);

            if (fileList != null)
            {
                string[] files =
                    (string[])fileList;

                foreach (string path in files)
                {
                    if (FileTypeHelper.GetDocumentFormat(path) != TransformSourceKind.Unknown)
                    {
                        e.Effect = DragDropEffects.Move;
                        draggingFiles = true;
                        return;
                    }
                }
            }

            // Let's see if the items being dragged over the list were obtained there 
            // - were dragged back from the list itself...
            for (int i = 0; i < e.Data.GetFormats().Length; i++)
            {
                // Recognises an internal drag by the type name of the data that ListView_ItemDrag
                // passes to DoDragDrop.
                if (e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
                {
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            }

            e.Effect = DragDropEffects.None;
        }

        // UI-visible methods

        /// <summary>
        /// This method is invoked when we want to add a file(s) to the list
        /// </summary>
        public delegate void ListChangedHandler();

        /// <summary>
        /// This event is raised when a new file is being added to the list, or
        /// is being removed from it.
        /// </summary>
        public event ListChangedHandler FilesChanged;

        // <summary>
        // Adds documents to the end of the Merge List
        // </summary>
        public void AddFiles()
        {
            ClearSortIcons();

            DialogHelper.OpenDialogResult fileDialog = DialogHelper.ShowOpenDialog(DialogHelper.OpenFileKind.MergeFiles);

            if (fileDialog.DialogResult != DialogResult.OK) return;

            foreach (string file in fileDialog.FileNames)
            {
                // Goes through AddDocument(string), which also records this path as the last merge
                // file.
                AddDocument(file);
            }

            //Update the UI
            UpdateControls();

        }

        // <summary>
        // Adds an entire directory to the Merge List
        // </summary>
        public void AddDirectory(bool recursive)
        {
            DialogHelper.FolderDialogResult directorDialog;
            if (recursive)
                directorDialog = DialogHelper.ShowFolderDialog(DialogHelper.FolderKind.MergeFolderRecursive);
            else
                directorDialog = DialogHelper.ShowFolderDialog(DialogHelper.FolderKind.MergeFolder);

            if (directorDialog.DialogResult != DialogResult.OK) return;

            //add all files from a folder specified
            AddDirectoryContents(directorDialog.SelectedPath, recursive);
        }

        // <summary>
        // Clears the list
        // </summary>
        public void ClearList()
        {
            if (MessageBox.Show("You are about to clear all Merge List entries. Are you sure?",
                "Clear Merge List", MessageBoxButtons.YesNo, MessageBoxIcon.Question) !=
                DialogResult.Yes) return;

            ClearSortIcons();

            listViewMergeList.Items.Clear();

            UpdateControls();
        }

        /// <summary>
        /// Check wehter the list contains at least one entry
        /// </summary>
        public bool HasItems
        {
            get
            {
                return !(this.listViewMergeList.Items.Count == 0);
            }
        }

        /// <summary>
        /// Gives access to the actual entries in the Merge List
        /// </summary>
        public List<ProcessJob.JobInput> MergeItems
        {
            get
            {
                List<ProcessJob.JobInput> list =
                    new List<ProcessJob.JobInput>();

                foreach (ListViewItem item in listViewMergeList.Items)
                {
                    string path = (string)item.Tag;
                    // The stylesheet is Count-1 (the Tag) and the format name is Count-3, which
                    // with four columns is sub-item 1, the format cell.
                    string xslt = (string)item.SubItems[listViewMergeList.Columns.Count - 1].Tag;

                    list.Add(new ProcessJob.JobInput(path, xslt,
                        APEngine.GetInputFormatByName(item.SubItems[listViewMergeList.Columns.Count - 3].Text)));
                }

                return list;
            }

        }

        /// <summary>
        /// Used for natural sorting
        /// </summary>
        class MergeListItemComparer : IComparer
        {
            // <summary>
            // Compare 2 objects using System.String.Compare()
            // </summary>
            public int Compare(object x, object y)
            {
                MergeListViewItemWrapper left = x as MergeListViewItemWrapper;
                MergeListViewItemWrapper right = y as MergeListViewItemWrapper;

                if (left == null || right == null)
                    throw new ArgumentException("Both comparable objects must be of MergeListViewItemWrapper type");

                // Do the comparison
                return left.CompareTo(right);

            }
        }

        /// <summary>
        /// Default sort routine doesn't do anything with columns, so we ha to create this
        /// wrapper class
        /// </summary>
        class MergeListViewItemWrapper : IComparable
        {
            ListViewItem listViewItem;
            int column;

            public ListViewItem ListViewItem
            {
                get { return listViewItem; }
            }

            public MergeListViewItemWrapper(ListViewItem listViewItem, int column)
            {
                this.listViewItem = listViewItem;
                this.column = column;
            }

            public MergeListViewItemWrapper Clone()
            {
                MergeListViewItemWrapper result = new MergeListViewItemWrapper(listViewItem, column);

                return result;
            }

            // <summary>
            // Compare objects using string comparison.
            // <remarks>
            // Later if we want to add custom comparison methods, implement them here...
            // </remarks>
            // </summary>
            public int CompareTo(object obj)
            {
                MergeListViewItemWrapper a = obj as MergeListViewItemWrapper;

                // Lets decide which field to compare by checking the index
                int h = column;

                // Decimal comparison is used for file sizes, everything else
                // is 'ordinary' string comparison...
                if (h == 2)
                {
                    // Column 2 is the file-size column; it sorts on the raw byte count stored in
                    // the sub-item Tag, not on the formatted text, so 900 KB sorts below 2 MB. The
                    // Tag is a double, so decimal.Parse reads its ToString output in the current
                    // culture.
                    return decimal.Compare(decimal.Parse(listViewItem.SubItems[2].Tag.ToString()),
                        decimal.Parse(a.listViewItem.SubItems[2].Tag.ToString()));
                }
                //this comparison code is provided as-is from Microsoft. This is the ideal code because it ensures that you compare cultures the same way that the culture-aware sorting.
                return StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, false).Compare(listViewItem.SubItems[column].Text, a.listViewItem.SubItems[column].Text);
            }

        }
    }
}
