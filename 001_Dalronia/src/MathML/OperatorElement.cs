/*
 * Parses an mo operator and fills its spacing, stretching and limit attributes in three layers.
 * ReadPrefix takes the attributes written on the element. ReadSuffix builds the operator text and
 * records where named entities sit in it. ApplyDictionaryDefaults then looks the text up in the
 * context Dictionary and fills only the attributes still unset, and the properties supply a fixed
 * default on first read and store it. An operator whose form is ambiguous stays unresolved, and
 * ApplyDictionaryDefaults can be called again after Form is set.
 */
namespace Dalronia.MathML {
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    internal class OperatorElement : AttributeHelper {
        // Fields
        private   String baseText;

        // Operator attributes
        protected FormAttribute    formAttribute;
        protected BooleanAttribute fenceAttribute;
        protected BooleanAttribute separatorAttribute;
        protected Length2  leftSpaceAttribute;
        protected Length2  rightSpaceAttribute;
        protected BooleanAttribute stretchyAttribute;
        protected BooleanAttribute symmetricAttribute;
        protected MaxSizeAttribute  maxSizeAttribute;
        protected MinSizeAttribute  minSizeAttribute;
        protected BooleanAttribute largeOpAttribute;
        protected BooleanAttribute movableLimitsAttribute;
        protected BooleanAttribute accentAttribute;
        /// <summary>
        /// Set once the dictionary pass has settled the form. While it is false,
        /// ApplyDictionaryDefaults can be run again and will look the text up anew.
        /// </summary>
        private bool isResolved;


        // Constructor
        public OperatorElement (MathMlParser owner) : base (owner) {}
        public OperatorElement (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        protected override void ReadPrefix (Dalronia.Xml.MathEntityReader xmlReader) {
            // With no attributes, neither this loop nor base.ReadPrefix runs.
            if (! xmlReader.HasAttributes) return;
            base.ReadPrefix (xmlReader);

            // Puts the reader back on the element, so the loop starts from the first attribute
            // whatever position base.ReadPrefix left it in.
            xmlReader.MoveToElement ();
            while (xmlReader.MoveToNextAttribute ()) {
                // Names outside this list are ignored, and a repeated name keeps its last value.
                // Every field set here takes priority over the dictionary, because
                // ApplyDictionaryDefaults only fills null fields.
                switch (xmlReader.Name) {
                    case "form":            formAttribute = new FormAttribute(context, xmlReader.Value); break;
                    case "fence":           fenceAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "separator":       separatorAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "lspace":          leftSpaceAttribute = new Length2(context, xmlReader.Value); break;
                    case "rspace":          rightSpaceAttribute = new Length2(context, xmlReader.Value); break;
                    case "stretchy":        stretchyAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "symmetric":       symmetricAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "minsize":         minSizeAttribute = new MinSizeAttribute    (context, xmlReader.Value); break;
                    case "maxsize":         maxSizeAttribute = new MaxSizeAttribute    (context, xmlReader.Value); break;
                    case "largeop":         largeOpAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "movablelimits":   movableLimitsAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                    case "accent":          accentAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, xmlReader.Value); break;
                }
            }
        }

        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            // Returns from the attribute position to the element, since IsEmptyElement is false
            // while the reader sits on an attribute.
            xmlReader.MoveToElement ();
            if (! xmlReader.IsEmptyElement) {
                while (xmlReader.Read ()) {
                    // If end of element - exit
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName.Equals ("mo")) break;

                    // Skip whitespaces
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Whitespace) continue;

                    // Read as text or parse entity
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.CDATA ||
                        xmlReader.NodeType == System.Xml.XmlNodeType.Text) {
                        // Each character of the normalized text that is in
                        // xmlReader.SpaceCharacters is copied into text. When LookupEntity finds a
                        // name for that character, the name is stored in entityNames under the
                        // character's index in text.
                        String lazy = AttributeHelper.NormalizeWhitespace(xmlReader.Value);
                        int entityPos;

                        // Example: with text empty and lazy "aXb", where X is in the set,
                        // entityPos is 1. "aX" is appended, the name goes under key 1, lazy
                        // becomes "b", and the final append makes text "aXb".
                        while (lazy.Length > 0 && (entityPos = lazy.IndexOfAny (xmlReader.SpaceCharacters)) != -1) {
                            text = text + lazy.Substring(0, entityPos + 1);
                            String entityValue = xmlReader.LookupEntity (lazy[entityPos]);

                            // Remember the entity found at this position
                            if (entityValue != null) {
                                if (entityNames == null) entityNames = new Hashtable ();
                                // text already ends with the matched character, so that
                                // character's index is text.Length - 1.
                                entityNames[text.Length - 1] = entityValue;
                            }

                            lazy = lazy.Remove (0, entityPos + 1);
                        }

                        text = text + lazy;
                    }

                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EntityReference) {
                        String value = xmlReader.ResolveEntityName();
                        // An entity reference that resolves to an empty string is only reported as
                        // a warning and adds nothing to text.
                        if (value.Length == 0) {
                            this.Context.Log.Warnings.Add (new Dalronia.Core.Warning("Unknown entity (" + xmlReader.Name + ")", "Dalronia.MathML", MathElement.CreateSource (this)));
                        } else {
                            String lazy = AttributeHelper.NormalizeWhitespace(xmlReader.ResolveEntityName());
                            // Only a one-character expansion gets a position entry. Its key is
                            // text.Length taken before appending, which is the index the character
                            // is about to occupy.
                            if (lazy.Length == 1) {
                                String entityValue = xmlReader.LookupEntity (xmlReader.Name);
                                if (entityValue != null) {
                                    if (entityNames == null) entityNames = new Hashtable ();
                                    entityNames[text.Length] = entityValue;
                                }
                            }
                            text = text + lazy;
                        }
                    }
                }
            }

            // baseText snapshots the finished text before the dictionary pass. The explicit-form
            // branch builds its keys from it, and the Text setter keeps it in step.
            baseText = text;
            ApplyDictionaryDefaults ();
        }

        public void ApplyDictionaryDefaults () {
            // Once the operator is resolved, later calls do nothing, so attributes filled by an
            // earlier pass are not revisited.
            if (isResolved) return;
            String dictionaryValue = null;

            // If there is explicit operator form, then use it
            if (formAttribute != null) {
                // An explicit form resolves the operator even if no dictionary entry is found.
                isResolved = true;
                dictionaryValue = baseText;
                // Form values 0, 1 and 2 add the prefix, infix and postfix suffix to the key. Any
                // other value leaves the bare text as the key.
                switch (formAttribute.Value) {
                    case 1:    dictionaryValue += " form=infix"; break;
                    case 2:    dictionaryValue += " form=postfix"; break;
                    case 0:    dictionaryValue += " form=prefix"; break;
                }
                dictionaryValue = this.Context.Dictionary[dictionaryValue] as string;
                // If the requested form has no entry, the other forms are tried in the order
                // infix, postfix, prefix. So form=prefix on an operator with only an infix entry
                // still takes the infix values.
                if (dictionaryValue == null)
                    dictionaryValue = this.Context.Dictionary[baseText + " form=infix"] as string;
                if (dictionaryValue == null)
                    dictionaryValue = this.Context.Dictionary[baseText + " form=postfix"] as string;
                if (dictionaryValue == null)
                    dictionaryValue = this.Context.Dictionary[baseText + " form=prefix"] as string;
            }

            // If there is no or not enough explicit form, then use dictionary
            else {
                // Without an explicit form, an entry is used only when exactly one form exists for
                // text. Example: an operator with prefix and infix entries sets dictionaryValue
                // back to null at the infix step, foundForms reaches 2, postfix is skipped, and
                // nothing is applied.
                int foundForms = 0;
                string dictionaryValuePrefix = this.Context.Dictionary[text + " form=prefix"] as string;
                if (dictionaryValuePrefix != null) {
                    foundForms++;
                    dictionaryValue = dictionaryValuePrefix;
                }
                string dictionaryValueInfix = this.Context.Dictionary[text + " form=infix"] as string;
                if (dictionaryValueInfix != null) {
                    dictionaryValue = foundForms == 0 ? dictionaryValueInfix : null;
                    foundForms++;
                }
                if (foundForms < 2) {
                    string dictionaryValuePostfix = this.Context.Dictionary[text + " form=postfix"] as string;
                    if (dictionaryValuePostfix != null) {
                        dictionaryValue = foundForms == 0 ? dictionaryValuePostfix : null;
                        foundForms++;
                    }
                }
                // Zero or one form found marks the operator resolved. Two or more leave it
                // unresolved, so a call made after Form is set can pick the entry.
                isResolved = foundForms <= 1;
            }

            // If dictionary form was found
            if (dictionaryValue != null) {
                int nextValuePos;
                // The entry is a list of name=value pairs, each closed by ';', and text after the
                // last ';' is never read. Example: "fence=true;lspace=0em;" yields fence and
                // lspace, while "fence=true;lspace=0em" yields only fence.
                while ((nextValuePos = dictionaryValue.IndexOf (";")) != -1) {
                    string attributeName = null;
                    string attributeValue = null;
                    string nextValue = dictionaryValue.Substring (0, nextValuePos);
                    dictionaryValue = dictionaryValue.Remove (0, nextValuePos + 1);

                    int assignPos = nextValue.IndexOf ("=");
                    // A segment without '=' leaves name and value null and is skipped by the test
                    // below, as is one with an empty name or value.
                    if (assignPos != -1) {
                        attributeName = nextValue.Substring (0, assignPos);
                        attributeValue = nextValue.Remove (0, assignPos + 1);
                    }

                    if (attributeName != null && attributeName != "" && attributeValue != null && attributeValue != "") {
                        // Each case fills its field only if it is still null, so explicit
                        // attributes and values already stored by a property getter win over the
                        // dictionary. Unknown names, including form, are ignored.
                        switch (attributeName) {
                            case "fence":
                                if (this.fenceAttribute == null)
                                    this.fenceAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "separator":
                                if (this.separatorAttribute == null)
                                    this.separatorAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "lspace":
                                if (this.leftSpaceAttribute == null)
                                    this.leftSpaceAttribute = new Length2(context, attributeValue);
                                break;
                            case "rspace":
                                if (this.rightSpaceAttribute == null)
                                    this.rightSpaceAttribute = new Length2(context, attributeValue);
                                break;
                            case "stretchy":
                                if (this.stretchyAttribute == null)
                                    this.stretchyAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "symmetric":
                                if (this.symmetricAttribute == null)
                                    this.symmetricAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "minsize":
                                if (this.minSizeAttribute == null)
                                    this.minSizeAttribute = new MinSizeAttribute(context, attributeValue);
                                break;
                            case "maxsize":
                                if (this.maxSizeAttribute == null)
                                    this.maxSizeAttribute = new MaxSizeAttribute(context, attributeValue);
                                break;
                            case "largeop":
                                if (this.largeOpAttribute == null)
                                    this.largeOpAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "movablelimits":
                                if (this.movableLimitsAttribute == null)
                                    this.movableLimitsAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                            case "accent":
                                if (this.accentAttribute == null)
                                    this.accentAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, attributeValue);
                                break;
                        }
                    }
                }
            }
        }


        // Properties
        public FormAttribute Form {
            // Each getter below creates its default on first read and stores it in the field. The
            // same object is then returned afterwards, and a later ApplyDictionaryDefaults no
            // longer fills that attribute. For Form this also makes formAttribute non-null, which
            // sends a later unresolved dictionary pass into the explicit-form branch with the
            // default's Value.
            get {
                if (this.formAttribute == null) {
                    this.formAttribute = new FormAttribute(this.context);
                }
                return this.formAttribute;
            }
            set {
                // Setting Form does not reset isResolved, so an operator already resolved keeps
                // its dictionary values.
                this.formAttribute = value;
            }
        }

        public BooleanAttribute Fence {
            get {
                if (this.fenceAttribute == null) {
                    this.fenceAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.fenceAttribute;
            }
            set {
                this.fenceAttribute = value;
            }
        }

        public BooleanAttribute Separator {
            get {
                if (this.separatorAttribute == null) {
                    this.separatorAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.separatorAttribute;
            }
            set {
                this.separatorAttribute = value;
            }
        }

        public Length2 LeftSpace {
            get {
                if (this.leftSpaceAttribute == null) {
                    // Default used for this side, as for RightSpace, when neither the element nor
                    // the dictionary set a space.
                    this.leftSpaceAttribute = new Length2(context, "thickmathspace");
                }
                return this.leftSpaceAttribute;
            }
            set {
                this.leftSpaceAttribute = value;
            }
        }

        public Length2 RightSpace {
            get {
                if (this.rightSpaceAttribute == null) {
                    this.rightSpaceAttribute = new Length2(context, "thickmathspace");
                }
                return this.rightSpaceAttribute;
            }
            set {
                this.rightSpaceAttribute = value;
            }
        }

        public BooleanAttribute Stretchy {
            get {
                if (this.stretchyAttribute == null) {
                    this.stretchyAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.stretchyAttribute;
            }
            set {
                this.stretchyAttribute = value;
            }
        }

        public BooleanAttribute Symmetric {
            get {
                if (this.symmetricAttribute == null) {
                    // Symmetric is the one boolean here that defaults to true; the others default
                    // to false.
                    this.symmetricAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "true");
                }
                return this.symmetricAttribute;
            }
            set {
                this.symmetricAttribute = value;
            }
        }

        public MaxSizeAttribute MaxSize {
            get {
                if (this.maxSizeAttribute == null) {
                    // An unset maximum size defaults to infinity, and an unset minimum size
                    // (below) defaults to 1.
                    this.maxSizeAttribute = new MaxSizeAttribute(context, "infinity");
                }
                return this.maxSizeAttribute;
            }
            set {
                this.maxSizeAttribute = value;
            }
        }

        public MinSizeAttribute MinSize {
            get {
                if (this.minSizeAttribute == null) {
                    this.minSizeAttribute = new MinSizeAttribute(context, "1");
                }
                return this.minSizeAttribute;
            }
            set {
                this.minSizeAttribute = value;
            }
        }

        public BooleanAttribute LargeOp {
            get {
                if (this.largeOpAttribute == null) {
                    this.largeOpAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.largeOpAttribute;
            }
            set {
                this.largeOpAttribute = value;
            }
        }

        public BooleanAttribute MovableLimits {
            get {
                if (this.movableLimitsAttribute == null) {
                    this.movableLimitsAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.movableLimitsAttribute;
            }
            set {
                this.movableLimitsAttribute = value;
            }
        }

        public BooleanAttribute Accent {
            get {
                if (this.accentAttribute == null) {
                    this.accentAttribute = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                }
                return this.accentAttribute;
            }
            set {
                this.accentAttribute = value;
            }
        }

        // Overrides
        protected override void BindFields () {
            base.BindFields ();
            // Tags this token with tokenKind 3 after the shared base setup; IdentifierElement and
            // NumberElement use 1 and 2.
            this.tokenKind = 3;
        }

        public String Text {
            get {
                return text;
            }
            set {
                // Updates baseText as well, so explicit-form lookups use the new text. entityNames
                // and isResolved are left as they are.
                text = value;
                this.baseText = value;
            }
        }

        public bool IsResolved {
            get {
                // False before any dictionary pass, and after a pass that found several forms with
                // no explicit form.
                return isResolved;
            }
        }
    }
}
