using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Ui.Win32
{
	/// <summary>
	/// Part sizes GetThemePartSize can ask for (the values of the theme API's THEMESIZE).
	/// </summary>
	public enum ThemeClass
	{
		MinimumSize = 0,
		TrueSize = 1,
		DrawSize = 2
	}

	/// <summary>
	/// States of the tree view's item part (part 1 of the "TreeView" class).
	/// </summary>
	public enum ThemeState
	{
		Normal = 1,
		Hot = 2,
		Selected = 3,
		Disabled = 4,
		SelectedNotFocus = 5
	}

	/// <summary>
	/// States of the tree view's expander glyph (part 2 of the "TreeView" class).
	/// </summary>
	public enum ExpanderState
	{
		Closed = 1,
		Open = 2
	}

	/// <summary>
	/// Parts of the "Button" class that draw check marks.
	/// </summary>
	public enum CheckBoxPart
	{
		PushButton = 1,
		RadioButton = 2,
		CheckBox = 3
	}

	/// <summary>
	/// Draws the parts of one visual-style class (such as "TreeView" or "Button") for a control, and
	/// tells the control when the theme is opened, closed or changed.
	/// </summary>
	public class ThemeRenderer : IDisposable
	{
		private const int WM_THEMECHANGED = 0x031A;

		private Control owner;
		private string className;
		private bool opened;

		public event EventHandler ThemeOpened;
		public event EventHandler ThemeClosed;
		public event EventHandler ThemeChanged;

		public ThemeRenderer(Control owner, string className)
		{
			this.owner = owner;
			this.className = className;
			owner.HandleCreated += new EventHandler(OnHandleCreated);
			owner.HandleDestroyed += new EventHandler(OnHandleDestroyed);
			if (owner.IsHandleCreated)
				Open();
		}

		/// <summary>
		/// True when the application draws with visual styles.
		/// </summary>
		public static bool IsAppThemed
		{
			get { return Application.RenderWithVisualStyles; }
		}

		/// <summary>
		/// True while the theme of this class is open and visual styles are on.
		/// </summary>
		public bool ThemesEnabled
		{
			get { return opened && VisualStyleRenderer.IsSupported; }
		}

		public void DrawThemeBackground(Graphics g, Rectangle bounds, int part, int state)
		{
			VisualStyleRenderer renderer = GetRenderer(part, state);
			if (renderer != null)
				renderer.DrawBackground(g, bounds);
		}

		public void DrawThemeBackground(Graphics g, Rectangle bounds, Rectangle clip, int part, int state)
		{
			VisualStyleRenderer renderer = GetRenderer(part, state);
			if (renderer != null)
				renderer.DrawBackground(g, bounds, clip);
		}

		public Size GetThemePartSize(Graphics g, int part, int state, ThemeClass size)
		{
			VisualStyleRenderer renderer = GetRenderer(part, state);
			if (renderer == null)
				return Size.Empty;
			return renderer.GetPartSize(g, (ThemeSizeType)size);
		}

		/// <summary>
		/// The owner passes its messages here: a theme change closes the theme and opens it again.
		/// </summary>
		public void WndProc(ref Message m)
		{
			if (m.Msg == WM_THEMECHANGED)
			{
				Close();
				Open();
				if (ThemeChanged != null)
					ThemeChanged(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			owner.HandleCreated -= new EventHandler(OnHandleCreated);
			owner.HandleDestroyed -= new EventHandler(OnHandleDestroyed);
			Close();
		}

		private VisualStyleRenderer GetRenderer(int part, int state)
		{
			if (!ThemesEnabled)
				return null;
			VisualStyleElement element = VisualStyleElement.CreateElement(className, part, state);
			if (!VisualStyleRenderer.IsElementDefined(element))
				return null;
			return new VisualStyleRenderer(element);
		}

		private void Open()
		{
			if (opened)
				return;
			opened = true;
			if (ThemeOpened != null)
				ThemeOpened(this, EventArgs.Empty);
		}

		private void Close()
		{
			if (!opened)
				return;
			opened = false;
			if (ThemeClosed != null)
				ThemeClosed(this, EventArgs.Empty);
		}

		private void OnHandleCreated(object sender, EventArgs e)
		{
			Open();
		}

		private void OnHandleDestroyed(object sender, EventArgs e)
		{
			Close();
		}
	}
}
