/*
 * Immutable value holder that pairs a placed element's bounds with the destination holder that
 * owns it, a drawing factory anchor and a visibility filter for optional content; the constructor
 * sets all four once and the class only reads them back through getters.
 */
using BoundsSpace = Dalronia.IBoxGeometry;
using Dalronia.Publisher.Paging;
using Dalronia.Drawing.OptionalContent;

namespace Dalronia.Drawing.Destinations
{
    class Link : IPlacedElement
    {
        private readonly DrawingFactory anchor;
        private readonly BoundsSpace position;
        private readonly IVisibilityFilter optionalContent;
        private readonly IDestinationHolder owner;

        /// <summary>
        /// References are stored as given with no null checks, so any getter can return null if the
        /// caller passed null.
        /// </summary>
        public Link(BoundsSpace position, IDestinationHolder owner, DrawingFactory anchor, IVisibilityFilter optionalContent)
        {
            this.position = position;
            this.owner = owner;
            this.anchor = anchor;
            this.optionalContent = optionalContent;
        }

        public DrawingFactory Anchor
        {
            get
            {
                return anchor;
            }
        }
        public BoundsSpace Position
        {
            get
            {
                return position;
            }
        }

        public IVisibilityFilter OptionalContent
        {
            get
            {
                return optionalContent;
            }
        }
        public IDestinationHolder Owner
        {
            get
            {
                return owner;
            }
        }
    }
}
