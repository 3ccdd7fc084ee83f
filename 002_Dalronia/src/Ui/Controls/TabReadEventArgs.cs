/*
 * Carries the page being restored and the XML reader handed in for it; Cancel starts false and is
 * writable so a handler can request cancellation.
 */
using System.Xml;

namespace Ui.Controls
{
    internal class TabReadEventArgs
    {
        private DocumentTab page;
        private XmlTextReader reader;
        private bool cancel;

        public TabReadEventArgs(DocumentTab page, XmlTextReader xmlIn)
        {
            this.page = page;
            reader = xmlIn;
            cancel = false;
        }

        public DocumentTab Page
        {
            get{return page;}
        }

        public XmlTextReader Reader
        {
            get{return reader;}
        }

        public bool Cancel 
        {
            get{return cancel;}
            set{cancel = value;}
        }
	}
}
