using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Ui.Controls
{
	/// <summary>
	/// Whether a wizard button is shown (or enabled): Default leaves it to the button mode and the
	/// selected page, Yes and No force it.
	/// </summary>
	public enum ButtonSetting
	{
		Default,
		Yes,
		No,
	}

	/// <summary>
	/// Which buttons a WizardControl shows by default: Install (Back/Next, Cancel, Close on the
	/// last page), Configure (Finish on every page) or Controller (tab headers shown, no page header).
	/// </summary>
	public enum ButtonMode
	{
		Install,
		Configure,
		Controller,
	}

	/// <summary>
	/// Back colour an OfficeExtender gives a control.
	/// </summary>
	public enum ExtenderStyle
	{
		Default2,
		Standard,
		Light,
		Dark,
		Shaded,
	}

	/// <summary>
	/// One page of a WizardControl: a tab page with a subtitle shown in the wizard's header, or a
	/// full page that hides the header.
	/// </summary>
	[ToolboxItem(false)]
	public class WizardPage : TabPage
	{
		private bool fullPage;
		private string subTitle = string.Empty;

		public event EventHandler FullPageChanged;
		public event EventHandler SubTitleChanged;
		public event EventHandler ContentChanged;

		public WizardPage()
		{
		}

		/// <summary>
		/// True when the page takes the whole wizard and the header is hidden.
		/// </summary>
		[DefaultValue(false)]
		public bool FullPage
		{
			get { return fullPage; }
			set
			{
				if (fullPage != value)
				{
					fullPage = value;
					OnFullPageChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Text drawn under the wizard's title while this page is shown.
		/// </summary>
		[DefaultValue("")]
		public string SubTitle
		{
			get { return subTitle; }
			set
			{
				if (subTitle != value)
				{
					subTitle = value;
					OnSubTitleChanged(EventArgs.Empty);
				}
			}
		}

		protected virtual void OnFullPageChanged(EventArgs e)
		{
			if (FullPageChanged != null)
				FullPageChanged(this, e);
		}

		protected virtual void OnSubTitleChanged(EventArgs e)
		{
			if (SubTitleChanged != null)
				SubTitleChanged(this, e);
		}

		/// <summary>
		/// A change of the page's title, control, image or colours is a change of its content.
		/// </summary>
		protected override void OnPropertyChanged(Property prop, object oldValue)
		{
			base.OnPropertyChanged(prop, oldValue);
			if (ContentChanged != null)
				ContentChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The pages of a WizardControl; the wizard mirrors its Inserted, Removed and Cleared events
	/// into its tab control.
	/// </summary>
	public class WizardPageCollection : Crownwood.DotNetMagic.Painting.ItemListBase
	{
		public WizardPage Add(WizardPage value)
		{
			List.Add(value);
			return value;
		}

		public void AddRange(WizardPage[] values)
		{
			foreach (WizardPage page in values)
				Add(page);
		}

		public void Remove(WizardPage value)
		{
			List.Remove(value);
		}

		public void Insert(int index, WizardPage value)
		{
			List.Insert(index, value);
		}

		public bool Contains(WizardPage value)
		{
			return List.Contains(value);
		}

		public WizardPage this[int index]
		{
			get { return List[index] as WizardPage; }
		}

		public int IndexOf(WizardPage value)
		{
			return List.IndexOf(value);
		}
	}

	/// <summary>
	/// Design-time support of the WizardControl: its pages belong to it, so they are copied and
	/// deleted together with the control.
	/// </summary>
	internal class WizardControlDesigner : ParentControlDesigner
	{
		public override ICollection AssociatedComponents
		{
			get
			{
				WizardControl control = Control as WizardControl;
				if (control != null)
					return control.Pages;
				return base.AssociatedComponents;
			}
		}
	}
}
