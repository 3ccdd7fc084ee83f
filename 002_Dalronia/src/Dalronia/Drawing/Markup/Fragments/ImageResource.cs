/*
 * Pairs a layout shape with the page builder that owns it and treats the pair as a value: equality
 * and hashing both depend on the owner and the fragment together, and the text form prints the
 * fragment after a "goto:" prefix.
 */
using System;
using Dalronia.Publisher.Layout;
using IStyled = Dalronia.Drawing.Layout.IStyled;
using Fragment = Dalronia.Drawing.Layout.ShapeBase;

namespace Dalronia.Drawing.Markup.Fragments
{
    public class ImageResource : IStyled
    {
        private readonly Fragment fragment;
        private readonly PageBuilder owner;

        public ImageResource(Fragment fragment, PageBuilder owner)
        {
            this.fragment = fragment;
            this.owner = owner;
        }

        public Fragment Fragment
        {
            get { return fragment; }
        }

        public PageBuilder Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Reference checks short-circuit first; the static Equals calls also accept a null owner
        /// or fragment on either side.
        /// </summary>
        public bool Equals(ImageResource other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            return Equals(owner, other.owner) && Equals(fragment, other.fragment);
        }

        public override bool Equals(Object obj)
        {
            // Any object that is not an ImageResource becomes null through the cast and so
            // compares unequal.
            return Equals(obj as ImageResource);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields that Equals compares, so equal instances get equal hashes.
            return Utils.GetHashCode(owner) ^ fragment.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("goto:{0}", fragment);
        }
    }
}
