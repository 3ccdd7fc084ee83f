/*
 * Reads and writes a tree of XML configuration elements and hands it to subclasses that map it
 * onto option objects. Loading skips to the first element, parses the whole subtree into a
 * ConfigElement tree, then calls the subclass's Load(ConfigElement). Saving runs the other way:
 * the subclass fills a fresh tree, which is then written out. Element and attribute names map to
 * integer kinds through one static registry shared by every node. Kinds 0 to 3 are fixed, and any
 * further name gets the next number the first time it is seen.
 */
namespace Dalronia.Core
{
    using System;
    using System.Xml;

    using System.Collections;

    internal abstract class ConfigNode : DynamicTypeDescriptor
    {
        /// <summary>
        /// Each fixed kind equals the index of its name in kindNames, because the static
        /// constructor adds the names in this same order.
        /// </summary>
        public const int KindConfig = 0;
        public const int KindSection = 1;

        public const int KindPropertyGroup = 2;

        public const int KindProperty = 3;

        /// <summary>
        /// Each registration adds one entry here and one to kindNames, so a name's kind stays equal
        /// to its index in that list.
        /// </summary>
        private static Hashtable nameToKind = new Hashtable();

        private static ArrayList kindNames = new ArrayList();

        public abstract ConfigNode GetChild(string name);
        
        protected abstract void Load(ConfigElement element);

		protected abstract void Save(ConfigElement element);
		
        static ConfigNode() {
            nameToKind["config"] = 0;
			nameToKind["section"] = 1;
			nameToKind["property-group"] = 2;
			nameToKind["property"] = 3;
			kindNames.Add("config");
			kindNames.Add("section");
			kindNames.Add("property-group");
			kindNames.Add("property");
        }

        /// <summary>
        /// Returns the kind for a name and registers the name if it is new. With only the four
        /// built-in names present, a first call with "width" stores 4 and returns 4, and later
        /// calls find 4 in the table. Element names and attribute names share this one numbering.
        /// </summary>
        public static int RegisterName(string name)
        {
            object kind = nameToKind[name];
            if(kind != null)
                return (int)kind;
            lock (nameToKind)
            {
                nameToKind[name] = nameToKind.Count;
                kindNames.Add(name);
            }
            return nameToKind.Count - 1;
        }

        public static string GetName(int kind)
        {
            // A kind that was never registered makes the ArrayList indexer throw
            // ArgumentOutOfRangeException.
            return kindNames[kind] as string;
        }

        /// <summary>
        /// Lets a subclass reach the protected Load of another ConfigNode, which C# does not allow
        /// through a base-typed reference from inside a derived class.
        /// </summary>
        protected static void Load(ConfigNode config, ConfigElement element)
        {
            config.Load(element);
        }
        protected static void Save(ConfigNode config, ConfigElement element)
        {
            config.Save(element);
        }

        /// <summary>
        /// Moves the reader onto the first element, returning without change if the reader is null
        /// or the input ends first.
        /// </summary>
        public void Load(XmlReader reader)
        {
            try
            {
                if(reader == null) return;
                while(reader.NodeType != XmlNodeType.Element)
                    if(!reader.Read()) return;
            }catch
            {
            }
            // The root starts with kind 0, which ConfigElement.Load accepts for any element name,
            // so the top element, whatever it is called, becomes the root.
            ConfigElement root = new ConfigElement(null, "", 0);
            root.Load(reader);
            Load(root);
        }
        
        public void Load(Source source)
        {
            // If the source gives no reader, nothing is loaded and the node keeps its current
            // values.
            XmlReader reader = source.CreateReader();
            if(reader != null)
                Load(reader);
        }

        public void Save(XmlWriter writer)
        {
            // The blank root has kind 0, so the saved top element is written with the name
            // registered for 0, "config".
            ConfigElement root = new ConfigElement(null, "", 0);
            Save(root);
            root.Save(writer);
        }
        
