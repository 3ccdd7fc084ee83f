/*
 * A toolbar control for paging, zooming and switching page mode, driven by a NavigationState that
 * a bound navigator pushes through OnStateChange. Each push stores the state and refreshes the
 * page box, the zoom combo, the mode-button highlight and the enabled state of the buttons. User
 * actions change fields of that same stored state, raise PageChanged, ZoomChanged or
 * PageModeChanged with it, and then refresh the controls. The updating flag is set while
 * UpdateControls writes control text, so the zoom handlers ignore changes the code made itself.
 * Invalid typed input tints the field LightSalmon until a 250 ms timer tick restores the window
 * colour.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class PageFlowNavigator : UserControl
    {
        /// <summary>
        /// The last state received from the navigator. Every handler reads and changes it, and it
        /// is the argument passed to all three events.
        /// </summary>
        private NavigationState currentState;
        /// <summary>
        /// True only while UpdateControls writes the page and zoom text. The zoom combo and zoom
        /// buttons return early while it is set.
        /// </summary>
        private bool updating;
        private List<Keys> validKeys;
        public event PageChangedHandler ZoomChanged;
        public event PageChangedHandler PageChanged;
        public event PageChangedHandler PageModeChanged;
        /// <summary>
        /// Zoom presets in ascending order. The first and last entries bound typed zoom values and
        /// decide whether the zoom buttons are enabled, and ZoomStep walks this array.
        /// </summary>
        private int[] availableZooms = { 10, 25, 50, 75, 100, 125, 150, 200, 400, 800, 1600 };

        private IContainer components;
        private Panel panelSeparatorBottom;
        private Button buttonPreviousPage;
        private TextBox textBoxPageNumber;
        private Button buttonNextPage;
        private Panel panel1;
        private Button buttonZoomIn;
        private Button buttonZoomOut;
        private ComboBox comboBoxZoom;
        private Button buttonSinglePageMode;
        private Panel panel2;
        private Button buttonContinuousPageMode;
        private Timer timer1;

        public PageFlowNavigator()
        {
            InitializeComponent();
            // Items are added in array order, so combo index i means availableZooms[i];
            // comboBoxZoom_SelectedValueChanged depends on this.
            foreach (int zoom in availableZooms)
            {
                comboBoxZoom.Items.Add(zoom.ToString() + "%");
            }

            UpdateControls(true, true);

            var keys = new Keys[] { Keys.Return, Keys.Left, Keys.Right, Keys.Delete, Keys.Back };
            validKeys = new List<Keys>(keys);
        }
        public void BindNavigator(INavigator navigator)
        {
            // From now on, every navigator state change replaces currentState and redraws the
            // toolbar.
            navigator.StateChanged += OnStateChange;
        }
        private void OnStateChange(object sender, NavigationState target)
        {
            currentState = target;
            UpdateControls(true, true);
        }

        private void textBoxPageNumber_Enter(object sender, System.EventArgs e)
        {
            // While focused, the box shows only the page number, fully selected so typing replaces
            // it. Leave restores the "page/count" form, for example "3/12".
            textBoxPageNumber.Text = currentState.CurrentPage.ToString();
            textBoxPageNumber.SelectAll();
        }
        private void textBoxPageNumber_Leave(object sender, System.EventArgs e)
        {
            textBoxPageNumber.Text = currentState.CurrentPage.ToString() + "/" + currentState.PageCount.ToString();
        }
        private void textBoxPageNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only Enter acts. Non-numeric or overflowing text makes int.Parse throw, and that
            // sets failed. With PageCount 12, "12" is accepted while "0" or "13" tint the box.
            if (e.KeyChar == '\r')
            {
                bool failed = false;
                int enteredPage = 0;
                try
                {
                    enteredPage = int.Parse(textBoxPageNumber.Text);
                }
                catch
                {
                    failed = true;
                }

                if (!failed && enteredPage >= 1 && enteredPage <= currentState.PageCount)
                {
                    currentState.CurrentPage = enteredPage;
                    if (PageChanged != null) PageChanged.Invoke(this, currentState);
                }
                else
                {
                    textBoxPageNumber.BackColor = Color.LightSalmon;
                    timer1.Start();
                }

                // Whether the input was accepted or not, the box is reset to the current page
                // number and reselected. updateText is false, so the box keeps its focused form
                // and only the buttons are refreshed.
                textBoxPageNumber_Enter(null, null);
                UpdateControls(false, true);
            }
        }
        private void buttonPreviousPage_Click(object sender, System.EventArgs e)
        {
            // UpdateControls enables this button only when CurrentPage > 1. The order is: change
            // the page, notify listeners, then refresh.
            currentState.CurrentPage--;
            if (PageChanged != null)
            {
                PageChanged(this, currentState);
            }
            UpdateControls(true, true);
        }
        private void buttonNextPage_Click(object sender, System.EventArgs e)
        {
            currentState.CurrentPage++;
            if (PageChanged != null)
            {
                PageChanged(this, currentState);
            }
            UpdateControls(true, true);
        }
        private void comboBoxZoom_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // Skips the change event raised when UpdateControls writes comboBoxZoom.Text.
            if (updating)
            {
                return;
            }
            Zoom(availableZooms[comboBoxZoom.SelectedIndex]);
        }
        private void buttonZoomIn_Click(object sender, System.EventArgs e)
        {
            if (updating)
            {
                return;
            }
            ZoomStep(false);
        }
        private void buttonZoomOut_Click(object sender, System.EventArgs e)
        {
            if (updating)
            {
                return;
            }
            ZoomStep(true);
        }
        private void comboBoxZoom_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                bool failed = false;
                int percent = 0;
                try
                {
                    // Both "150%" and "150" parse. Any value from 10 to 1600 inclusive is
                    // accepted, not only presets; for example "130" calls Zoom(130).
                    percent = int.Parse(comboBoxZoom.Text.Replace("%", string.Empty));
                }
                catch
                {
                    failed = true;
                }
                if (!failed && percent >= availableZooms[0] && percent <= availableZooms[availableZooms.Length - 1])
                {
                    Zoom(percent);
                }
                else
                {
                    comboBoxZoom.BackColor = Color.LightSalmon;
                    timer1.Start();
                    // After a rejected entry, the combo text is rewritten to the current zoom.
                    UpdateControls(true, true);
                }
                comboBoxZoom.SelectAll();
            }
        }
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Stopping on the first tick makes the tint last a single 250 ms interval.
            timer1.Stop();
            comboBoxZoom.BackColor = SystemColors.Window;
            textBoxPageNumber.BackColor = SystemColors.Window;
        }
        private void buttonSinglePageMode_Click(object sender, System.EventArgs e)
        {
            ChangePageMode(PageMode.SinglePage);
        }
        private void buttonContinuousPageMode_Click(object sender, System.EventArgs e)
        {
            ChangePageMode(PageMode.Continuous);
        }
        private void ChangePageMode(PageMode mode)
        {
            // Choosing the mode already active does nothing and raises no event.
            if (currentState.PageMode != mode)
            {
                currentState.PageMode = mode;
                if (PageModeChanged != null)
                {
                    PageModeChanged(this, currentState);
                }
                UpdateControls(true, true);
            }
        }
        private void Zoom(int percent)
        {
            currentState.ZoomPercent = percent;
            if (ZoomChanged != null)
            {
                ZoomChanged(this, currentState);
            }
            UpdateControls(true, true);
        }
        /// <summary>
        /// Zooming out picks the largest preset below the current zoom, and zooming in picks the
        /// smallest preset above it. This also works for typed values between presets: at 130, out
        /// gives 125 and in gives 150; at 100, out gives 75 and in gives 125.
        /// </summary>
        private void ZoomStep(bool zoomOut)
        {
            int dlg;
            if (zoomOut)
            {
                for (dlg = availableZooms.Length - 1; dlg >= 0; dlg--)
                {
                    if (availableZooms[dlg] < currentState.ZoomPercent) break;
                }
            }
            else
            {
                for (dlg = 0; dlg < availableZooms.Length; dlg++)
                {
                    if (availableZooms[dlg] > currentState.ZoomPercent) break;
                }
            }
            currentState.ZoomPercent = availableZooms[dlg];
            if (ZoomChanged != null)
            {
                ZoomChanged(this, currentState);
            }
            UpdateControls(true, true);
        }

        /// <summary>
        /// An empty state disables the whole control and blanks both texts. updateText rewrites the
        /// texts under the updating flag and gives the active mode button ControlDark while the
        /// other takes the control's BackColor. updateButtons sets enabled states from the bounds:
        /// at 1600% zoom-in is disabled, and on page 1 previous is disabled.
        /// </summary>
        private void UpdateControls(bool updateText, bool updateButtons)
        {
            Enabled = !currentState.IsEmpty;

            if (updateText)
            {
                updating = true;
                textBoxPageNumber.Text = currentState.IsEmpty ? string.Empty : currentState.CurrentPage.ToString() + "/" + currentState.PageCount.ToString();
                comboBoxZoom.Text = currentState.IsEmpty ? string.Empty : currentState.ZoomPercent.ToString() + "%";
                updating = false;
                
                buttonContinuousPageMode.BackColor = currentState.PageMode == PageMode.Continuous ? SystemColors.ControlDark : BackColor;
                buttonSinglePageMode.BackColor = currentState.PageMode == PageMode.SinglePage ? SystemColors.ControlDark : BackColor;
            }

            if (updateButtons)
            {
                buttonZoomIn.Enabled = currentState.ZoomPercent < availableZooms[availableZooms.Length - 1];
                buttonZoomOut.Enabled = currentState.ZoomPercent > availableZooms[0];
                buttonNextPage.Enabled = currentState.CurrentPage < currentState.PageCount;
                buttonPreviousPage.Enabled = currentState.CurrentPage > 1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Disposing components also disposes timer1, which was created in that container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and wires the child controls and sets the tint timer to 250 ms. The control's
        /// height is fixed at 32 pixels, with a minimum width of 500.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            panelSeparatorBottom = new Panel();
            textBoxPageNumber = new TextBox();
            panel1 = new Panel();
            comboBoxZoom = new ComboBox();
            panel2 = new Panel();
            buttonContinuousPageMode = new Button();
            buttonSinglePageMode = new Button();
            buttonZoomOut = new Button();
            buttonZoomIn = new Button();
            buttonNextPage = new Button();
            buttonPreviousPage = new Button();
            timer1 = new Timer(components);
            SuspendLayout();
            // 
            // panelSeparatorBottom
            // 
            panelSeparatorBottom.BackColor = SystemColors.ControlLightLight;
            panelSeparatorBottom.Dock = DockStyle.Bottom;
            panelSeparatorBottom.Location = new Point(0, 31);
            panelSeparatorBottom.MaximumSize = new Size(0, 1);
            panelSeparatorBottom.MinimumSize = new Size(0, 1);
            panelSeparatorBottom.Name = "panelSeparatorBottom";
            panelSeparatorBottom.Size = new Size(500, 1);
            panelSeparatorBottom.TabIndex = 3;
            // 
            // textBoxPageNumber
            // 
            textBoxPageNumber.Location = new Point(35, 6);
            textBoxPageNumber.Name = "textBoxPageNumber";
            textBoxPageNumber.Size = new Size(72, 20);
            textBoxPageNumber.TabIndex = 6;
            textBoxPageNumber.TextAlign = HorizontalAlignment.Center;
            textBoxPageNumber.Enter += textBoxPageNumber_Enter;
            textBoxPageNumber.Leave += textBoxPageNumber_Leave;
            textBoxPageNumber.KeyPress += textBoxPageNumber_KeyPress;
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.ControlLightLight;
            panel1.Location = new Point(145, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(1, 26);
            panel1.TabIndex = 9;
            // 
            // comboBoxZoom
            // 
            comboBoxZoom.FlatStyle = FlatStyle.Flat;
            comboBoxZoom.FormattingEnabled = true;
            comboBoxZoom.Location = new Point(184, 5);
            comboBoxZoom.Name = "comboBoxZoom";
            comboBoxZoom.Size = new Size(62, 21);
            comboBoxZoom.TabIndex = 12;
            comboBoxZoom.KeyPress += comboBoxZoom_KeyPress;
            comboBoxZoom.SelectedValueChanged += comboBoxZoom_SelectedValueChanged;
            // 
            // panel2
            // 
            panel2.BackColor = SystemColors.ControlLightLight;
            panel2.Location = new Point(284, 3);
            panel2.Name = "panel2";
            panel2.Size = new Size(1, 26);
            panel2.TabIndex = 16;
            // 
            // buttonContinuousPageMode
            // 
            buttonContinuousPageMode.FlatAppearance.BorderSize = 0;
            buttonContinuousPageMode.FlatStyle = FlatStyle.Flat;
            buttonContinuousPageMode.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.continuous_24.png");
            buttonContinuousPageMode.Location = new Point(319, 3);
            buttonContinuousPageMode.Name = "buttonContinuousPageMode";
            buttonContinuousPageMode.Size = new Size(26, 26);
            buttonContinuousPageMode.TabIndex = 17;
            buttonContinuousPageMode.UseVisualStyleBackColor = false;
            buttonContinuousPageMode.Click += buttonContinuousPageMode_Click;
            // 
            // buttonSinglePageMode
            // 
            buttonSinglePageMode.FlatAppearance.BorderSize = 0;
            buttonSinglePageMode.FlatStyle = FlatStyle.Flat;
            buttonSinglePageMode.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.single_24.png");
            buttonSinglePageMode.Location = new Point(287, 3);
            buttonSinglePageMode.Name = "buttonSinglePageMode";
            buttonSinglePageMode.Size = new Size(26, 26);
            buttonSinglePageMode.TabIndex = 15;
            buttonSinglePageMode.UseVisualStyleBackColor = false;
            buttonSinglePageMode.Click += buttonSinglePageMode_Click;
            // 
            // buttonZoomOut
            // 
            buttonZoomOut.FlatAppearance.BorderSize = 0;
            buttonZoomOut.FlatStyle = FlatStyle.Flat;
            buttonZoomOut.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.zoomout_24.png");
            buttonZoomOut.Location = new Point(252, 3);
            buttonZoomOut.Name = "buttonZoomOut";
            buttonZoomOut.Size = new Size(26, 26);
            buttonZoomOut.TabIndex = 11;
            buttonZoomOut.UseVisualStyleBackColor = true;
            buttonZoomOut.Click += buttonZoomOut_Click;
            // 
            // buttonZoomIn
            // 
            buttonZoomIn.FlatAppearance.BorderSize = 0;
            buttonZoomIn.FlatStyle = FlatStyle.Flat;
            buttonZoomIn.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.zoomin_24.png");
            buttonZoomIn.Location = new Point(152, 3);
            buttonZoomIn.Name = "buttonZoomIn";
            buttonZoomIn.Size = new Size(26, 26);
            buttonZoomIn.TabIndex = 10;
            buttonZoomIn.UseVisualStyleBackColor = true;
            buttonZoomIn.Click += buttonZoomIn_Click;
            // 
            // buttonNextPage
            // 
            buttonNextPage.FlatAppearance.BorderSize = 0;
            buttonNextPage.FlatStyle = FlatStyle.Flat;
            buttonNextPage.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.forward_24.png");
            buttonNextPage.Location = new Point(113, 3);
            buttonNextPage.Name = "buttonNextPage";
            buttonNextPage.Size = new Size(26, 26);
            buttonNextPage.TabIndex = 8;
            buttonNextPage.UseVisualStyleBackColor = true;
            buttonNextPage.Click += buttonNextPage_Click;
            // 
            // buttonPreviousPage
            // 
            buttonPreviousPage.FlatAppearance.BorderSize = 0;
            buttonPreviousPage.FlatStyle = FlatStyle.Flat;
            buttonPreviousPage.Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.back_24.png");
            buttonPreviousPage.Location = new Point(3, 3);
            buttonPreviousPage.Name = "buttonPreviousPage";
            buttonPreviousPage.Size = new Size(26, 26);
            buttonPreviousPage.TabIndex = 4;
            buttonPreviousPage.UseVisualStyleBackColor = true;
            buttonPreviousPage.Click += buttonPreviousPage_Click;
            // 
            // timer1
            // 
            timer1.Interval = 250;
            timer1.Tick += timer1_Tick;
            // 
            // PageFlowNavigator
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlDarkDark;
            Controls.Add(buttonContinuousPageMode);
            Controls.Add(panel2);
            Controls.Add(buttonSinglePageMode);
            Controls.Add(comboBoxZoom);
            Controls.Add(buttonZoomOut);
            Controls.Add(buttonZoomIn);
            Controls.Add(panel1);
            Controls.Add(buttonNextPage);
            Controls.Add(textBoxPageNumber);
            Controls.Add(buttonPreviousPage);
            Controls.Add(panelSeparatorBottom);
            MaximumSize = new Size(0, 32);
            MinimumSize = new Size(500, 32);
            Name = "PageFlowNavigator";
            Size = new Size(500, 32);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
