/*
 * Parses inline CSS declaration text into a table of property names and string values, and
 * combines such tables. One string constructor strips "!important" markers. The other keeps them
 * and rewrites the first url(...) in each value to an absolute address through ResolveUrl, which
 * joins a relative href onto a base URL by trimming path segments. Merge copies the first table
 * and lets the second one's entries win. Values are stored through a string-only indexer.
 */
using System;
using System.Collections;

#pragma warning disable 1591

namespace Dalronia.Css
{
	/// <summary>
	/// Keys are property names as written, trimmed, and lookups are case-sensitive because the
	/// default Hashtable comparer is used.
	/// </summary>
	internal class CssStyle : Hashtable
	{
		/// <summary>
		/// Copies every entry of the other table into a new table, so adding or replacing entries
		/// in one later does not affect the other.
		/// </summary>
		public CssStyle(CssStyle other) : base(other)
		{
		}

        public CssStyle()
		{
		}

		public CssStyle(string style)
		{

			// Input shorter than two characters cannot hold a name, colon and value, so the table
			// stays empty.
			if(style.Length < 2)
				return;

            string ym = style;
            char separator = ';';
            string[] entries =  ym.Split(separator);

            foreach (string entry in entries)
            {
                int index = entry.IndexOf(':');
                // An entry with no colon, or one starting with a colon and so having no name, is
                // skipped.
                if (index > 0)
                {
                    string name = entry.Substring(0, index);
                    string value = entry.Substring(index + 1, entry.Length - index - 1);
                    if (name.Length != 0 && value.Length != 0)
                    {
                        // For "color: red !important" the stored value becomes "red" once the
                        // marker is removed and the value trimmed.
                        if (value.IndexOf("!important") != -1 || value.IndexOf("! important") != -1)
                        {
                            value = value.Replace("! important", "");
                            value = value.Replace("!important", "");
                        }
                        // A property repeated later in the string overwrites the earlier value.
                        this[name.Trim()] = value.Trim();
                    }
                }
            }
		}

        public CssStyle(string style, string baseUrl)
        {
            if (style.IndexOf("url(") != -1)
            {
                System.Uri baseUri = new Uri(baseUrl, true);
                string basePath = baseUri.AbsoluteUri;
                if (baseUri.Segments[baseUri.Segments.Length - 1].IndexOf(".") != -1)
                {
                    basePath = basePath.Remove(basePath.Length - baseUri.Segments[baseUri.Segments.Length - 1].Length, baseUri.Segments[baseUri.Segments.Length - 1].Length);
                }
            }
            if (style.Length < 2)
                return;

            string ym = style;
            string[] entries = ym.Split(';');

            foreach (string entry in entries)
            {
                // Only the first colon splits, so values may contain colons; "!important" is
                // kept.
                string[] subentries = entry.Split(new char[] { ':' }, 2);
                // Entries without a colon give only one part and are skipped.
                if (2 == subentries.GetLength(0))
                {
                    if (subentries[1].IndexOf("url(") == -1)
                    {
                        this[subentries[0].Trim()] = subentries[1].Trim();
                    }
                    else
                    {
                        int indStart = subentries[1].IndexOf("url(");
                        int indEnd = subentries[1].IndexOf(")", indStart);
                        String href = subentries[1].Substring(indStart + 4, indEnd - indStart - 4).Trim().Trim('"', '\'');
                        subentries[1] = subentries[1].Remove(indStart + 4, indEnd - indStart - 4);
                        string resolved = ResolveUrl(baseUrl, href);

                        subentries[1] = subentries[1].Insert(indStart + 4, resolved);

                        this[subentries[0].Trim()] = subentries[1].Trim();
                    }
                }
            }
        }

        public CssStyle Merge(CssStyle other)
        {
            return Merge(this, other);
        }

        /// <summary>
        /// Neither input is changed. For example, {color:red, margin:0} merged with {color:blue}
        /// gives {color:blue, margin:0}.
        /// </summary>
        public static CssStyle Merge(CssStyle first, CssStyle second)
        {
            CssStyle result = new CssStyle(first);
            foreach (string key in second.Keys)
            {
                result[key] = second[key];
            }
            return result;
        }

		/// <summary>
		/// Hides the Hashtable indexer for string keys. Reads return null for a missing key or a
		/// non-string value, and writes reject null with ArgumentException.
		/// </summary>
		public string this[string name]
		{
			get
			{
				return base[name] as string;
			}
			set
			{
				string str = value;
				if(str == null)
					throw new ArgumentException("Non string instances are not allowed in CSSClass");
				base[name] = str;
			}
		}

        public static string ResolveUrl(string path, string href)
        {
            // Any href containing a colon, such as one that carries a scheme, is returned
            // unchanged.
            if (href.IndexOf(":") != -1)
                return href;

            string name = href;

            System.Uri uri = new Uri(path, true);
            if (uri != null)
            {
                string host = uri.Host;
                string absoluteUri = uri.AbsoluteUri;
                // The base's query is dropped so that it does not end up between the base path and
                // the href.
                if (uri.Query != null && uri.Query.Length != 0)
                {
                    absoluteUri = absoluteUri.Remove(absoluteUri.Length - uri.Query.Length, uri.Query.Length);
                }

                if (href[0] != '/')
                {
                    int deleteCount = 0;
                    // A base ending in a file name loses that name and the slash before it.
                    // deleteCount then shifts the segment indexing below by one.
                    if (uri.Segments.Length > 0 && !uri.Segments[uri.Segments.Length - 1].EndsWith("/"))
                    {
                        absoluteUri = absoluteUri.Remove(absoluteUri.Length - uri.Segments[uri.Segments.Length - 1].Length, uri.Segments[uri.Segments.Length - 1].Length);
                        absoluteUri = absoluteUri.Remove(absoluteUri.Length - 1, 1);
                        deleteCount = 1;
                    }
                    string relUri = href;
                    int relativeCount = 0;
                    // Counts "../" occurrences, removing three characters from the front of relUri
                    // each time.
                    while (relUri.IndexOf("../") != -1)
                    {
                        relUri = relUri.Remove(0, 3);
                        relativeCount++;
                    }

                    for (int i = 0; i < relativeCount; i++)
                    {
                        if (uri.Segments.Length - 1 - i - deleteCount > 0)
                        {
                            absoluteUri = absoluteUri.Remove(absoluteUri.Length - uri.Segments[uri.Segments.Length - 1 - i - deleteCount].Length, uri.Segments[uri.Segments.Length - 1 - i - deleteCount].Length);
                        }
                    }

                    href = href.Remove(0, relativeCount * 3);

                    if (!absoluteUri.EndsWith("/"))
                        href = "/" + href;
                    absoluteUri = absoluteUri + href;
                }
                else
                {
                    // A root-relative href is joined to the scheme, host and port of the base.
                    absoluteUri = uri.GetLeftPart(UriPartial.Authority) + href;
                }

                if (absoluteUri.IndexOf("://") == -1 && absoluteUri.IndexOf(@"http:\") == -1)
                {
                    absoluteUri = "http://" + absoluteUri;
                }

                return absoluteUri;
            }
            return name;
        }
	}
}