        /// <summary>
        /// Creates the target folder if needed and writes UTF-8 indented by three spaces. The
        /// finally block closes the writer even when saving throws.
        /// </summary>
        public void Save(string path)
        {
            XmlTextWriter writer = null;
            try{
                System.IO.FileInfo file = new System.IO.FileInfo(path);
                if(!file.Directory.Exists)
                    file.Directory.Create();
                writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.IndentChar = ' ';
                writer.Indentation = 3;

                writer.WriteStartDocument();
                Save(writer);
                writer.WriteEndDocument();
            }finally{
                if(writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// In-memory element that keeps a kind, a name and value taken from the name and value
        /// attributes, other attributes keyed by kind, and children grouped by kind and then by
        /// name.
        /// </summary>
        public class ConfigElement
        {
            private string elementValue = string.Empty;

            private string elementName;

            private int kind;

            private Hashtable attributes;

            private ConfigNode.ConfigElement parent;

            /// <summary>
            /// Maps each kind to a Hashtable from name to ConfigElement, so no two children share
            /// both kind and name. It is created only when first needed.
            /// </summary>
            private Hashtable children;

            public ConfigElement(ConfigNode.ConfigElement parent, string name, int type)
            {
                this.parent = parent;
                elementName = name;
                kind = type;
            }

            /// <summary>
            /// Used for children while parsing; kind 0 lets the child take the kind of whatever
            /// element it reads.
            /// </summary>
            private ConfigElement(ConfigNode.ConfigElement parent)
            {
                kind = 0;
                elementName = "";
                this.parent = parent;
            }

            public void Clear()
            {
                attributes = null;
                if(children != null)
                    children.Clear();
                elementValue = null;
            }

            public string GetAttribute(int key)
            {
                return attributes == null ? null : attributes[key] as string;
            }

            public void SetAttribute(int key, string value)
            {
                if(attributes == null)
                    attributes = new Hashtable();
                attributes[key] = value;
            }

            public IDictionary GetChildren(int type)
            {
                return children == null ? null : children[type] as IDictionary;
            }

            /// <summary>
            /// With create false, a missing child yields null and nothing is allocated. With create
            /// true, the children map, the kind group and the child are each created on demand,
            /// with this element as parent. For example, GetOrAddSection("a") on an empty element
            /// leaves a new section at children[1]["a"].
            /// </summary>
            public ConfigNode.ConfigElement this[int childKind, string childName, bool create] {
                get {
                    if(children == null)
                        if(create)
                            children = new Hashtable();
                        else
                            return null;
                    Hashtable group = children[childKind] as Hashtable;
                    ConfigElement child = null;
                    if(group != null)
                        child = group[childName] as ConfigElement;
                    else if(create)
                        children[childKind] = group = new Hashtable();
                    if(child == null && create)
                        group[childName] = child = new ConfigElement(this, childName, childKind);
                    return child;
                }
            }

            public ConfigNode.ConfigElement this[int childKind, string childName] {
                get { return this[childKind, childName, true]; }
            }

            public ConfigNode.ConfigElement GetOrAddSection(string name)
            {
                return this[ConfigNode.KindSection, name, true];
            }
            
            public ConfigNode.ConfigElement GetSection(string name, bool create)
            {
                return this[ConfigNode.KindSection, name, create];
            }

            public ConfigNode.ConfigElement GetOrAddPropertyGroup(string name)
            {
                return this[ConfigNode.KindPropertyGroup, name, true];
            }

            public ConfigNode.ConfigElement GetPropertyGroup(string name, bool create)
            {
                return this[ConfigNode.KindPropertyGroup, name, true];
            }

            public ConfigNode.ConfigElement GetOrAddProperty(string name)
            {
                return this[ConfigNode.KindProperty, name, true];
            }

            /// <summary>
            /// Returns string.Empty when the property is absent, but null when the property exists
            /// with no value attribute.
            /// </summary>
            public string this[string propertyName] {
                get {
                    ConfigNode.ConfigElement property = GetProperty(propertyName, false);
                    return property == null ? string.Empty : property.Value;
                }
            }

            public ConfigNode.ConfigElement GetProperty(string name, bool create)
            {
                return this[ConfigNode.KindProperty, name, create];
            }

            public string Name {
                get { return elementName; }
            }

            public int Type {
                get { return kind; }
            }

            public string Value {
                get { return elementValue; }
                set { elementValue = value; }
            }

            public ConfigNode.ConfigElement Parent {
                get { return parent; }
            }

            /// <summary>
            /// Acts only when the reader is on an element and this element's kind is 0 or matches
            /// the element's name. When it acts, it leaves the reader just past the element's end,
            /// which the parent's loop relies on.
            /// </summary>
            public void Load(XmlReader reader)
            {
                if(reader.NodeType == XmlNodeType.Element)
                {
                    int readKind = ConfigNode.RegisterName(reader.Name);
                    if(kind == 0 || kind == readKind)
                    {
                        kind = readKind;
                        // name and value go to fields, not to the attribute table. A missing name
                        // becomes empty, while a missing value stays null.
                        elementName = reader.GetAttribute("name") ?? string.Empty;
                        elementValue = reader.GetAttribute("value");
                        if(reader.MoveToFirstAttribute())
                        {
                            attributes = new Hashtable();
                            do {
                                switch(reader.Name)
                                {
                                case "name": break;
                                case "value": break;
                                default:
                                    if(attributes == null)
                                        attributes = new Hashtable();
                                    // Each other attribute is stored under the kind registered for
                                    // its name, so Save can turn the number back into the same
                                    // attribute name.
                                    attributes[ConfigNode.RegisterName(reader.Name)] = reader.Value;
                                    break;
                                }
                            }while(reader.MoveToNextAttribute());
                            // Returns from the attribute nodes to the element so IsEmptyElement
                            // and Read below act on the element itself.
                            reader.MoveToElement();
                        }
						if(!reader.IsEmptyElement)
						{
							bool f = reader.Read();
							while(f)
							{
								switch(reader.NodeType)
								{
								// The child's Load already moves past the child's end, so the loop
								// looks at the current node again without an extra Read.
								case System.Xml.XmlNodeType.Element:
									ConfigElement child = new ConfigElement(this);
									child.Load(reader);
									
                                    if(children == null)
                                        children = new Hashtable();

									Hashtable group = children[child.kind] as Hashtable;
									if(group == null)
										children[child.kind] = group = new Hashtable();
									// A later sibling with the same kind and name replaces the
									// earlier one.
									group[child.elementName] = child;
									break;
								case System.Xml.XmlNodeType.EndElement:
									f = false;
									break;
								// Text, whitespace and comments are passed over; element text is
								// never kept as the value.
								default:
									f = reader.Read();
									break;
								}
							}
						}
                        // Moves past this element's end tag, or past the element itself when it
                        // had no content.
                        reader.Read();
                    }
                }
            }
            /// <summary>
            /// Writes name and value only when they are non-empty. Attributes and children come out
            /// in Hashtable enumeration order, with children grouped by kind, not in the order they
            /// were read.
            /// </summary>
            public void Save(XmlWriter writer)
            {
                writer.WriteStartElement(ConfigNode.GetName(kind));
                if(elementName != null && elementName.Length > 0)
                    writer.WriteAttributeString("name", elementName);
                if(elementValue != null && elementValue.Length > 0)
                    writer.WriteAttributeString("value", elementValue);

                if(attributes != null)
                    foreach(DictionaryEntry attribute in attributes)
                        writer.WriteAttributeString(ConfigNode.GetName((int)attribute.Key), attribute.Value as string);
                if(children != null)
                    foreach(Hashtable group in children.Values)
                        foreach(ConfigElement child in group.Values)
                            child.Save(writer);
                writer.WriteEndElement();
            }
        }
	}
}
