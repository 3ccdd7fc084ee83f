/*
 * Stream handler that turns down every stream: Handle always returns false.
 */
using Dalronia.Pdf;
using Dalronia.Transforms.Handlers;
namespace Dalronia.Transforms.Handlers {
    internal class NoOpTransformHandler: IStreamHandler {
        public bool Handle(PdfStream stream) { return false; }
    }
}
