/*
 * Pairs the page being saved with the XML writer it goes to, both fixed at construction and
 * exposed read-only.
 */
using System.Xml;

namespace Ui.Controls
{
    internal class TabWriteEventArgs
    {
        private DocumentTab page;
        private XmlTextWriter writer;

        public TabWriteEventArgs(DocumentTab page, XmlTextWriter xmlOut)
        {
            this.page = page;
            writer = xmlOut;
        }

        public DocumentTab Page
        {
            get{return page;}
        }

		public XmlTextWriter Writer
		{
			get{return writer;}
		}
    }
}
