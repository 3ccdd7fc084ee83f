/*
 * A toolbar strip for a page preview that shows and changes the current page, zoom and page layout
 * mode. It holds the last state received from a PageView's PageChanged event, so
 * setFlowDocumentView must be called before it reflects anything. Buttons, the page box and the
 * zoom box change that state, raise the matching event with it, then refresh the controls through
 * updateState. m_settingText marks the refresh's own text writes so the zoom box's change handler
 * ignores them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Publisher.Controls.Preview
{
	internal class PageFlowNavigator : UserControl
	{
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

		public event ControlItemHandler EventPageNumberChanged;
		public event ControlItemHandler EventPageZoomChanged;
		public event ControlItemHandler EventPageModeChanged;

		private bool m_settingText;
		/// <summary>
		/// Must stay in ascending order: range checks and the enable rules treat the first and last
		/// entries as the minimum and maximum, and incrementZoom scans the array by that order.
		/// </summary>
		private int[] m_zoomValues = {10, 25, 50, 75, 100, 125, 150, 200, 400, 800, 1600};
		private List<Keys> m_consumedKeysList;
		private PageViewState m_state;

		public PageFlowNavigator()
		{
			InitializeComponent();

			foreach(int i in m_zoomValues)
				comboBoxZoom.Items.Add(i.ToString() + "%");

			// Runs before any state has arrived, so the strip is set from m_state's default value.
			updateState(true, true);

			m_consumedKeysList = new List<Keys>(new Keys[] {Keys.Return, Keys.Left, Keys.Right, Keys.Delete, Keys.Back});
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.panelSeparatorBottom = new Panel();
			this.textBoxPageNumber = new TextBox();
			this.panel1 = new Panel();
			this.comboBoxZoom = new ComboBox();
			this.panel2 = new Panel();
			this.buttonContinuousPageMode = new Button();
			this.buttonSinglePageMode = new Button();
			this.buttonZoomOut = new Button();
			this.buttonZoomIn = new Button();
			this.buttonNextPage = new Button();
			this.buttonPreviousPage = new Button();
			this.timer1 = new Timer(this.components);
			this.SuspendLayout();
			//
			// panelSeparatorBottom
			//
			this.panelSeparatorBottom.BackColor = SystemColors.ControlLightLight;
			this.panelSeparatorBottom.Dock = DockStyle.Bottom;
			this.panelSeparatorBottom.Location = new Point(0, 31);
			this.panelSeparatorBottom.MaximumSize = new Size(0, 1);
			this.panelSeparatorBottom.MinimumSize = new Size(0, 1);
			this.panelSeparatorBottom.Name = "panelSeparatorBottom";
			this.panelSeparatorBottom.Size = new Size(500, 1);
			this.panelSeparatorBottom.TabIndex = 3;
			//
			// textBoxPageNumber
			//
			this.textBoxPageNumber.Location = new Point(35, 6);
			this.textBoxPageNumber.Name = "textBoxPageNumber";
			this.textBoxPageNumber.Size = new Size(72, 20);
			this.textBoxPageNumber.TabIndex = 6;
			this.textBoxPageNumber.TextAlign = HorizontalAlignment.Center;
			this.textBoxPageNumber.Enter += new EventHandler(this.textBoxPageNumber_Enter);
			this.textBoxPageNumber.Leave += new EventHandler(this.textBoxPageNumber_Leave);
			this.textBoxPageNumber.KeyPress += new KeyPressEventHandler(this.textBoxPageNumber_KeyPress);
			//
			// panel1
			//
			this.panel1.BackColor = SystemColors.ControlLightLight;
			this.panel1.Location = new Point(145, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(1, 26);
			this.panel1.TabIndex = 9;
			//
			// comboBoxZoom
			//
			this.comboBoxZoom.FlatStyle = FlatStyle.Flat;
			this.comboBoxZoom.FormattingEnabled = true;
			this.comboBoxZoom.Location = new Point(184, 5);
			this.comboBoxZoom.Name = "comboBoxZoom";
			this.comboBoxZoom.Size = new Size(62, 21);
			this.comboBoxZoom.TabIndex = 12;
			this.comboBoxZoom.KeyPress += new KeyPressEventHandler(this.comboBoxZoom_KeyPress);
			this.comboBoxZoom.SelectedValueChanged += new EventHandler(this.comboBoxZoom_SelectedValueChanged);
			//
			// panel2
			//
			this.panel2.BackColor = SystemColors.ControlLightLight;
			this.panel2.Location = new Point(284, 3);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(1, 26);
			this.panel2.TabIndex = 16;
			//
			// buttonContinuousPageMode
			//
			this.buttonContinuousPageMode.FlatAppearance.BorderSize = 0;
			this.buttonContinuousPageMode.FlatStyle = FlatStyle.Flat;
			this.buttonContinuousPageMode.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.continuous_24.png");
			this.buttonContinuousPageMode.Location = new Point(319, 3);
			this.buttonContinuousPageMode.Name = "buttonContinuousPageMode";
			this.buttonContinuousPageMode.Size = new Size(26, 26);
			this.buttonContinuousPageMode.TabIndex = 17;
			this.buttonContinuousPageMode.UseVisualStyleBackColor = false;
			this.buttonContinuousPageMode.Click += new EventHandler(this.buttonContinuousPageMode_Click);
			//
			// buttonSinglePageMode
			//
			this.buttonSinglePageMode.FlatAppearance.BorderSize = 0;
			this.buttonSinglePageMode.FlatStyle = FlatStyle.Flat;
			this.buttonSinglePageMode.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.single_24.png");
			this.buttonSinglePageMode.Location = new Point(287, 3);
			this.buttonSinglePageMode.Name = "buttonSinglePageMode";
			this.buttonSinglePageMode.Size = new Size(26, 26);
			this.buttonSinglePageMode.TabIndex = 15;
			this.buttonSinglePageMode.UseVisualStyleBackColor = false;
			this.buttonSinglePageMode.Click += new EventHandler(this.buttonSinglePageMode_Click);
			//
			// buttonZoomOut
			//
			this.buttonZoomOut.FlatAppearance.BorderSize = 0;
			this.buttonZoomOut.FlatStyle = FlatStyle.Flat;
			this.buttonZoomOut.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.zoomout_24.png");
			this.buttonZoomOut.Location = new Point(252, 3);
			this.buttonZoomOut.Name = "buttonZoomOut";
			this.buttonZoomOut.Size = new Size(26, 26);
			this.buttonZoomOut.TabIndex = 11;
			this.buttonZoomOut.UseVisualStyleBackColor = true;
			this.buttonZoomOut.Click += new EventHandler(this.buttonZoomOut_Click);
			//
			// buttonZoomIn
			//
			this.buttonZoomIn.FlatAppearance.BorderSize = 0;
			this.buttonZoomIn.FlatStyle = FlatStyle.Flat;
			this.buttonZoomIn.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.zoomin_24.png");
			this.buttonZoomIn.Location = new Point(152, 3);
			this.buttonZoomIn.Name = "buttonZoomIn";
			this.buttonZoomIn.Size = new Size(26, 26);
			this.buttonZoomIn.TabIndex = 10;
			this.buttonZoomIn.UseVisualStyleBackColor = true;
			this.buttonZoomIn.Click += new EventHandler(this.buttonZoomIn_Click);
			//
			// buttonNextPage
			//
			this.buttonNextPage.FlatAppearance.BorderSize = 0;
			this.buttonNextPage.FlatStyle = FlatStyle.Flat;
			this.buttonNextPage.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.forward_24.png");
			this.buttonNextPage.Location = new Point(113, 3);
			this.buttonNextPage.Name = "buttonNextPage";
			this.buttonNextPage.Size = new Size(26, 26);
			this.buttonNextPage.TabIndex = 8;
			this.buttonNextPage.UseVisualStyleBackColor = true;
			this.buttonNextPage.Click += new EventHandler(this.buttonNextPage_Click);
			//
			// buttonPreviousPage
			//
			this.buttonPreviousPage.FlatAppearance.BorderSize = 0;
			this.buttonPreviousPage.FlatStyle = FlatStyle.Flat;
			this.buttonPreviousPage.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.back_24.png");
			this.buttonPreviousPage.Location = new Point(3, 3);
			this.buttonPreviousPage.Name = "buttonPreviousPage";
			this.buttonPreviousPage.Size = new Size(26, 26);
			this.buttonPreviousPage.TabIndex = 4;
			this.buttonPreviousPage.UseVisualStyleBackColor = true;
			this.buttonPreviousPage.Click += new EventHandler(this.buttonPreviousPage_Click);
			//
			// timer1
			//
			this.timer1.Interval = 250;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			//
			// PageFlowNavigator
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ControlDarkDark;
			this.Controls.Add(this.buttonContinuousPageMode);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.buttonSinglePageMode);
			this.Controls.Add(this.comboBoxZoom);
			this.Controls.Add(this.buttonZoomOut);
			this.Controls.Add(this.buttonZoomIn);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonNextPage);
			this.Controls.Add(this.textBoxPageNumber);
			this.Controls.Add(this.buttonPreviousPage);
			this.Controls.Add(this.panelSeparatorBottom);
			this.MaximumSize = new Size(0, 32);
			this.MinimumSize = new Size(500, 32);
			this.Name = "PageFlowNavigator";
			this.Size = new Size(500, 32);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void setFlowDocumentView(PageView flowDocumentView)
		{
			// Every PageChanged raised by the view replaces m_state and redraws the strip.
			flowDocumentView.PageChanged += new ControlItemHandler(flowDocumentView_EventStateChanged);
		}

		private void flowDocumentView_EventStateChanged(object sender, PageViewState state)
		{
			m_state = state;
			updateState(true, true);
		}

		private void textBoxPageNumber_Enter(object sender, EventArgs e)
		{
			// While focused, the box shows only the bare page number so it can be typed over;
			// Leave restores the "current/count" form.
			textBoxPageNumber.Text = m_state.CurrentPage.ToString();
			textBoxPageNumber.SelectAll();
		}

		private void textBoxPageNumber_Leave(object sender, EventArgs e)
		{
			textBoxPageNumber.Text = m_state.CurrentPage.ToString() + "/" + m_state.PageCount.ToString();
		}

		private void textBoxPageNumber_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				bool parseError = false;
				int @value = 0;
				try
				{
					@value = int.Parse(textBoxPageNumber.Text);
				}
				catch
				{
					parseError = true;
				}
				// Only whole numbers from 1 to PageCount are accepted, e.g. "7" with 12 pages;
				// "0", "13" or "7/12" fail.
				if(!parseError && @value >= 1 && @value <= m_state.PageCount)
				{
					m_state.CurrentPage = @value;
					if(EventPageNumberChanged != null)
						EventPageNumberChanged(this, m_state);
				}
				else
				{
					// Invalid input flashes the box; timer1_Tick resets the colour after 250 ms.
					textBoxPageNumber.BackColor = Color.LightSalmon;
					timer1.Start();
				}

				// Refills the bare page number and updates only the button states, so the "n/m"
				// text is not written back while the box has focus.
				textBoxPageNumber_Enter(null, null);
				updateState(false, true);
			}
		}

		private void buttonPreviousPage_Click(object sender, EventArgs e)
		{
			m_state.CurrentPage -=1;
			if(EventPageNumberChanged != null)
				EventPageNumberChanged(this, m_state);
			updateState(true, true);
		}

		private void buttonNextPage_Click(object sender, EventArgs e)
		{
			m_state.CurrentPage +=1;
			if(EventPageNumberChanged != null)
				EventPageNumberChanged(this, m_state);
			updateState(true, true);
		}

		private void comboBoxZoom_SelectedValueChanged(object sender, EventArgs e)
		{
			// Set while updateState writes the zoom text, which can raise this event.
			if(m_settingText)
				return;
			setZoom(m_zoomValues[comboBoxZoom.SelectedIndex]);
		}

		private void buttonZoomIn_Click(object sender, EventArgs e)
		{
			if(m_settingText)
				return;
			incrementZoom(false);
		}

		private void buttonZoomOut_Click(object sender, EventArgs e)
		{
			if(m_settingText)
				return;
			incrementZoom(true);
		}

		private void comboBoxZoom_KeyPress(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				bool parseError = false;
				int @value = 0;
				try
				{
					// Accepts "150" or "150%", and any integer from 10 to 1600, not just the
					// listed steps.
					@value = int.Parse(comboBoxZoom.Text.Replace("%", string.Empty));
				}
				catch
				{
					parseError = true;
				}
				if(!parseError && @value >= m_zoomValues[0] && @value <= m_zoomValues[m_zoomValues.Length-1])
				{
					setZoom(@value);
				}
				else
				{
					comboBoxZoom.BackColor = Color.LightSalmon;
					timer1.Start();
					// Resets the zoom box text to the current zoom after rejected input.
					updateState(true, true);
				}
				comboBoxZoom.SelectAll();
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Stop();
			comboBoxZoom.BackColor = SystemColors.Window;
			textBoxPageNumber.BackColor = SystemColors.Window;
		}

		private void buttonSinglePageMode_Click(object sender, EventArgs e)
		{
			setPageMode(ControlPart.SinglePage);
		}

		private void buttonContinuousPageMode_Click(object sender, EventArgs e)
		{
			setPageMode(ControlPart.Continuous);
		}

		private void setPageMode(ControlPart @value)
		{
			// Clicking the already active mode does nothing and raises no event.
			if(m_state.LayoutMode != @value)
			{
				m_state.LayoutMode = @value;
				if(EventPageModeChanged != null)
					EventPageModeChanged(this, m_state);
				updateState(true, true);
			}
		}

		private void setZoom(int @value)
		{
			m_state.Zoom = @value;
			if(EventPageZoomChanged != null)
				EventPageZoomChanged(this, m_state);
			updateState(true, true);
		}

		private void incrementZoom(bool zoomOut)
		{
			int zoomIndex;
			if(zoomOut)
			{
				// Zoom out picks the largest step below the current zoom, e.g. 110 gives 100. Zoom
				// in picks the smallest step above it, e.g. 110 gives 125.
				for(zoomIndex=m_zoomValues.Length-1 ; zoomIndex >= 0 ; zoomIndex--)
				{
					if(m_zoomValues[zoomIndex] < m_state.Zoom)
					{
						break;
					}
				}
			}
			else
			{
				for(zoomIndex=0 ; zoomIndex < m_zoomValues.Length ; zoomIndex++)
				{
					if(m_zoomValues[zoomIndex] > m_state.Zoom)
						break;
				}
			}
			// The zoom buttons are enabled only when the zoom is strictly inside the first and
			// last steps, so each loop finds a step.
			m_state.Zoom = m_zoomValues[zoomIndex];
			if(EventPageZoomChanged != null)
				EventPageZoomChanged(this, m_state);
			updateState(true, true);
		}

		private void updateState(bool changeText, bool changeEnabled)
		{
			// Disables the whole strip while the state is empty.
			this.Enabled = !m_state.IsEmpty;
			if(changeText)
			{
				m_settingText = true;
				textBoxPageNumber.Text = m_state.IsEmpty ? string.Empty : m_state.CurrentPage.ToString() + "/" + m_state.PageCount.ToString();
				comboBoxZoom.Text = m_state.IsEmpty ? string.Empty : m_state.Zoom.ToString() + "%";
				m_settingText = false;

				// The active layout mode's button gets a darker background; the other takes the
				// strip's colour.
				buttonContinuousPageMode.BackColor = m_state.LayoutMode == ControlPart.Continuous ? SystemColors.ControlDark : BackColor;
				buttonSinglePageMode.BackColor = m_state.LayoutMode == ControlPart.SinglePage ? SystemColors.ControlDark : BackColor;
			}
			if(changeEnabled)
			{
				buttonZoomIn.Enabled = m_state.Zoom < m_zoomValues[m_zoomValues.Length-1];
				buttonZoomOut.Enabled = m_state.Zoom > m_zoomValues[0];
				buttonNextPage.Enabled = m_state.CurrentPage < m_state.PageCount;
				buttonPreviousPage.Enabled = m_state.CurrentPage > 1;
			}
		}
	}
}
