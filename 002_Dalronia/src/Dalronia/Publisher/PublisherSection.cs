/*
 * Gathers eleven settings groups (general formatting, page, fonts, security, PDF and alternate
 * output, and several input formats) into one configuration object that can be read from and
 * written to XML. Each constructor builds the groups and registers each one through Add in two
 * places. The keyed sections collection is what the save paths iterate. The name lookup is what
 * the load path uses to route each section element to its group by its name attribute. Some groups
 * are built with references to others, so the fields are readonly and the public setters hand
 * values to Set on the existing object instead of replacing it.
 */
namespace Dalronia.Publisher
{
   /// <summary>
   /// The fixed GUID and the AutoDual class interface expose the class to COM clients through a
   /// dual interface over its public members.
   /// </summary>
   [System.Runtime.InteropServices.Guid("05D17CD4-D9D7-42ea-8A7C-97AE4991C52C")]
   [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
   public class PublisherSection : System.Configuration.ConfigurationSection,
      System.ComponentModel.ICustomTypeDescriptor
   {
      /// <summary>
      /// Keyed by PageSetting; Save and SerializeElement iterate it to write every group.
      /// </summary>
      internal readonly Dalronia.Configuration.SettingsCollection sections;
      private readonly Dalronia.Publisher.Configuration.FormattingContext general;
      private readonly Dalronia.Publisher.Configuration.PageSettings page;
      private readonly Dalronia.Publisher.Configuration.FontSettings fonts;
      private readonly Dalronia.Publisher.Configuration.PdfSecurity security;
      private readonly Dalronia.Publisher.Configuration.PdfOutputOptions pdf;
      private readonly Dalronia.Publisher.Configuration.AltOutput alt;
      private readonly Dalronia.Publisher.Configuration.FoInput xslFo;
      private readonly Dalronia.Publisher.Configuration.SvgInputOptions svg;
      private readonly Dalronia.Publisher.Configuration.HtmlInputSettings html;
      private readonly Dalronia.Publisher.Configuration.WordInput word;
      private readonly Dalronia.Publisher.Configuration.DocumentConfiguration input;
      /// <summary>
      /// Maps each group's SectionName to the group. LoadSection looks names up here, so a name
      /// read from XML must match SectionName exactly, since the default string comparer is
      /// case-sensitive.
      /// </summary>
      private readonly System.Collections.Generic.Dictionary<string, Dalronia.Publisher.Configuration.ConfigSection> sectionsByName = new System.Collections.Generic.Dictionary<string, Dalronia.Publisher.Configuration.ConfigSection>();
      public PublisherSection()
      {
         // Groups are created in dependency order. Security and general exist before
         // PdfOutputOptions receives them, and page, fonts and general exist before FoInput and
         // HtmlInputSettings receive them. Moving those creations later would pass
         // still-unassigned null fields.
         sections = new Dalronia.Configuration.SettingsCollection();
         Add(Dalronia.Configuration.PageSetting.RenderSettingKey, general = new Dalronia.Publisher.Configuration.FormattingContext());
         Add(Dalronia.Configuration.PageSetting.PageSettings, page = new Dalronia.Publisher.Configuration.PageSettings());
         Add(Dalronia.Configuration.PageSetting.DocumentConfiguration, input = new Dalronia.Publisher.Configuration.DocumentConfiguration());
         Add(Dalronia.Configuration.PageSetting.FontSettings, fonts = new Dalronia.Publisher.Configuration.FontSettings());
         Add(Dalronia.Configuration.PageSetting.PdfSecurity, security = new Dalronia.Publisher.Configuration.PdfSecurity());
         Add(Dalronia.Configuration.PageSetting.PdfOutputOptions, pdf = new Dalronia.Publisher.Configuration.PdfOutputOptions(security, general));
         Add(Dalronia.Configuration.PageSetting.FoInput, xslFo = new Dalronia.Publisher.Configuration.FoInput(page, fonts, general));
         Add(Dalronia.Configuration.PageSetting.SvgInputOptions, svg = new Dalronia.Publisher.Configuration.SvgInputOptions());
         Add(Dalronia.Configuration.PageSetting.HtmlInputSettings, html = new Dalronia.Publisher.Configuration.HtmlInputSettings(page));
         Add(Dalronia.Configuration.PageSetting.WordInput, word = new Dalronia.Publisher.Configuration.WordInput());
         Add(Dalronia.Configuration.PageSetting.AltOutput, alt = new Dalronia.Publisher.Configuration.AltOutput());
      }
      /// <summary>
      /// The dependent groups receive this instance's new security, general, page and fonts
      /// objects, not those of source. A null source throws NullReferenceException at the first
      /// field read.
      /// </summary>
      public PublisherSection(PublisherSection source)
      {
         sections = new Dalronia.Configuration.SettingsCollection();
         Add(Dalronia.Configuration.PageSetting.RenderSettingKey, general = new Dalronia.Publisher.Configuration.FormattingContext((Dalronia.Publisher.Configuration.ConfigSection) source.general));
         Add(Dalronia.Configuration.PageSetting.PageSettings, page = new Dalronia.Publisher.Configuration.PageSettings(source.page));
         Add(Dalronia.Configuration.PageSetting.DocumentConfiguration, input = new Dalronia.Publisher.Configuration.DocumentConfiguration((Dalronia.Publisher.Configuration.ConfigSection) source.input));
         Add(Dalronia.Configuration.PageSetting.FontSettings, fonts = new Dalronia.Publisher.Configuration.FontSettings(source.fonts));
         Add(Dalronia.Configuration.PageSetting.PdfSecurity, security = new Dalronia.Publisher.Configuration.PdfSecurity((Dalronia.Publisher.Configuration.ConfigSection) source.security));
         Add(Dalronia.Configuration.PageSetting.PdfOutputOptions, pdf = new Dalronia.Publisher.Configuration.PdfOutputOptions(security, general, (Dalronia.Publisher.Configuration.ConfigSection) source.pdf));
         Add(Dalronia.Configuration.PageSetting.FoInput, xslFo = new Dalronia.Publisher.Configuration.FoInput(page, fonts, general, (Dalronia.Publisher.Configuration.ConfigSection) source.xslFo));
         Add(Dalronia.Configuration.PageSetting.SvgInputOptions, svg = new Dalronia.Publisher.Configuration.SvgInputOptions(source.svg));
         Add(Dalronia.Configuration.PageSetting.HtmlInputSettings, html = new Dalronia.Publisher.Configuration.HtmlInputSettings(page, source.html));
         Add(Dalronia.Configuration.PageSetting.WordInput, word = new Dalronia.Publisher.Configuration.WordInput((Dalronia.Publisher.Configuration.ConfigSection) source.word));
         Add(Dalronia.Configuration.PageSetting.AltOutput, alt = new Dalronia.Publisher.Configuration.AltOutput((Dalronia.Publisher.Configuration.ConfigSection) source.alt));
      }
      /// <summary>
      /// Registers a group under both its key and its SectionName. A SectionName already present
      /// makes Dictionary.Add throw ArgumentException, so each group needs a distinct name.
      /// </summary>
      private void Add(Dalronia.Configuration.PageSetting key,
         Dalronia.Publisher.Configuration.ConfigSection section)
      {
         sections.Add(key, section);
         sectionsByName.Add(section.SectionName, section);
      }

      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      [
      System.ComponentModel.Category("General Settings"),
      System.ComponentModel.DisplayName("Page"),
      System.ComponentModel.Description("Page settings.")
      ]
      public Dalronia.Publisher.Configuration.PageSettings Page
      {
         get
         {
            return page;
         }
         // The setter keeps the same page object and passes value to its Set, so FoInput and
         // HtmlInputSettings, which hold this object, see the change.
         set
         {
            page.Set(value);
         }
      }

      [
      System.ComponentModel.DisplayName("General Input"),
      System.ComponentModel.Category("Input Settings"),
      System.ComponentModel.Description("General input-related settings."),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
      ]
      public Dalronia.Publisher.Configuration.DocumentConfiguration Input
      {
         get
         {
            return input;
         }
         set
         {
            input.Set(value);
         }
      }

      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      [
      System.ComponentModel.Description("Font-related settings."),
      System.ComponentModel.Category("General Settings"),
      System.ComponentModel.DisplayName("Fonts")
      ]
      public Dalronia.Publisher.Configuration.FontSettings Fonts
      {
         get
         {
            return fonts;
         }
         set
         {
            fonts.Set(value);
         }
      }

      [
      System.ComponentModel.Description("Security options."),
      System.ComponentModel.Category("General Settings"),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.DisplayName("Security")
      ]
      public Dalronia.Publisher.Configuration.PdfSecurity Security
      {
         get
         {
            return security;
         }
         // PdfOutputOptions was built with this security object; updating it through Set keeps
         // that link.
         set
         {
            security.Set(value);
         }
      }

      [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
      [
      System.ComponentModel.DisplayName("PDF Output"),
      System.ComponentModel.Category("Output Settings"),
      System.ComponentModel.Description("PDF output settings.")
      ]
      public Dalronia.Publisher.Configuration.PdfOutputOptions Pdf
      {
         get
         {
            return pdf;
         }
         set
         {
            pdf.Set(value);
         }
      }

      [System.ComponentModel.Category("Output Settings")]
      [
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.DisplayName("ALT Output"),
      System.ComponentModel.Description("ALT output settings.")
      ]
      public Dalronia.Publisher.Configuration.AltOutput Alt
      {
         get
         {
            return alt;
         }
         set
         {
            alt.Set(value);
         }
      }

      [
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.Category("Input Settings"),
      System.ComponentModel.DisplayName("XSL-FO Input"),
      System.ComponentModel.Description("XSL-FO input options.")
      ]
      public Dalronia.Publisher.Configuration.FoInput XslFo
      {
         get
         {
            return xslFo;
         }
         set
         {
            xslFo.Set(value);
         }
      }

      [
      System.ComponentModel.Category("Input Settings"),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.DisplayName("SVG Input"),
      System.ComponentModel.Description("SVG input options.")
      ]
      public Dalronia.Publisher.Configuration.SvgInputOptions Svg
      {
         get
         {
            return svg;
         }
         set
         {
            svg.Set(value);
         }
      }

      [
      System.ComponentModel.Category("Input Settings"),
      System.ComponentModel.Description("HTML input options."),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.DisplayName("HTML Input")
      ]
      public Dalronia.Publisher.Configuration.HtmlInputSettings Html
      {
         get
         {
            return html;
         }
         set
         {
            html.Set(value);
         }
      }

      [
      System.ComponentModel.Category("Input Settings"),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.DisplayName("Word Input"),
      System.ComponentModel.Description("Set of options related to Word input.")
      ]
      public Dalronia.Publisher.Configuration.WordInput Word
      {
         get
         {
            return word;
         }
         set
         {
            word.Set(value);
         }
      }

      [
      System.ComponentModel.DisplayName("General Output"),
      System.ComponentModel.Category("Output Settings"),
      System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
      System.ComponentModel.Description("Set of general output options.")
      ]
      public Dalronia.Publisher.Configuration.FormattingContext General
      {
         get
         {
            return general;
         }
         // PdfOutputOptions and FoInput were built with this object, so it is updated in place
         // rather than replaced.
         set
         {
            general.Set(value);
         }
      }
      #region XML serialization
      /// <summary>
      /// Returns the section itself, so the configuration system hands out this PublisherSection
      /// with its groups.
      /// </summary>
      protected override object GetRuntimeObject()
      {
         return this;
      }

      /// <summary>
      /// One Read must land on an element (the section's own element), otherwise
      /// ConfigurationErrorsException is thrown.
      /// </summary>
      protected override void DeserializeSection(System.Xml.XmlReader reader)
      {
         if (!reader.Read() || reader.NodeType != System.Xml.XmlNodeType.Element)
         {
            throw new System.Configuration.ConfigurationErrorsException(
               "Configuration reader expected to find an element");
         }
         DeserializeElement(reader, false);
      }

      /// <summary>
      /// Reads forward from the current element. Each element named section that the loop reaches
      /// goes to LoadSection with its name attribute; other elements are passed over, but their
      /// children are still visited. serializeCollectionKey is not used. The method returns at the
      /// end tag at the starting depth, or when the reader runs out of nodes.
      /// </summary>
      protected override void DeserializeElement(System.Xml.XmlReader reader,
         bool serializeCollectionKey)
      {
         int depth = reader.Depth;
         while (reader.Read())
         {
            switch (reader.NodeType)
            {
               case System.Xml.XmlNodeType.Element:
                  if (reader.Name == "section")
                  {
                     LoadSection(reader.GetAttribute("name"), reader);
                  }
                  break;
               case System.Xml.XmlNodeType.EndElement:
                  // Only the end tag at the starting element's depth ends the read; end tags of
                  // nested elements are passed over.
                  if (reader.Depth == depth)
                  {
                     return;
                  }
                  break;
            }
         }
      }

      /// <summary>
      /// Loads with a fresh Context and a weight of 1.
      /// </summary>
      public void Load(System.Xml.XmlReader xml)
      {
         Load(xml, new Context(), 1);
      }

      /// <summary>
      /// The three validations run before the log entry exists and outside the try, so their
      /// failures reach the caller. Inside the try, any ArgumentException, including the two thrown
      /// below, is logged against the task and not rethrown, and EndEntry is then skipped.
      /// </summary>
      public void Load(System.Xml.XmlReader xml,
         Context log, double weight)
      {
         ArgumentValidator.ValidateXmlReader(xml);
         ArgumentValidator.ValidateLog(log);
         ArgumentValidator.ValidateWeight(weight);
         int task = log.AppendEntry("Loading configuration data",
            weight);
         try
         {
            // Skips leading non-element nodes, such as a declaration, whitespace or comments;
            // reaching the end of input first throws.
            while (xml.NodeType != System.Xml.XmlNodeType.Element)
            {
               if (!xml.Read())
               {
                  throw new System.ArgumentException(
                     "XmlReader passed doesn't contain configuration settings",
                     "xml");
               }
            }
            // Only a root element named exactly config is accepted; string equality here is
            // ordinal and case-sensitive.
            if (xml.Name != "config")
            {
               throw new System.ArgumentException(
                  "Current xml node in XmlReader has wrong name",
                  "xml");
            }
            // The true passed for serializeCollectionKey has no effect, as DeserializeElement
            // ignores it.
            DeserializeElement(xml, true);
            log.EndEntry(task);
         }
         catch (System.ArgumentException error)
         {
            log.LogException(error, task);
         }
      }

      /// <summary>
      /// Writes a config element holding each group's XML, passing full through to every WriteXml.
      /// </summary>
      public void Save(System.Xml.XmlWriter xml, bool full)
      {
         xml.WriteStartElement("config");
         foreach (Dalronia.Publisher.Configuration.ConfigSection section in sections)
         {
            section.WriteXml(xml, full);
         }
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes a complete UTF-8 document with three-space indentation. The using block disposes
      /// the writer, closing the file even if a group's WriteXml throws.
      /// </summary>
      public void Save(string fileName, bool full)
      {
         using (System.Xml.XmlTextWriter writer =
            new System.Xml.XmlTextWriter(fileName, System.Text.Encoding.UTF8))
         {
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.IndentChar = ' ';
            writer.Indentation = 3;
            writer.WriteStartDocument();
            Save(writer, full);
            writer.WriteEndDocument();
         }
      }

      /// <summary>
      /// Names with no matching group are ignored. A section element without a name attribute
      /// passes null, and TryGetValue then throws ArgumentNullException.
      /// </summary>
      private void LoadSection(string name, System.Xml.XmlReader xml)
      {
         Dalronia.Publisher.Configuration.ConfigSection section;
         if (sectionsByName.TryGetValue(name, out section))
         {
            section.ReadXml(xml);
         }
      }

      /// <summary>
      /// Builds the section text in memory with four-space indentation. Flush is needed before
      /// ToString so output buffered in the XmlTextWriter reaches the StringWriter. parentElement
      /// and saveMode are not used.
      /// </summary>
      protected override string SerializeSection(
              System.Configuration.ConfigurationElement parentElement,
              string name,
              System.Configuration.ConfigurationSaveMode saveMode)
      {
         System.IO.StringWriter text = new System.IO.StringWriter(
            System.Globalization.CultureInfo.InvariantCulture);
         System.Xml.XmlTextWriter writer =
            new System.Xml.XmlTextWriter(text);
         writer.Formatting = System.Xml.Formatting.Indented;
         writer.Indentation = 4;
         writer.IndentChar = ' ';
         SerializeToXmlElement(writer, name);
         writer.Flush();
         return text.ToString();
      }

      protected override bool SerializeToXmlElement(
         System.Xml.XmlWriter writer, string elementName)
      {
         // A null writer yields false and writes nothing.
         if (writer == null)
         {
            return false;
         }
         writer.WriteStartElement(elementName);
         bool result = SerializeElement(writer, false);
         writer.WriteEndElement();
         return result;
      }

      /// <summary>
      /// Always writes each group with full set to true, whereas Save lets the caller choose.
      /// serializeCollectionKey is ignored.
      /// </summary>
      protected override bool SerializeElement(
         System.Xml.XmlWriter writer, bool serializeCollectionKey)
      {
         if (writer == null)
         {
            return false;
         }
         foreach (Dalronia.Publisher.Configuration.ConfigSection section in sections)
         {
            section.WriteXml(writer, true);
         }
         return true;
      }
      #endregion

      #region ICustomTypeDescriptor implementation
      /// <summary>
      /// Each member passes true for noCustomTypeDesc so TypeDescriptor reads the class's own
      /// metadata. Otherwise it would call back into this implementation and recurse without end.
      /// </summary>
      System.ComponentModel.AttributeCollection
         System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
      {
         return System.ComponentModel.TypeDescriptor.GetAttributes(
            this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
      {
         return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
      {
         return System.ComponentModel.TypeDescriptor.GetComponentName(
            this, true);
      }

      System.ComponentModel.TypeConverter
         System.ComponentModel.ICustomTypeDescriptor.GetConverter()
      {
         return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
      }

      System.ComponentModel.EventDescriptor
         System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
      {
         return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
      }

      System.ComponentModel.PropertyDescriptor
         System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
      {
         return System.ComponentModel.TypeDescriptor.GetDefaultProperty(
            this, true);
      }

      object System.ComponentModel.ICustomTypeDescriptor.GetEditor(
         System.Type editorBaseType)
      {
         return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType,
            true);
      }

      System.ComponentModel.EventDescriptorCollection
         System.ComponentModel.ICustomTypeDescriptor.GetEvents(
               System.Attribute[] attributes)
      {
         return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes,
            true);
      }

      System.ComponentModel.EventDescriptorCollection
         System.ComponentModel.ICustomTypeDescriptor.GetEvents()
      {
         return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
      }

      /// <summary>
      /// Keeps only properties whose type derives from ConfigSection, which hides the properties
      /// inherited from ConfigurationSection from a property grid. IsSubclassOf also drops a
      /// property typed as ConfigSection itself.
      /// </summary>
      System.ComponentModel.PropertyDescriptorCollection
         System.ComponentModel.ICustomTypeDescriptor.GetProperties(
               System.Attribute[] attributes)
      {
         System.Collections.Generic.List<
            System.ComponentModel.PropertyDescriptor> properties =
            new System.Collections.Generic.List<
               System.ComponentModel.PropertyDescriptor>();
         foreach (System.ComponentModel.PropertyDescriptor property in
            System.ComponentModel.TypeDescriptor.GetProperties(this, attributes,
               true))
         {
            if (property.PropertyType.IsSubclassOf(
               typeof(Dalronia.Publisher.Configuration.ConfigSection)))
            {
               properties.Add(property);
            }
         }
         return new System.ComponentModel.PropertyDescriptorCollection(
            properties.ToArray());
      }

      System.ComponentModel.PropertyDescriptorCollection
         System.ComponentModel.ICustomTypeDescriptor.GetProperties()
      {
         // Passing null means no attribute filter is applied.
         return
            ((System.ComponentModel.ICustomTypeDescriptor) this).
               GetProperties(
                  null);
      }

      /// <summary>
      /// Every exposed property belongs to this object, so it is the owner for any descriptor.
      /// </summary>
      object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(
         System.ComponentModel.PropertyDescriptor descriptor)
      {
         return this;
      }
      #endregion
   }
}
