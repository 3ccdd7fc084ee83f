/*
 * Exposes five document workflow events stored under DC, WS, DS, WP and DP of a wrapped
 * dictionary, each read lazily into a cached Action. Unlike the annotation and document wrappers,
 * every setter first checks that the action's ActionType equals ThreadOptions.Action and throws
 * otherwise. That check runs before the cache or the entry is touched, so a rejected set leaves
 * both unchanged.
 */
using System;

namespace Dalronia.Pdf
{
    internal class DocumentWorkflowActions : ActionBase
    {
        internal static ActionBase Factory(PdfDirectObject dictionary)
        {
            return new DocumentWorkflowActions(dictionary);
        }

        public DocumentWorkflowActions(PdfDirectObject dictionary) : base(dictionary) { }

        public Action Closing
        {
            get
            {
                // A cached Action is returned on every later read, so the cache and the DC entry
                // stay in step only while changes go through this setter.
                if (closing == null)
                {
                    PdfDictionary hashtable = Entries["DC"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        closing = new Action(hashtable);
                    }
                }
                return closing;
            }
            set
            {
                // The type check comes first: a rejected action throws System.Exception and leaves
                // closing and the DC entry as they were. A null value fails here on reading
                // ActionType, before any state changes.
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                closing = value;
                Entries["DC"] = closing.Entries;
            }
        }
        private Action closing = null;

        public Action WillSave
        {
            get
            {
                if (willSave == null)
                {
                    PdfDictionary hashtable = Entries["WS"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        willSave = new Action(hashtable);
                    }
                }
                return willSave;
            }
            set
            {
                // This is the same guard as in Closing, and it is repeated in each of the
                // remaining setters of this class.
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                willSave = value;
                Entries["WS"] = willSave.Entries;
            }
        }
        private Action willSave = null;

        public Action DidSave
        {
            get
            {
                if (didSave == null)
                {
                    // The getter applies no type check, so a DS entry holding an action of another
                    // type is still wrapped and returned, even though the setter would refuse it.
                    PdfDictionary hashtable = Entries["DS"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        didSave = new Action(hashtable);
                    }
                }
                return didSave;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                didSave = value;
                Entries["DS"] = didSave.Entries;
            }
        }
        private Action didSave = null;

        public Action WillPrint
        {
            get
            {
                if (willPrint == null)
                {
                    PdfDictionary hashtable = Entries["WP"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        willPrint = new Action(hashtable);
                    }
                }
                return willPrint;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                willPrint = value;
                Entries["WP"] = willPrint.Entries;
            }
        }
        private Action willPrint = null;

        public Action DidPrint
        {
            get
            {
                if (didPrint == null)
                {
                    PdfDictionary hashtable = Entries["DP"] as PdfDictionary;

                    if (hashtable != null)
                    {
                        didPrint = new Action(hashtable);
                    }
                }
                return didPrint;
            }
            set
            {
                if (value.ActionType != ThreadOptions.Action)
                    throw (new System.Exception("Illegal Action type"));
                didPrint = value;
                Entries["DP"] = didPrint.Entries;
            }
        }
        private Action didPrint = null;
    }

}
