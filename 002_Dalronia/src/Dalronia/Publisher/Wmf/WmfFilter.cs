using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Wmf {
    using Box = Dalronia.BoundingBox;
    /// <summary>
    /// Image step for WMF sources. It either hands the source to the wrapped GDI filter or replays
    /// the metafile records straight onto the canvas.
    /// </summary>
    public class WmfFilter : IDataStep, INamed {
        private GdiImageFilter base_DocumentNodeType;

        public WmfFilter(GdiImageFilter base_DocumentNodeType) {
            this.base_DocumentNodeType = base_DocumentNodeType;
        }

        public string[] Extensions { get { return extensions; } }

        protected string[] extensions = new [] { ".wmf" };
        protected string[] mimeTypes = new string[] { "image/wmf", "image/x-wmf" };

        public string[] MimeTypes { get { return mimeTypes; } }

        public PageBuilder Process(Dalronia.IO.DataSource source, IProcessingContext context, Log log, Box bounds) {
            // When the document configuration asks for WMF rasterization, the wrapped GDI filter
            // does all the work. None of the code below runs.
            if (((Dalronia.Publisher.Configuration.DocumentConfiguration)context.Factory.Settings[Dalronia.Configuration.PageSetting.Document]).RasterizeWmf != false) {
                return base_DocumentNodeType.Process(source, context, log, bounds);
            }

            PageBuilder result = new PageBuilder(source);
            PropertyBinding binding = new PropertyBinding(result, new Box(0, 0, 0, 0));

            // The depth returned here must go back to Close so the box nesting stays balanced.
            int depth = context.Open(bounds, binding);
            // With no canvas, nothing is parsed or drawn, but the box is still opened and closed.
            if (context.Source != null) {
                Dalronia.Drawing.Commands.WmfParser parser = new Dalronia.Drawing.Commands.WmfParser();
                parser.Parse(source.GetStream(), context.Source);
            }
            context.Close(depth);

            return result;
        }

        public string Name { get { return "WMF"; } }
        public bool CanExport { get { return true; } }
    }
}
