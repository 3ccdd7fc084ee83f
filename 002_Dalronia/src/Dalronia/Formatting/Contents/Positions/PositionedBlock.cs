/*
 * Holds placement state for a positioned content block: a collapsed flag, an anchor, a wrapping
 * flag fixed at construction, and a map from integer keys to lists of pending layout children.
 * Both the copy constructor, which Clone uses, and CopyFrom rebuild each list in Entries. The copy
 * and its source can then add or remove children independently.
 */
namespace Dalronia.Formatting.Contents.Positions 
{
    using System.Collections.Generic;
    using Dalronia.Formatting.Layout;
    using Dalronia.Collections;

    /// <summary>
    /// Positioned block for contents with continuation.
    /// </summary>
    internal class PositionedBlock : ContentBase 
    {
        /// <summary>
        /// Public mutable state; the copy constructor carries it over, while CopyFrom leaves it
        /// unchanged.
        /// </summary>
        internal bool Collapsed = false;
        internal PositionAnchor Anchor = null;


        /// <summary>
        /// Set only in a constructor and read through Wrapping.
        /// </summary>
        private readonly bool wrapping;

        /// <summary>
        /// Each key maps to its own list instance; copies never share a list with their source.
        /// </summary>
        internal readonly KeyValueMap<int, List<LayoutArea.PendingChild>> Entries = new KeyValueMap<int, List<LayoutArea.PendingChild>>();

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="positionProvider">Another positioned block to base on.</param>
        protected PositionedBlock( PositionedBlock positionProvider )
            : base( positionProvider ) 
        {
            wrapping = positionProvider.wrapping;
            Collapsed = positionProvider.Collapsed;
            Anchor = positionProvider.Anchor;
            foreach( KeyValuePair<int, List<LayoutArea.PendingChild>> pair in positionProvider.Entries )
            {
                Entries.Add( pair.Key, new List<LayoutArea.PendingChild>( pair.Value ) );
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionedBlock"/> class.
        /// </summary>
        public PositionedBlock( ContentNode content, PositionAnchor anchor, List<ContentNode> enclosingContents, bool wrapping ) : base(content, enclosingContents)
        {
            this.wrapping = wrapping;
            this.Anchor = anchor;
        }

        /// <summary>
        /// Copies data from another placer.
        /// </summary>
        /// <param name="other">Another placer.</param>
        public override void CopyFrom( CellPlacer other ) 
        {
            base.CopyFrom( other );
            // The cast throws if other is a different placer type; a null reference passes through
            // as null, so Entries ends up empty.
            PositionedBlock pdfPosProvider = (PositionedBlock)(object)other;
            // Cleared first so keys that exist here but not in other do not survive the copy.
            Entries.Clear();
            if( pdfPosProvider != null ) 
            {
                foreach( KeyValuePair<int, List<LayoutArea.PendingChild>> pair in pdfPosProvider.Entries ) 
                {
                    Entries.Add( pair.Key, new List<LayoutArea.PendingChild>( pair.Value ) );
                }
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override CellPlacer Clone() 
        {
            return  new PositionedBlock( this );
        }


        public bool Wrapping
        {
            get
            {
                return this.wrapping;
            }
        }

    }
}
