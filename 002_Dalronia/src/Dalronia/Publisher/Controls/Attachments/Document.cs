/*
 * Wraps a Publication and builds one Page control per publication page at construction, so pages
 * exist before any view shows them. With a null publication, Pages stays null, which INavigator
 * checks before adding controls.
 */
using System.Collections.Generic;

namespace Dalronia.Publisher.Controls.Attachments
{
    /// <summary> Класс документа</summary>
    internal class Document
    {
        private Publication _publication;
        private List<Page> _pages;

        internal List<Page> Pages
        {
            get { return _pages; }
        }
        internal Publication Publication
        {
            get { return _publication; }
        }

        internal Document(Publication publication)
        {
            _publication = publication;
            CreatePages();
        }

        private void CreatePages()
        {
            if (_publication == null)
                return;

            _pages = new List<Page>();
            // Page indexes are zero-based, from 0 to PageCount - 1.
            for (int i = 0; i < _publication.PageCount; i++)
                _pages.Add(new Page(this, i));
        }

        public BoundingBox GetPageBounds(int pageNumber)
        {
            return null;
        }
    }
}
