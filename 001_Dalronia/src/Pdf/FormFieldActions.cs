/*
 * Exposes four form-field events (keystroke, format, validate and calculate) stored under K, F, V
 * and C of a wrapped dictionary. Each getter builds an Action from the nested dictionary on its
 * first successful read and caches it. Each setter accepts only an action whose ActionType is
 * ThreadOptions.Action and updates the cache and the entry together.
 */
using System;

namespace Dalronia.Pdf
{
    internal class FormFieldActions : ActionBase
    {
        internal static ActionBase Factory(PdfDirectObject dictionary)
        {
            return new FormFieldActions(dictionary);
        }

        public FormFieldActions(PdfDirectObject dictionary) : base(dictionary) { }

        public Action Keystroke
        {
            get
            {
                if (keystroke == null)
                {
                    // A missing or non-dictionary K entry leaves the cache null, so the key is
                    // looked up again on each read until a dictionary is present.
                    PdfDictionary hashtable = this.Entries["K"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        keystroke = new Action(hashtable);
                    }
                }
                return keystroke;
            }
            set
            {
                // Any other action type is rejected with System.Exception before state changes, so
                // a failed set keeps the previous keystroke action and K entry.
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                keystroke = value;
                this.Entries["K"] = keystroke.Entries;
            }
        }
        private Action keystroke = null;

        public Action Format
        {
            get
            {
                if (format == null)
                {
                    PdfDictionary hashtable = this.Entries["F"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        format = new Action(hashtable);
                    }
                }
                return format;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                format = value;
                this.Entries["F"] = format.Entries;
            }
        }
        private Action format = null;

        public Action Validate
        {
            get
            {
                if (validate == null)
                {
                    PdfDictionary hashtable = this.Entries["V"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        validate = new Action(hashtable);
                    }
                }
                return validate;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                validate = value;
                this.Entries["V"] = validate.Entries;
            }
        }
        private Action validate = null;

        public Action Calculate
        {
            get
            {
                if (calculate == null)
                {
                    // This C key lives in the field's own dictionary and is separate from the C
                    // close entry in the document-level wrapper, since each wrapper reads only its
                    // own Entries.
                    PdfDictionary hashtable = this.Entries["C"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        calculate = new Action(hashtable);
                    }
                }
                return calculate;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                calculate = value;
                // The entry is written only after the type check has passed and the cache has been
                // replaced, so both hold the same action on return.
                this.Entries["C"] = calculate.Entries;
            }
        }
        private Action calculate = null;
    }
}
