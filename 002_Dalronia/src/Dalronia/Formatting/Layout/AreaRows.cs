namespace Dalronia.Formatting.Layout 
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Container for layout areas.
    /// </summary>
    internal class AreaRows : ValueCollectionBase
    {
        /// <summary>
        /// Adds the specified area.
        /// </summary>
        /// <param name="content">Layout area.</param>
        public void Add( LayoutArea content ) 
        {
            internalContents.Add( content );
        }

        /// <summary>
        /// Gets the count of areas.
        /// </summary>
        /// <value>The count of areas.</value>
        public int Count 
        {
            get 
            {
                return internalContents.Count;
            }
        }

        /// <summary>
        /// Gets the next sibling for the specified area.
        /// </summary>
        /// <param name="current">Layout area.</param>
        /// <returns>Layout area or null.</returns>
        public LayoutArea GetNextSibling( LayoutArea current ) 
        {
            // IndexOf uses equality, so if the same area appears twice, the sibling is taken from
            // its first occurrence.
            int index = internalContents.IndexOf( current );
            // Returns null both for an area not in the list and for the last area.
            if( index != -1 && index < internalContents.Count - 1 ) 
            {
                return internalContents[ index + 1 ];
            }
            return null;
        }

        /// <summary>
        /// Gets a layout area by index.
        /// </summary>
        /// <value>Layout area.</value>
        public LayoutArea this[ int index ] 
        {
            get 
            {
                return internalContents[ index ];
            }
        }

        public override IEnumerator<LayoutArea> GetEnumerator() 
        {
            return internalContents.GetEnumerator();
        }
        
        #region privates
        /// <summary>
        /// Layout areas container.
        /// </summary>
        internal readonly List<LayoutArea> internalContents = new List<LayoutArea>();
        #endregion

    }
}
