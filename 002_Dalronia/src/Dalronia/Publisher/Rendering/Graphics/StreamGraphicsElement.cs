using System.IO;
using StreamOffset = Dalronia.BoundingBox;

namespace Dalronia.Publisher.Rendering.Graphics {
    /// <summary>
    /// Графический элемент, содержащий поток.
    /// </summary>
    internal class StreamGraphicsElement : GraphicsElement {
        /// <summary>
        /// Stream and position are returned by the accessors until Dispose. Afterwards they throw
        /// ObjectDisposedException.
        /// </summary>
        private Stream stream;
        private readonly StreamOffset position;

        /// <summary>
        /// Конструктор.
        /// </summary>
        internal StreamGraphicsElement(Stream stream, StreamOffset position) {
            this.stream = stream;
            this.position = position;
        }

        /// <summary>
        /// Поток.
        /// </summary>
        public Stream Stream {
            get {
                if (disposed) {
                    throw new System.ObjectDisposedException("GrSwf");
                }
                return stream;
            }
        }

        public StreamOffset Position {
            get {
                if (disposed) {
                    throw new System.ObjectDisposedException("GrSwf");
                }
                return position;
            }
        }

        /// <summary>
        /// Gets an element type.
        /// </summary>
        public override GraphicsKind Kind {
            get { return GraphicsKind.External; }
        }

        /// <summary>
        /// Disposes graphics element and clears all unmanaged resources.
        /// </summary>
        public new void Dispose() {
            // This method hides the base Dispose instead of overriding it. A call through a
            // GraphicsElement reference skips clearing stream.
            stream = null;
            base.Dispose();
        }
    }
}
