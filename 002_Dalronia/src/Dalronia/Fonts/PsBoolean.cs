/*
 * Wraps one mutable boolean as a font object of type Boolean; Clone copies the current value into
 * a new instance and ToString gives the .NET text True or False.
 */
namespace Dalronia.Fonts
{
    internal sealed class PsBoolean : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.Boolean; }
        }

        public IFontObject Clone()
        {
            return new PsBoolean((bool)_f);
        }

        private bool _f;

        internal PsBoolean(bool f)
        {
            _f = f;
        }

        public bool Value
        {
            get { return _f; }
            set { _f = value; }
        }

        public override string ToString()
        {
            return _f.ToString();
        }
    }

}
