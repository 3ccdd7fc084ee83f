/*
 * A string font object whose text holds one character per byte. It is built from text, a byte
 * array or a whole stream, and GetBytes turns it back into bytes by taking each character's low 8
 * bits. Equality and hashing use the text only, and IsBinary reports the flag set by the
 * two-argument and stream constructors.
 */
using AsciiHelper = Dalronia.Core.CodecUtils;
namespace Dalronia.Fonts
{
    /// <summary>
    /// String object
    /// </summary>
    internal sealed class PsString : IFontObject
    {
        /// <summary>
        /// Type of object
        /// </summary>
        public PdfObjectType Type
        {
            get { return PdfObjectType.String; }
        }

        private bool _fIsTextOnly = false;

        public bool IsBinary
        {
            get { return _fIsTextOnly; }
        }

        private string _s;
        
        public PsString(string s)
        {
            _s = s;
        }

        public PsString(string s, bool fIsTextOnly)
        {
            _s = s;
            _fIsTextOnly = fIsTextOnly;
        }

        public PsString(System.IO.Stream data)
        {
            byte[] buff = new byte[data.Length];
            // Reads the whole stream from its start, whatever its Position was, and sets the flag
            // that IsBinary returns.
            data.Position = 0;
            data.Read(buff, 0, (int)data.Length);

            _s = AsciiHelper.BytesToString(buff);
            _fIsTextOnly = true;
        }

        public IFontObject Clone()
        {
            // Copies only the text; the copy's IsBinary flag is false.
            return new PsString(_s);
        }


        public PsString(byte[] data)
        {
            _s = AsciiHelper.BytesToString(data);
        }

        public char this[int index]
        {
            get
            {
                return _s[index];
            }
        }

        public string Value
        {
            get { return _s; }
            set { _s = value; }
        }

        public override string ToString()
        {
            return _s;
        }

        public byte[] GetBytes()
        {
            int count = _s.Length;

            byte[] rval = new byte[count];
            for (int i = 0; i < count; i++)
            {
                rval[i] = (byte)_s[i];
            }

            return rval;
        }

        /// <summary>
        /// Matches a PsName or a PsString with the same text; the hash is the text's hash, as in
        /// PsName.
        /// </summary>
        public override bool Equals(object o)
        {
            PsName name = o as PsName;
            PsString str = o as PsString;

            if (name == null && str == null)
                return false;

            if (name != null)
                return _s.Equals(name.Value);
            else
                return _s.Equals(str.Value);
        }

        public override int GetHashCode()
        {
            return _s.GetHashCode();
        }

    }

}
