/*
 * Wraps a TransformParams dictionary, exposing its P entry as a Binding policy and its V entry as
 * a version number.
 */
using Dalronia.Pdf;
using Dalronia.Transforms.Handlers;
namespace Dalronia.Pdf {
    internal class PolicyTransformParams: ActionBase {
        public static ActionBase Factory(PdfDirectObject source) { return new PolicyTransformParams(source); }
        public PolicyTransformParams(PdfDirectObject source) : base(source) {}
        public string Type                  { get { return "TransformParams"; } }
        public Binding Policy {
            get {
                // P reads as Binding.None when the entry is missing or is not a PdfNumber2.
                PdfNumber2 number = Dictionary["P"] as PdfNumber2;
                return (number == null) ? Binding.None : (Binding) number.Precision;
            }
            set { Dictionary["P"] = PdfFactory.CreateInteger((int) value); }
        }
        public double Version {
            get {
                // V reads as 1 when the entry is missing or is not a PdfInteger.
                PdfInteger number = Dictionary["V"] as PdfInteger;
                return (number == null) ? 1D : number.Ratio;
            }
            set { Dictionary["V"] = PdfFactory.CreateReal(value); }
        }
    }
}
