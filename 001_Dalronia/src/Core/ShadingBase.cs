/*
 * Holds the Domain wrapper shared by shading subclasses; the setter assigns into whatever the
 * virtual Domain getter returns, which subclasses create lazily.
 */
namespace Dalronia.Core
{
    internal class ShadingBase : ResourceWrapper {
        protected Dalronia.n0001.IntervalArray domain;

        public ShadingBase(PdfDirectObject obj) : base(obj) {}

        /// <summary>
        /// Domain
        /// </summary>
        public virtual Dalronia.n0001.IntervalArray Domain
        {
            get { return domain; }
            set { Domain.Assign(value); }
        }
    }
}
