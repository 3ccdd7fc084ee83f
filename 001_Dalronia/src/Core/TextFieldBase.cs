/*
 * Holds the variable-text entries shared by text-type fields. DA, Q, DS and RV are read and
 * written directly on the field dictionary, and each reads as null when absent, except Q, which
 * defaults to Left. RichValue, like TextField.Text, accepts either a string or a stream body.
 */
namespace Dalronia.Core
{
    using Dalronia.n0001;
    using System;
    using System.IO;

    internal class TextFieldBase : Field
    {
        public TextFieldBase(PdfDirectObject obj) : base(obj)
        {
        }

        public string DefaultAppearance
        {
            get
            {
                PdfString n = this.n0318["DA"] as PdfString;
                if (n == null)
                {
                    return null;
                }
                return n.Value;
            }
            set
            {
                this.n0318["DA"] = PdfObjectFactory.n0358(value);
            }
        }

        public HorizontalAlign Alignment
        {
            get
            {
                PdfInteger n = this.n0318["Q"] as PdfInteger;
                if (n == null)
                {
                    return HorizontalAlign.Left;
                }
                // An integer outside HorizontalAlign's defined members is cast through unchanged
                // and comes back as an unnamed enum value.
                return (HorizontalAlign) n.n02AF;
            }
            set
            {
                this.n0318["Q"] = PdfObjectFactory.n033B((int) value);
            }
        }

        public string DefaultStyle
        {
            get
            {
                PdfString n = this.n0318["DS"] as PdfString;
                if (n == null)
                {
                    return null;
                }
                return n.Value;
            }
            set
            {
                this.n0318["DS"] = PdfObjectFactory.n0358(value);
            }
        }

        public string RichValue
        {
            get
            {
                PdfBaseObject n = this.n0318["RV"];
                if (n == null)
                {
                    return null;
                }
                if ((n as PdfString) != null)
                {
                    return (n as PdfString).Value;
                }
                // The stream is read in chunks of up to 65,536 bytes. Each chunk is copied into
                // the char buffer, and its first read characters are appended. An empty stream
                // yields null rather than an empty string.
                Stream stream = (n as PdfStream).n031E();
                int num = 0x10000;
                byte[] buffer = new byte[num];
                char[] destination = new char[num];
                string str = null;
                int read;
                while ((read = stream.Read(buffer, 0, num)) != 0)
                {
                    buffer.CopyTo(destination, 0);
                    string str2 = new string(destination, 0, read);
                    str = str + str2;
                }
                return str;
            }
            set
            {
                // The setter writes RV as a string, so a stream value is replaced by text.
                this.n0318["RV"] = PdfObjectFactory.n0358(value);
            }
        }
    }
}
