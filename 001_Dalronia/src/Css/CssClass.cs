/*
 * Holds a CSS declaration block as a Hashtable from property name to value string. The
 * constructors split rule text on semicolons and each declaration at its first colon. The
 * constructor that takes a base URI also rewrites the first url(...) in a value to an absolute
 * address through ToAbsoluteUrl. The string indexer refuses null values, and Merge builds a new
 * table in which the second block's entries override the first block's.
 */
namespace Dalronia.Css {
	using System;
	using System.Collections;

	internal class CssClass : Hashtable {
	    public CssClass(CssClass source)
            : base(source) {}
        public CssClass()
            : base() {}

        /// <summary>
        /// For example, "color: red !important; margin:0" yields color=red and margin=0. Text
        /// shorter than two characters yields an empty table.
        /// </summary>
        public CssClass(string ruleText)
            : base() {

            if (ruleText.Length < 2)
				return;

			string[] splited = ruleText.Split(new char[] { ';' });
			foreach(string split in splited) {
				int i = split.IndexOf(':');
				// The check i > 0 skips parts that have no colon or start with one, so a trailing
				// semicolon adds nothing.
				if (i > 0) {
					string name = split.Substring(0, i);
					string value = split.Substring(i + 1, split.Length - i - 1);
					if ((name.Length == 0) || (value.Length == 0))
						continue;
					if (((value.IndexOf("!important") != -1) || (value.IndexOf("! important") != -1))) {
						value = value.Replace("! important", "");
						value = value.Replace("!important", "");
					}
					this[name.Trim()] = value.Trim();
				}
			}
        }

        public CssClass(string ruleText, string baseURI) : base () {
            
            System.Uri baseURIObj;
            
            string resultURI;
            
            //Вычисляем  (потом, возможно) полный URI к основанию
            if (ruleText.IndexOf("url(") != -1) {
                // When the rule contains url(, baseURI is parsed here, so a malformed base throws
                // UriFormatException before any declaration is stored.
                baseURIObj = new Uri(baseURI, true);
                resultURI = baseURIObj.AbsoluteUri;
                //Определяем, есть ли на конце основания путь к файлу, и, если есть - убираем его
                if (baseURIObj.Segments[baseURIObj.Segments.Length - 1].IndexOf(".") != -1)
                {
                    resultURI = resultURI.Remove(resultURI.Length - baseURIObj.Segments[baseURIObj.Segments.Length - 1].Length, baseURIObj.Segments[baseURIObj.Segments.Length - 1].Length);
                }
            }
            
            if (ruleText.Length < 2)
				return;

            //Обрабатываем правило			
			string[] splited = ruleText.Split(new char[]{ ';' });
			foreach(string split in splited) {
				string [] s = split.Split(new char[] {':'}, 2);
                // Only the first colon splits, as in the single-argument constructor.
                if (2 == s.GetLength(0))
                {
                    if (s[1].IndexOf("url(") == -1)
                    {
                        this[s[0].Trim()] = s[1].Trim();
                    }
                    else
                    {
                        int urlStart = s[1].IndexOf("url(");
                        int urlEnd = s[1].IndexOf(")", urlStart);
                        string sURL = s[1].Substring(urlStart + 4, urlEnd - urlStart - 4).Trim().Trim('"', '\'');
                        s[1] = s[1].Remove(urlStart + 4, urlEnd - urlStart - 4);
                        string newURI = ToAbsoluteUrl(baseURI, sURL);
                        s[1] = s[1].Insert(urlStart + 4, newURI);
                        this[s[0].Trim()] = s[1].Trim();
                    }
                }				
			}
        }
        
        /// Индексатор
		public string this[string key] {
			// The getter returns null for a missing key. Setting null throws ArgumentException, so
			// every stored value is a non-null string.
			get {
				return this[(object)key] as string;
			}
			set {
			    string castValue = value as string;
				if (castValue == (string)null)
					throw new ArgumentException("Non string instances are not allowed in CSSClass");
				this[(object)key] = castValue;
			}
        }
        
        public CssClass Merge(CssClass other) {
            return Merge(this, other);
			}
			
			/// <summary>
			/// cls1 is copied first and each key of cls2 then overwrites the copy, so neither input
			/// changes. For example, {color:red, margin:0} merged with {color:blue} gives
			/// {color:blue, margin:0}.
			/// </summary>
			public static CssClass Merge(CssClass cls1, CssClass cls2) {
				CssClass newClass = new CssClass(cls1);
				foreach(string key in cls2.Keys) {
					newClass[key] = cls2[key];
				}
				return newClass;
			}
			 
		// source - URL of the page
		// text - URL found in the CSS
		// returns value with absolute URls
		public static string ToAbsoluteUrl(string source, string text) {
			// Text that contains any colon, such as an absolute URL with a scheme, is returned
			// unchanged.
			if ( text.IndexOf(":") != -1 )
				return text;
			string original = text;
			System.Uri url = new System.Uri ( source, true );
			 
			if ( url != null ) {
				string host = url.Host;
				string result = url.AbsoluteUri;
				if (url.Query != null && url.Query.Length != 0) {
						result = result.Remove(result.Length - url.Query.Length, url.Query.Length);
				}

				if ( text[0] != '/' ) {

					int trimmed = 0;
					// A last segment without a trailing slash is the page itself, so it is removed
					// together with the slash before it. The variable trimmed records that one
					// extra segment is already gone.
					if (url.Segments.Length > 0 && !url.Segments[url.Segments.Length - 1].EndsWith("/")) {
						result = result.Remove(result.Length - url.Segments[url.Segments.Length - 1].Length, url.Segments[url.Segments.Length - 1].Length);
						result = result.Remove(result.Length - 1, 1);
						trimmed = 1;
					}

					string rest = text;
					int levels = 0;
					while ( rest.IndexOf("../") != -1 ) {
						rest = rest.Remove(0, 3);
						levels++;
					}
					for(int level = 0; level < levels; level++) {
						if (url.Segments.Length - 1 - level - trimmed > 0) {
							result = result.Remove(result.Length - url.Segments[url.Segments.Length - 1 - level - trimmed].Length, url.Segments[url.Segments.Length - 1 - level - trimmed].Length);
						}
					}
					text = text.Remove(0, ( levels * 3 ));
					if (!result.EndsWith("/"))
						text = "/" + text;

					result += text;
				} else {
					// A root-relative path is appended to the scheme, host and port only.
					result = url.GetLeftPart(UriPartial.Authority) + text;
				}

				if (result.IndexOf("://") == -1 && result.IndexOf(":\\") == -1)
				{
					result = "http://" + result;
				}

				return result;
			}
			return original;
		}
}
}
