/*
 * Wraps a text field (FT Tx). Both Create overloads set Ff to 0x1000, replacing earlier flags, and
 * only the parameterless one passes its new dictionary to PdfObjectFactory.n0787. Text reads V as
 * either a string or a stream body, and MaxLength reads MaxLen.
 */
namespace Dalronia.Core
{
    using System;
    using System.IO;

    internal class TextField : TextFieldBase
    {
        public TextField(PdfDirectObject obj) : base(obj)
        {
        }

        public static TextField Create()
        {
            PdfDictionary dictionary = PdfObjectFactory.n0333();
            dictionary["FT"] = PdfObjectFactory.n0336("Tx");
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x1000L);
            PdfObjectFactory.n0787(dictionary);
            return new TextField(dictionary);
        }

        public static TextField Create(PdfDictionary dictionary)
        {
            dictionary["FT"] = PdfObjectFactory.n0336("Tx");
            dictionary["Ff"] = PdfObjectFactory.n033B((long) 0x1000L);
            return new TextField(dictionary);
        }

        public string Text
        {
            get
            {
                PdfBaseObject n = this.n0318["V"];
                if (n == null)
                {
                    return null;
                }
                if ((n as PdfString) != null)
                {
                    return (n as PdfString).Value;
                }
                // A stream V is read in chunks of up to 0x10000 (65,536) bytes. Each chunk is
                // copied into the char buffer, and its first read characters are appended. A
                // 70,000-byte stream that returns full chunks takes two reads, 65,536 bytes and
                // then 4,464. An empty stream leaves str null, so Text reads as null.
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
                // The setter always writes V as a string, even when V was a stream before.
                this.n0318["V"] = PdfObjectFactory.n0358(value);
            }
        }

        public int MaxLength
        {
            get
            {
                PdfInteger n = this.n0318["MaxLen"] as PdfInteger;
                if (n == null)
                {
                    // An absent MaxLen reads as int.MaxValue, 2,147,483,647, so callers see no
                    // limit.
                    return 0x7fffffff;
                }
                return n.n02AF;
            }
            set
            {
                this.n0318["MaxLen"] = PdfObjectFactory.n033B(value);
            }
        }
    }
}
