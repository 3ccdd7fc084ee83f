/*
 * Extracts the font name from the first comment line of a Type 1 font when that line starts with
 * one of the two recognised header marks, and can rewrite the line after a prefix is added to the
 * name.
 */
namespace Dalronia.Binary
{
    using System;
    using System.Collections.Generic;

    internal class Type1FontHeader
    {
        private bool isHeaderParsed = false;
        private List<string> comments;
        private string fontName = "";
        private string headerPrefix;
        private string headerSuffix;

        /// <summary>
        /// The line is split at the first ':' and the last space: '%!PS-AdobeFont-1.0: Foo 001.000'
        /// gives prefix '%!PS-AdobeFont-1.0: ', name 'Foo' and suffix ' 001.000'. On a line with no
        /// space, the backward scan runs past the start and throws; the catch turns this into an
        /// unparsed header with an empty name.
        /// </summary>
        public Type1FontHeader(List<string> comments)
        {
            this.comments = comments;
            if (comments.Count != 0)
            {
                string str = comments[0];
                if (str.StartsWith("%!FontType1") || str.StartsWith("%!PS-AdobeFont"))
                {
                    try
                    {
                        this.isHeaderParsed = true;
                        str = str.Trim();
                        int index = str.IndexOf(':') + 1;
                        int length = str.Length - 1;
                        while (str[length] != ' ')
                        {
                            length--;
                        }
                        this.headerPrefix = str.Substring(0, index) + ' ';
                        this.headerSuffix = str.Substring(length, str.Length - length);
                        this.fontName = str.Substring(index, length - index);
                        this.fontName = this.fontName.Trim();
                    }
                    catch
                    {
                        this.isHeaderParsed = false;
                        this.fontName = "";
                    }
                }
            }
        }

        public List<string> Comments
        {
            get
            {
                return this.comments;
            }
        }

        public string FontName
        {
            get
            {
                return this.fontName;
            }
        }

        /// <summary>
        /// Does nothing unless the header was parsed. Otherwise comments[0] is rebuilt from the
        /// saved prefix and suffix, so prefix 'X' turns the example line into '%!PS-AdobeFont-1.0:
        /// XFoo 001.000'.
        /// </summary>
        public void PrependToFontName(string prefix)
        {
            if (this.comments.Count != 0)
            {
                if (this.isHeaderParsed)
                {
                    this.fontName = prefix + this.fontName;
                    this.comments[0] = this.headerPrefix + this.fontName + this.headerSuffix;
                }
            }
        }
    }
}
