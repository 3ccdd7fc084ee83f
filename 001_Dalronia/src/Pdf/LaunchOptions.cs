namespace Dalronia.Pdf
{
    /// <summary>
    /// A plain wrapper over a launch dictionary. It writes straight into the dictionary it was
    /// given and caches nothing.
    /// </summary>
    internal class LaunchOptions
    {
        private PdfDictionary entries;

        public PdfDictionary Entries { get { return entries; } }

        public LaunchOptions(PdfDictionary dictionary)
        {
            entries = dictionary;
        }

        /// <summary>
        /// Defines the application used to execute the launch action (e.g. an operating system
        /// level file association)
        /// </summary>
        public string FileName
        {
            get
            {
                PdfString s = entries["F"] as PdfString;
                return s.Value;
            }
            set
            {
                entries["F"] = PdfFactory.CreateString(value);
            }
        }

        /// <summary>
        /// Specifies the default directory for the launch action
        /// </summary>
        public string DefaultDirectory
        {
            get
            {
                // A missing D reads as null rather than as an empty string.
                PdfString s = entries["D"] as PdfString;
                if (s == null)
                    return null;
                return s.Value;
            }
            set
            {
                entries["D"] = PdfFactory.CreateString(value);
            }
        }

        /// <summary>
        /// If the application named by F is Acrobat (or Acrobat Reader), takes a single
        /// keyword to mean that operation 
        /// </summary>
        public ActionOperation operation
        {
            get
            {
                // A missing O and an O of "Open" both read as Open2. Any other string, not only
                // "Print", reads as Print.
                PdfString s = entries["O"] as PdfString;
                if (s == null)
                    return ActionOperation.Open;
                if (s.Value == "Open")
                    return ActionOperation.Open;
                return ActionOperation.Print;
            }
            set
            {
                // Every value except Print is written as "Open", so anything other than Print
                // reads back as Open2.
                string s = "Open";
                if (value == ActionOperation.Print)
                    s = "Print";
                entries["O"] = PdfFactory.CreateString(s);
            }
        }

        /// <summary>
        /// Specifies a string for Windows Platform.
        /// </summary>
        public string Parameters
        {
            get
            {
                PdfString s = entries["P"] as PdfString;
                // A missing P reads as null. The setter always writes P, even for a null value.
                if (s == null)
                    return null;
                return s.Value;
            }
            set
            {
                entries["P"] = PdfFactory.CreateString(value);
            }
        }
    }
}
