namespace Dalronia.Publisher.Rendering.Graphics {
    /// <summary>
    /// Base class for graphics elements.
    /// </summary>
    internal abstract class GraphicsElement : IGraphicsGroup, System.IDisposable {
        /// <summary>
        /// Disposed flag.
        /// </summary>
        protected bool disposed = false;
        /// <summary>
        /// Gets an element type.
        /// </summary>
        public abstract GraphicsKind Kind { get; }

        /// <summary>
        /// Disposes graphics element and clears all unmanaged resources.
        /// </summary>
        public void Dispose() {
            // There is no finalizer, so cleanup runs only through an explicit Dispose.
            Dispose(true);
        }

        /// <summary>
        /// Disposes graphics element and clears all unmanaged resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // Setting the flag once makes repeated Dispose calls no-ops. Accessors that check it
            // then throw.
            if (disposing && !disposed) {
                disposed = true;
            }
        }
    }
}
