/*
 * Wraps an annotation's additional-actions dictionary and exposes ten event slots, each stored as
 * a nested action dictionary under its own key (E, X, D, U, Fo, Bl, PO, PC, PV, PI). Every slot
 * follows one pattern. The getter builds an Action from the nested dictionary on its first
 * successful read and caches it in a private field. The setter replaces both the cache and the
 * entry. The cache fields and the inherited Entries stay in step only while changes go through
 * these properties. An instance is tied to an annotation by assigning it to Target.
 */
namespace Dalronia.Pdf
{
    // Interactive Actions used in annotations
    /// <summary>
    /// Action facility 
    /// </summary>
    internal class AnnotationActions : ActionBase
    {

        // Factory method required by CDM framework
        internal static ActionBase Factory(PdfDirectObject dictionary)
        {
            // Returns a new wrapper around the given dictionary with every cache field empty, so
            // each event slot is read from that dictionary on its first access.
            return new AnnotationActions(dictionary);
        }

        // Construct an instance based on an existing dictionary
        public AnnotationActions(PdfDirectObject dictionary) : base(dictionary) { }

        /// <summary>
        /// Write-only link: setting it stores this object as the annotation's AdditionalActions and
        /// keeps no reference here, so there is nothing to read back. A null annotation fails when
        /// its property is assigned.
        /// </summary>
        public Annotation Target
        {
            set
            {
                value.AdditionalActions = this;
            }
        }

        // Construct an instance with a new empty dictionary
        public AnnotationActions() : base(PdfFactory.CreateDictionary()) { }

        /// <summary>
        /// Event occurs when cursor enters the widget annotation's active area
        /// </summary>
        public Action Enter
        {
            get
            {
                // A cached Action is returned as is on every later read, so this getter does not
                // see a change made to the E entry by code other than this setter.
                if (enter == null)
                {
                    // The as-cast yields null for any value that is not a PdfDictionary, so a
                    // malformed entry reads the same as no entry.
                    PdfDictionary hashtable = this.Entries["E"] as PdfDictionary;

                    // Nothing is cached when no dictionary is found, so each read looks the key up
                    // again. For example, a read on an empty instance returns null, and after E is
                    // filled a later read builds and caches the Action.
                    if (hashtable != null)
                    {
                        enter = new Action(hashtable);
                    }
                }
                return enter;
            }
            set
            {
                // The cache is replaced before the entry is written. The value must be non-null
                // because its Entries is read to fill the E slot.
                enter = value;
                this.Entries["E"] = enter.Entries;
            }
        }
        private Action enter = null;

        /// <summary>
        /// Event occurs when cursor exits the widget annotation's active area
        /// </summary>
        public Action Exists
        {
            get
            {
                if (exit == null)
                {
                    // The X key is read here for the Exists slot, with the same lazy lookup and
                    // caching as Enter.
                    PdfDictionary hashtable = this.Entries["X"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        exit = new Action(hashtable);
                    }
                }
                return exit;
            }
            set
            {
                exit = value;
                this.Entries["X"] = exit.Entries;
            }
        }
        private Action exit = null;

        /// <summary>
        /// Event occurs when mouse button goes down inside the widget annotation's active area
        /// </summary>
        public Action MouseDown
        {
            get
            {
                if (mouseDown == null)
                {
                    // D here and U below hold the mouse-down and mouse-up slots. Like every setter
                    // in this class, they store an action without checking its type.
                    PdfDictionary hashtable = this.Entries["D"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        mouseDown = new Action(hashtable);
                    }
                }
                return mouseDown;
            }
            set
            {
                mouseDown = value;
                this.Entries["D"] = mouseDown.Entries;
            }
        }
        private Action mouseDown = null;

        /// <summary>
        /// Event occurs when mouse button goes up inside the widget annotation's active area
        /// </summary>
        public Action MouseUp
        {
            get
            {
                if (mouseUp == null)
                {
                    PdfDictionary hashtable = this.Entries["U"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        mouseUp = new Action(hashtable);
                    }
                }
                return mouseUp;
            }
            set
            {
                mouseUp = value;
                this.Entries["U"] = mouseUp.Entries;
            }
        }
        private Action mouseUp = null;

        /// <summary>
        /// Focus and Blur use the keys Fo and Bl and follow the same cache-then-lookup pattern. The
        /// two slots are independent, so setting one leaves the other untouched.
        /// </summary>
        public Action Focus
        {
            get
            {
                if (focus == null)
                {
                    PdfDictionary hashtable = this.Entries["Fo"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        focus = new Action(hashtable);
                    }
                }
                return focus;
            }
            set
            {
                focus = value;
                this.Entries["Fo"] = focus.Entries;
            }
        }
        private Action focus = null;

        public Action Blur
        {
            get
            {
                if (blur == null)
                {
                    PdfDictionary hashtable = this.Entries["Bl"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        blur = new Action(hashtable);
                    }
                }
                return blur;
            }
            set
            {
                blur = value;
                this.Entries["Bl"] = blur.Entries;
            }
        }
        private Action blur = null;

        /// <summary>
        /// The four page slots use the keys PO, PC, PV and PI. Each has its own cache field, so
        /// reading one never fills another.
        /// </summary>
        public Action PageOpen
        {
            get
            {
                if (pageOpen == null)
                {
                    PdfDictionary hashtable = this.Entries["PO"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        pageOpen = new Action(hashtable);
                    }
                }
                return pageOpen;
            }
            set
            {
                pageOpen = value;
                this.Entries["PO"] = pageOpen.Entries;
            }
        }
        private Action pageOpen = null;

        public Action PageClose
        {
            get
            {
                if (pageClose == null)
                {
                    PdfDictionary hashtable = this.Entries["PC"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        pageClose = new Action(hashtable);
                    }
                }
                return pageClose;
            }
            set
            {
                pageClose = value;
                this.Entries["PC"] = pageClose.Entries;
            }
        }
        private Action pageClose = null;

        public Action PageVisible
        {
            get
            {
                if (pageVisible == null)
                {
                    PdfDictionary hashtable = this.Entries["PV"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        pageVisible = new Action(hashtable);
                    }
                }
                return pageVisible;
            }
            set
            {
                pageVisible = value;
                this.Entries["PV"] = pageVisible.Entries;
            }
        }
        private Action pageVisible = null;

        public Action PageInvisible
        {
            get
            {
                if (pageInvisible == null)
                {
                    PdfDictionary hashtable = this.Entries["PI"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        pageInvisible = new Action(hashtable);
                    }
                }
                return pageInvisible;
            }
            set
            {
                pageInvisible = value;
                this.Entries["PI"] = pageInvisible.Entries;
            }
        }
        private Action pageInvisible = null;
    }
}
