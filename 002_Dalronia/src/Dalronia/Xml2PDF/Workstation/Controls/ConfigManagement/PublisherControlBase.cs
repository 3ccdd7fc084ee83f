/*
 * Base control for panels that edit a PublisherConfigurationSection. It keeps the section for
 * subclasses, provides an isBusy flag, and exposes a Changed event that subclasses raise through
 * RaiseChanged.
 */
using System;
using System.Windows.Forms;
using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
    class PublisherControlBase : UserControl
    {
        
       protected PublisherConfigurationSection publisher;
       protected bool isBusy = false;
       #region Events and Delegates
        public event EventHandler Changed;
        #endregion
        #region private/protected

        private static void IgnoreChanged(Object sender, EventArgs e)
        {
        }
        #endregion
        public PublisherControlBase()
        {
            // Subscribing a no-op handler means RaiseChanged has a handler to invoke even when no
            // listener is attached.
            this.Changed = new EventHandler(IgnoreChanged);
        }
        protected void RaiseChanged()
        {
            this.Changed.Invoke(this, EventArgs.Empty);
        }
        #region public


        public PublisherControlBase( PublisherConfigurationSection publisher )
        {
            this.publisher = publisher;
            this.Changed = new EventHandler(IgnoreChanged);
        }
        #endregion
        #region protected

        /// <summary>
        /// Empty by default; subclasses override it to redraw from the section.
        /// </summary>
        public virtual void RefreshView()
        {

        }
        #endregion
    }
}
