using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// One page of a TabControl. The page shows either its own child controls or, when Control is
	/// set, that control in its place. Every change of a shown property is reported through
	/// PropertyChanged with the old value, so the owning TabControl can lay out and repaint.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Title")]
	public class TabPage : Panel
	{
		public enum Property
		{
			Title,
			Control,
			ImageIndex,
			ImageList,
			Image,
			Icon,
			Selected,
			ToolTip,
			SelectedBackColor,
			InactiveBackColor,
			SelectedTextColor,
			InactiveTextColor,
			SelectedTextBackColor,
			InactiveTextBackColor,
		}

		public delegate void PropertyChangedHandler(TabPage page, Property prop, object oldValue);

		public event PropertyChangedHandler PropertyChanged;

		private string title;
		private Control control;
		private int imageIndex = -1;
		private ImageList imageList;
		private Image image;
		private Icon icon;
		private bool selected;
		private string toolTipText;
		private Color selectedBackColor = Color.Empty;
		private Color inactiveBackColor = Color.Empty;
		private Color selectedTextColor = Color.Empty;
		private Color inactiveTextColor = Color.Empty;
		private Color selectedTextBackColor = Color.Empty;
		private Color inactiveTextBackColor = Color.Empty;
		private Control startFocus;
		private bool hasBeenShown;
		private string uniqueName = string.Empty;

		public TabPage()
			: this(string.Empty, null)
		{
		}

		public TabPage(string title)
			: this(title, null)
		{
		}

		public TabPage(string title, Control control)
		{
			this.title = title;
			this.control = control;
		}

		protected virtual void OnPropertyChanged(Property prop, object oldValue)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, prop, oldValue);
		}

		[DefaultValue("")]
		[Localizable(true)]
		public string Title
		{
			get { return title; }
			set
			{
				if (title != value)
				{
					string old = title;
					title = value;
					OnPropertyChanged(Property.Title, old);
				}
			}
		}

		/// <summary>
		/// Control shown instead of the page itself; null shows the page's own controls.
		/// </summary>
		[DefaultValue(null)]
		public Control Control
		{
			get { return control; }
			set
			{
				if (control != value)
				{
					Control old = control;
					control = value;
					OnPropertyChanged(Property.Control, old);
				}
			}
		}

		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				if (imageIndex != value)
				{
					int old = imageIndex;
					imageIndex = value;
					OnPropertyChanged(Property.ImageIndex, old);
				}
			}
		}

		[DefaultValue(null)]
		public ImageList ImageList
		{
			get { return imageList; }
			set
			{
				if (imageList != value)
				{
					ImageList old = imageList;
					imageList = value;
					OnPropertyChanged(Property.ImageList, old);
				}
			}
		}

		[DefaultValue(null)]
		public Image Image
		{
			get { return image; }
			set
			{
				if (image != value)
				{
					Image old = image;
					image = value;
					OnPropertyChanged(Property.Image, old);
				}
			}
		}

		[DefaultValue(null)]
		public Icon Icon
		{
			get { return icon; }
			set
			{
				if (icon != value)
				{
					Icon old = icon;
					icon = value;
					OnPropertyChanged(Property.Icon, old);
				}
			}
		}

		/// <summary>
		/// Setting true asks the owning TabControl to select this page.
		/// </summary>
		[DefaultValue(false)]
		public bool Selected
		{
			get { return selected; }
			set
			{
				if (selected != value)
				{
					bool old = selected;
					selected = value;
					OnPropertyChanged(Property.Selected, old);
				}
			}
		}

		[DefaultValue(null)]
		[Localizable(true)]
		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				if (toolTipText != value)
				{
					string old = toolTipText;
					toolTipText = value;
					OnPropertyChanged(Property.ToolTip, old);
				}
			}
		}

		public Color SelectedBackColor
		{
			get { return selectedBackColor; }
			set { SetColor(ref selectedBackColor, value, Property.SelectedBackColor); }
		}

		public Color InactiveBackColor
		{
			get { return inactiveBackColor; }
			set { SetColor(ref inactiveBackColor, value, Property.InactiveBackColor); }
		}

		public Color SelectedTextColor
		{
			get { return selectedTextColor; }
			set { SetColor(ref selectedTextColor, value, Property.SelectedTextColor); }
		}

		public Color InactiveTextColor
		{
			get { return inactiveTextColor; }
			set { SetColor(ref inactiveTextColor, value, Property.InactiveTextColor); }
		}

		public Color SelectedTextBackColor
		{
			get { return selectedTextBackColor; }
			set { SetColor(ref selectedTextBackColor, value, Property.SelectedTextBackColor); }
		}

		public Color InactiveTextBackColor
		{
			get { return inactiveTextBackColor; }
			set { SetColor(ref inactiveTextBackColor, value, Property.InactiveTextBackColor); }
		}

		private void SetColor(ref Color field, Color value, Property prop)
		{
			if (field != value)
			{
				Color old = field;
				field = value;
				OnPropertyChanged(prop, old);
			}
		}

		/// <summary>
		/// Control that gets the focus when the page is shown again.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control StartFocus
		{
			get { return startFocus; }
			set { startFocus = value; }
		}

		/// <summary>
		/// Whether the owning TabControl has shown the page since it was added.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasBeenShown
		{
			get { return hasBeenShown; }
			set { hasBeenShown = value; }
		}

		/// <summary>
		/// Name that identifies the page when a TabbedGroupsControl layout is saved and loaded.
		/// </summary>
		[DefaultValue("")]
		public string UniqueName
		{
			get { return uniqueName; }
			set { uniqueName = value; }
		}
	}
}
