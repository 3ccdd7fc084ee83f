/*
 * Holds the tab strip type to create, defaulting to TabStripPanel, and defines the tab event
 * arguments with a writable Cancel flag.
 */
using System;
using System.Windows.Forms;

namespace Ui.Controls
{
	internal class TabTypeSelector
	{
		private System.Type tabType;

		public TabTypeSelector()
		{
            tabType = typeof(TabStripPanel);
        }

        public System.Type TabType
        {
            get{return tabType;}
            set
            {
                // Null is rejected, as is any type not strictly derived from TabStripPanel;
                // IsSubclassOf is false for the type itself, so assigning typeof(TabStripPanel)
                // throws even though it is the default.
                if (value == null)
                    throw new ArgumentNullException("value");

                // Ensure type derives from the expected type
                Type baseType = typeof(TabStripPanel);
                if (!value.IsSubclassOf(baseType))
                    throw new ApplicationException("Type must derive from the DotNetMagic TabControl");

                tabType = value;
            }
        }
    }

    internal class TabEventArgs
    {
        private TabLeaf sender;
		private TabStripPanel tab;
		private DocumentTab page;
		private bool cancel;

		public TabEventArgs(TabLeaf sender, TabStripPanel tab, DocumentTab page)
		{
			this.sender = sender;
			this.tab = tab;
			this.page = page;
			// Cancel starts false; handlers may set it to true.
			cancel = false;
		}
		
		public TabLeaf Sender
		{
			get{return sender;}
		}
		
		public TabStripPanel Tab
		{
			get{return tab;}
		}
		
		public DocumentTab Page
		{
			get{return page;}
		}
		
		public bool Cancel 
		{
			get{return cancel;}
			set{cancel = value;}
		}
	}
}
