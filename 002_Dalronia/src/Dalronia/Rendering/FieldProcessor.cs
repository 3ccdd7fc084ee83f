/*
 * Field formatter that hands a canvas and a field index, together with the base formatter's BBox,
 * to the IFieldProcessor it wraps.
 */
using System;
using Dalronia.Publisher.n2259;
using Dalronia.Publisher.Documents;

namespace Dalronia.Rendering
{
    internal class FieldProcessor : BaseFieldFormatter
    {
        IFieldProcessor fieldProcessor;
        public FieldProcessor(RenderOptions renderOptions, ExportOptions exportOptions) : base(renderOptions, exportOptions)
        {
        }
        public FieldProcessor(RenderOptions renderOptions, ExportOptions exportOptions, ExportOptions parentOptions, Object state) : base(renderOptions, exportOptions, parentOptions, state)
        {
        }
        /// <summary>
        /// Only this constructor stores a processor, and it calls n6430 on it at once, so a null
        /// argument throws here.
        /// </summary>
        public FieldProcessor(RenderOptions renderOptions, ExportOptions exportOptions, IFieldProcessor fieldProcessor) : base(renderOptions, exportOptions)
        {
            this.fieldProcessor = fieldProcessor;
            fieldProcessor.n6430();
        }
        public void Process(IPublisherCanvas canvas, int index)
        {
            // BBox comes from the base formatter and is read at call time.
            fieldProcessor.Process(canvas, BBox, index);
        }
    }
}
