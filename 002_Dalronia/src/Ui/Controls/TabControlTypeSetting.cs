using System;

namespace Ui.Controls
{
	/// <summary>
	/// Defines the information used to create a DotNetMagic tab control.
	/// </summary>
	public class TabControlTypeSetting
	{
		private Type tabControlType;

		/// <summary>
		/// Initialize a new instance of the TabControlTypeSetting class.
		/// </summary>
		public TabControlTypeSetting()
		{
			// The default is TabControl itself. The setter would reject that type, because
			// IsSubclassOf is false for the type itself.
			tabControlType = typeof(TabControl);
		}
		
		/// <summary>
		/// Gets and sets the type of tab control to create.
		/// </summary>
		public Type TabControlType
		{
			get { return tabControlType; }
			set 
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// Only strict subclasses pass, so assigning typeof(TabControl) back throws.
				if (!value.IsSubclassOf(typeof(TabControl)))
					throw new ApplicationException("Type must derive from the DotNetMagic TabControl");
				tabControlType = value;
			}
		}
	}
}
