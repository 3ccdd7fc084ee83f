/*
 * A name font object whose text and whose flag, read and set as IsExecutable, can both change
 * after creation; equality and hashing use the text alone.
 */
namespace Dalronia.Fonts
{
    /// <summary>
    /// Name object
    /// </summary>
    internal sealed class PsName : IFontObject
    {
        /// <summary>
        /// Type of object
        /// </summary>
        public PdfObjectType Type
        {
            get { return PdfObjectType.Name; }
        }

        private string _s;
        private bool _fIsName = false;

        public PsName(string s)
        {
            _s = s;
        }

        public IFontObject Clone()
        {
            return new PsName(_s, _fIsName);
        }

        public PsName(string s, bool fIsName)
        {
            _s = s;
            _fIsName = fIsName;
        }

        public string Value
        {
            get { return _s; }
            set { _s = value; }
        }

        public bool IsExecutable
        {
            get { return _fIsName; }
            set { _fIsName = value; }
        }

        public override string ToString()
        {
            return _s;
        }

        /// <summary>
        /// Only the text is compared, so names differing just in the IsExecutable flag are equal
        /// and collide as PsDictionary keys; changing Value while the name is a key leaves it
        /// stored under its old hash.
        /// </summary>
        public override bool Equals(object o)
        {
            PsName name = o as PsName;

            if (name == null)
                return false;
            else
                return _s.Equals(name.Value);
        }

        public override int GetHashCode()
        {
            return _s.GetHashCode();
        }

    }

}
