using System;
using System.Text;

using Dalronia.Publisher.Rendering;

namespace Dalronia.Pdf
{
    /// <summary>
    /// Represents graphics state resource.
    /// </summary>
    internal class TransparencyState
    {
        private Dalronia.Publisher.Rendering.GraphicsContext softMask;
        private string name;
        private double fillAlpha = 1.0;
        private double strokeAlpha = 1.0;

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        /// <param name="fillAlpha">non-stroking alpha</param>
        /// <param name="strokeAlpha">stroking alpha</param>
        /// <param name="softMask">Mask.</param>
        public TransparencyState(double fillAlpha, double strokeAlpha, Dalronia.Publisher.Rendering.GraphicsContext softMask)
        {
            this.fillAlpha = fillAlpha;
            this.strokeAlpha = strokeAlpha;
            this.softMask = softMask;
        }

        private void BuildName() {
            StringBuilder builder = new StringBuilder();
            // Double-to-string conversion here follows the current culture, so 0.5 gives "ca0.5"
            // or "ca0,5" depending on the thread's settings.
            builder.Append("ca" + fillAlpha);
            // The builder already holds the "ca" prefix at this point, so the underscore is always
            // added; a name looks like "ca0.5_CA1".
            if (builder.Length != 0)
                builder.Append('_');
            builder.Append("CA" + strokeAlpha);
            name = builder.ToString();
        }

        /// <summary>
        /// Gets resource name of this resource.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is rebuilt on every read, so it tracks later changes to FillAlpha and
                // StrokeAlpha. The soft mask plays no part in it, so two states that differ only
                // by mask get the same name.
                BuildName();
                return name;
            }
        }

        /// <summary>
        /// Gets non-stroking alpha specified for this resource.
        /// </summary>
        public double FillAlpha {
            get { return fillAlpha; }
            set { fillAlpha = value; }
        }

        /// <summary>
        /// Gets stroking alpha specified for this resource.
        /// </summary>
        public double StrokeAlpha {
            get { return strokeAlpha; }
            set { strokeAlpha = value; }
        }

        /// <summary>
        /// Gets mask specified for this resource.
        /// </summary>
        public Dalronia.Publisher.Rendering.GraphicsContext SoftMask
        {
            get { return softMask; }
            set { softMask = value; }
        }

        /// <summary>
        /// Determines whether two objects represents the same value.
        /// </summary>
        /// <param name="obj">object to compare to</param>
        public override bool Equals(object obj) {
            if (!(obj is TransparencyState))
                return false;

            TransparencyState rc = obj as TransparencyState;
            if (fillAlpha != rc.fillAlpha)
                return false;
            if (strokeAlpha != rc.strokeAlpha)
                return false;
            // Masks are compared with their own Equals; the next check covers a null mask on this
            // side against a non-null one on the other.
            if (softMask != null && !softMask.Equals(rc.softMask))
                return false;
            if (softMask == null && rc.SoftMask != null)
                return false;

            return true;
        }

        /// <summary>
        /// Gets hash code of this instance.
        /// </summary>
        public override int GetHashCode()
        {
            if (softMask != null)
                return (int)(fillAlpha * 1000000000 + strokeAlpha * 1000000 + softMask.GetHashCode());
            else
                return (int)(fillAlpha * 1000000000 + strokeAlpha * 1000000);
        }

        /// <summary>
        /// Saves this graphics state resource to pdf content.
        /// </summary>
        /// <param name="writer">pdf content</param>
        public void Save(PdfWriter writer) {
            writer.BeginObject();
            writer.Dictionary.AddName("/Type", "/ExtGState");
            writer.Dictionary.AddNumber("/ca", fillAlpha);
            writer.Dictionary.AddNumber("/CA", strokeAlpha);
            // The blend mode, overprint and stroke-adjust entries are fixed; only the two alphas
            // and the soft mask vary between resources.
            writer.Dictionary.AddName("/BM", "/Compatible");
            writer.Dictionary.AddBoolean("/AIS", false);
            writer.Dictionary.AddBoolean("/OP", false);
            writer.Dictionary.AddBoolean("/op", false);
            writer.Dictionary.AddBoolean("/SA", true);
            writer.Dictionary.AddNumber("/OPM", 1);
            // When there is no mask, /None is written explicitly.
            if (softMask != null)
                writer.Dictionary.AddObject("/SMask", softMask);
            else
                writer.Dictionary.AddName("/SMask", "/None");
            writer.Dictionary.Close();
        }
    }
}
