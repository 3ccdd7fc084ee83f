/*
 * Value-type record of a view's zoom percent, one-based current page, page count and page mode.
 * Assignment copies it, so changes to a copy reach a view only when assigned back.
 */
using System;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal struct NavigationState
    {
        int _zoom; // NOTE: Масштаб
        int _currentPage; // NOTE: Текущая страница
        int _pageCount; // NOTE: Число страниц
        PageMode _pageMode;

        /// <summary>
        /// A new document starts at page 1, 100% zoom and continuous mode. A default instance has
        /// zero in every number.
        /// </summary>
        public NavigationState(int pageCount)
        {
            _zoom = 100;
            _currentPage = 1;
            _pageMode = PageMode.Continuous;
            _pageCount = pageCount;
        }

        public Int32 Zoom
        {
            get { return _zoom; }
            set { _zoom = value; }
        }

        public Int32 CurrentPage
        {
            get { return _currentPage; }
            set { _currentPage = value; }
        }

        public Int32 PageCount { get { return _pageCount; } }

        /// <summary>
        /// A state built for a document with no pages reports empty, as does a default instance.
        /// </summary>
        public bool IsEmpty
        {
            get { return _pageCount == 0; }
        }

        public PageMode PageMode
        {
            get { return _pageMode; }
            set { _pageMode = value; }
        }
    }
}
