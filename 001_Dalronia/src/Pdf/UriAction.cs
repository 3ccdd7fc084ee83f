namespace Dalronia.Pdf
{
    /// <summary>
    /// A URI action.
    /// </summary>
    internal class UriAction : Action
    {
        public const string Type = "URI";

        public UriAction(PdfDirectObject dictionary) : base(dictionary) { }

        /// <summary>
        /// Gets or sets the URI of this action.
        /// </summary>
        public string Uri
        {
            get
            {
                // The URI text is stored under a key equal to Type, "URI", the same name written
                // into S.
                return (this.Entries[Type] as PdfString).Value;
            }
            set
            {
                this.Entries[Type] = PdfFactory.CreateString(value);
            }
        }

        /// <summary>
        /// Gets or sets whether to track the mouse postion when the URI is resolved.
        /// </summary>
        public bool IsMap
        {
            get
            {
                // A missing IsMap and an explicit false both read as false, so the getter cannot
                // tell them apart.
                PdfBoolean b = this.Entries["IsMap"] as PdfBoolean;

                if (b == null)
                    return false;
                if (!b.Value)
                    return false;
                return true;
            }
            set
            {
                this.Entries["IsMap"] = PdfFactory.CreateBoolean(value);
            }
        }

        /// <summary>
        /// Same build order as GoToAction.Create: S first, then wrapping, then optional
        /// indirection.
        /// </summary>
        private static UriAction Create(bool makeIndirect)
        {
            // Create the dictionary first
            PdfDictionary hashtable = PdfFactory.CreateDictionary();
            hashtable["S"] = PdfFactory.CreateName(Type);

            UriAction uri = Resources.Get(hashtable, typeof(UriAction)) as UriAction;

            if (makeIndirect) PdfFactory.MakeIndirect(hashtable);

            return uri;
        }

        /// <summary>
        /// Creates a URI action with the specified URI.
        /// </summary>
        /// <param name="uri">Destination URI.</param>
        /// <returns>A URI aciton.</returns>
        public static UriAction Create(bool makeIndirect, string uri)
        {
            UriAction url = Create(makeIndirect);
            // The URI is written after the dictionary may already be indirect. Only the S entry
            // exists before this point.
            url.Uri = uri;
            return url;
        }

        /// <summary>
        /// Creates a URI action with the specified URI.
        /// </summary>
        /// <param name="uri">Destination URI.</param>
        /// <returns>A URI aciton.</returns>
        public static UriAction Create(bool makeIndirect, string uri, bool isMap)
        {
            UriAction url = Create(makeIndirect);
            url.Uri = uri;
            // IsMap is written even when false, so actions from this overload always carry the
            // entry. The two-argument overloads leave it absent.
            url.IsMap = isMap;
            return url;
        }

        /// <summary>
        /// Creates a URI action with the specified URI.
        /// </summary>
        /// <param name="uri">Destination URI.</param>
        /// <returns>A URI aciton.</returns>
        public static UriAction Create(string uri)
        {
            // The overloads without makeIndirect always produce an indirect action.
            UriAction url = Create(true);
            url.Uri = uri;
            return url;
        }

        /// <summary>
        /// Creates a URI action with the specified URI.
        /// </summary>
        /// <param name="uri">Destination URI.</param>
        /// <returns>A URI aciton.</returns>
        public static UriAction Create(string uri, bool isMap)
        {
            UriAction url = Create(true);
            url.Uri = uri;
            url.IsMap = isMap;
            return url;
        }
    }
}
