/*
 * Holds a list of font directories for editing in a property grid; each directory has a path, an
 * optional registry key and its own settings object. The collection describes itself through
 * ICustomTypeDescriptor and shows every entry as a property named by its index. Its converter
 * offers a drop-down of add commands, which become a private marker subclass that ApplyAction
 * reads to open a folder dialog or append the system fonts folder. Each entry's converter offers
 * "remove", which the item descriptor turns into RemoveAt on the collection.
 */
namespace Dalronia.Drawing.Fonts2
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;

  /// <summary>
  /// With this converter, each entry in the grid gets a drop-down whose only choice is "remove",
  /// and can still expand to show its sub-properties.
  /// </summary>
  [TypeConverter(typeof(FontDirectory.FontDirectoryConverter))]
  internal class FontDirectory
  {
    private string path;
    private string registryKey;
    private PseudoFontSettings settings;

    internal Hashtable cache = new Hashtable();
    internal ArrayList directories = new ArrayList();

    public FontDirectory(string path, string registryKey, PseudoFontSettings settingsSource)
    {
      this.path = path;
      this.registryKey = registryKey;
      // Each directory gets its own new PseudoFontSettings built from the source it is given, so
      // two entries never hold the same settings instance.
      settings = new PseudoFontSettings(settingsSource);
    }

    [Browsable(false)]
    public string Path
    {
      get
      {
        return path;
      }
    }

    [Browsable(false)]
    public string RegistryKey
    {
      get
      {
        return registryKey;
      }
    }

    /// <summary>
    /// RefreshProperties.All makes the grid read every property again after Settings is assigned,
    /// so values that ApplySource changed are shown.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public PseudoFontSettings Settings
    {
      get
      {
        return settings;
      }

      set
      {
        // The existing settings object is updated from value instead of being replaced, so the
        // getter returns the same reference before and after an assignment.
        settings.ApplySource(value);
      }
    }

    /// <summary>
    /// The index is both the position the descriptor reads and removes at and the property name;
    /// for example, index 3 gives a property named "3".
    /// </summary>
    internal PropertyDescriptor CreateItemDescriptor(int index, Attribute[] attributes)
    {
      return new FontDirectoryItemDescriptor(index, this, index.ToString(), attributes);
    }

    [TypeConverter(typeof(FontDirectory.FontDirectoryCollection.FontDirectoryCollectionConverter))]
    public class FontDirectoryCollection : ICustomTypeDescriptor
    {
      /// <summary>
      /// Passed to every directory that ApplyAction adds; for a CollectionAction marker it is null.
      /// </summary>
      private PseudoFontSettings settings;
      /// <summary>
      /// The indexer reads entries with 'as', so an entry that is not a FontDirectory reads as
      /// null.
      /// </summary>
      internal ArrayList items = new ArrayList();

      public FontDirectoryCollection(PseudoFontSettings settings)
      {
        this.settings = settings;
      }

      public int Count
      {
        get
        {
          return items.Count;
        }
      }

      public FontDirectory this[int index]
      {
        get
        {
          return items[index] as FontDirectory;
        }
      }

      public void RemoveAt(int index)
      {
        items.RemoveAt(index);
      }

      /// <summary>
      /// Acts only when source is a CollectionAction marker; any other collection, including null,
      /// leaves the list unchanged.
      /// </summary>
      public void ApplyAction(FontDirectoryCollection source)
      {
        if (source as CollectionAction != null)
        {
          switch ((source as CollectionAction).action)
          {
            case "Add new directory...":
              FolderBrowserDialog dialog = new FolderBrowserDialog();
              dialog.Description = "Select new font directory";
              // If the dialog is cancelled, nothing is added.
              if (dialog.ShowDialog() == DialogResult.OK)
              {
                foreach (FontDirectory directory in items)
                {
                  // The comparison ignores case, and it checks only entries with no registry key,
                  // so a system fonts entry with the same path does not block adding the folder as
                  // a plain directory. On a match, the exception is thrown before anything is
                  // added.
                  if (directory.Path.ToLower() == dialog.SelectedPath.ToLower()
                    && directory.RegistryKey == null)
                    throw new ArgumentException("Directory already in list");
                }
                items.Add(new FontDirectory(dialog.SelectedPath, null, settings));
              }
              break;

            case "Add system fonts...":
              // Example: if SystemDirectory is C:\Windows\System32, its parent is C:\Windows, and
              // fontsPath becomes "c:\windows\fonts", lowercased so it can be compared with
              // ToLower'd paths.
              string fontsPath = (new System.IO.DirectoryInfo(System.Environment.SystemDirectory).Parent.FullName + "\\fonts").ToLower();
              foreach (FontDirectory directory in items)
              {
                // This counts as a duplicate only when both the path and the registry key match;
                // the key is compared without regard to case. A plain entry for the same folder
                // does not block this one.
                if (directory.Path.ToLower() == fontsPath &&
                  directory.RegistryKey != null &&
                  directory.RegistryKey.ToUpper() == @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts".ToUpper())
                  throw new ArgumentException("Directory already in list");
              }
              // The stored path comes from the lowercased string through DirectoryInfo.FullName,
              // so it keeps the lowercase letters.
              items.Add(new FontDirectory(
                  new System.IO.DirectoryInfo(fontsPath).FullName,
                  @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts",
                  settings));
              break;
          }
        }
      }

      /// <summary>
      /// Passing true makes TypeDescriptor ignore this ICustomTypeDescriptor implementation, so
      /// these forwarding members do not call back into themselves.
      /// </summary>
      AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
      {
        return TypeDescriptor.GetAttributes(this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
      {
        return TypeDescriptor.GetClassName(this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
      {
        return TypeDescriptor.GetComponentName(this, true);
      }

      TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
      {
        return TypeDescriptor.GetConverter(this, true);
      }

      EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
      {
        return TypeDescriptor.GetDefaultEvent(this, true);
      }

      PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
      {
        return TypeDescriptor.GetDefaultProperty(this, true);
      }

      object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type editorBaseType)
      {
        return TypeDescriptor.GetEditor(this, editorBaseType, true);
      }

      EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
      {
        return TypeDescriptor.GetEvents(this, attributes, true);
      }

      EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
      {
        return TypeDescriptor.GetEvents(this, true);
      }

      /// <summary>
      /// Builds new descriptors on every call and ignores the attributes filter, so every item is
      /// always returned; an empty list gives an empty collection. Each item carries
      /// RefreshProperties.All so the grid rebuilds the rows after a change, and indexes are
      /// numbered again after a removal.
      /// </summary>
      PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
      {
        Attribute[] itemAttributes = new Attribute[] { new RefreshPropertiesAttribute(RefreshProperties.All) };
        PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
        for (int i = 0; i < items.Count; i++)
          result.Add(this[i].CreateItemDescriptor(i, itemAttributes));
        return result;
      }

      PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
      {
        Attribute[] itemAttributes = new Attribute[] { new RefreshPropertiesAttribute(RefreshProperties.All) };
        PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
        for (int i = 0; i < items.Count; i++)
          result.Add(this[i].CreateItemDescriptor(i, itemAttributes));
        return result;
      }

      /// <summary>
      /// The collection owns every item property, which matches the descriptors casting component
      /// to FontDirectoryCollection in GetValue and SetValue.
      /// </summary>
      object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
      {
        return this;
      }

      /// <summary>
      /// A marker value made by the converter when a command is picked. It has null settings and an
      /// empty items list, so it describes no item rows.
      /// </summary>
      private class CollectionAction : FontDirectoryCollection
      {
        internal string action;

        public CollectionAction(string action)
          : base(null)
        {
          this.action = action;
        }
      }

      internal class FontDirectoryCollectionConverter
        : ExpandableObjectConverter
      {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
          if (destinationType == typeof(string))
            return true;
          else
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A real collection converts to an empty string, so the grid's value cell stays blank,
        /// while a marker shows its command text.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
          if (destinationType == typeof(string))
          {
            if (value is CollectionAction)
            {
              return (value as CollectionAction).action;
            }
            else
              return string.Empty;
          }
          else
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
          if (sourceType == typeof(string))
            return true;
          else
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Only the two exact command strings convert; any other string goes to the base converter,
        /// which throws NotSupportedException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
          if (value is string)
          {
            var text = value as string;
            switch (text)
            {
              case "Add new directory...":
              case "Add system fonts...":
                return new CollectionAction(value as string);
            }
          }
          return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
          return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
          // Exclusive standard values make this a drop-down with no free text, so ConvertFrom only
          // ever receives one of the listed commands.
          return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
          // The list order sets the order of the drop-down: system fonts first, then a new
          // directory.
          var values = new[] { new CollectionAction("Add system fonts..."), new CollectionAction("Add new directory...") };

          return new TypeConverter.StandardValuesCollection(values);
        }
      }
    }

    /// <summary>
    /// A marker for an entry-level command; it is built with null path, key and settings source,
    /// and it exists only to carry the action text to SetValue.
    /// </summary>
    private class FontDirectoryAction : FontDirectory
    {
      internal string action;

      public FontDirectoryAction(string action)
        : base(null, null, null)
      {
        this.action = action;
      }
    }

    internal class FontDirectoryConverter
      : ExpandableObjectConverter
    {
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        if (destinationType == typeof(string))
          return true;
        else
          return base.CanConvertTo(context, destinationType);
      }

      /// <summary>
      /// For a destination other than string, this returns null instead of passing the call to the
      /// base converter.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == typeof(string))
        {
          if (value is FontDirectoryAction)
          {
            return (value as FontDirectoryAction).action;
          }
          else
            return string.Empty;
        }
        else
          return null;
      }

      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
        if (sourceType == typeof(string))
          return true;
        else
          return base.CanConvertFrom(context, sourceType);
      }

      public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
        if (value is string)
        {
          var text = value as string;
          // The match is exact and case-sensitive, so only the lowercase text "remove" from the
          // drop-down produces the marker.
          if (text == "remove")
            return new FontDirectoryAction("remove");
        }
        return base.ConvertFrom(context, culture, value);
      }

      public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
      {
        return true;
      }

      public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
        return true;
      }

      public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        var values = new FontDirectory[] { new FontDirectoryAction("remove") };

        return new TypeConverter.StandardValuesCollection(values);
      }
    }

    /// <summary>
    /// One grid row per list entry. It is found by position in the collection given as component,
    /// not by the captured directory.
    /// </summary>
    private class FontDirectoryItemDescriptor
      : PropertyDescriptor
    {
      /// <summary>
      /// Fixed when the descriptor is created; it stays correct only until the list changes. The
      /// RefreshProperties attribute gets the grid to build new descriptors after a change.
      /// </summary>
      private int index;
      /// <summary>
      /// Used only for the display name; values are read again through the collection at call time.
      /// </summary>
      private FontDirectory directory;

      public FontDirectoryItemDescriptor(int index, FontDirectory directory, string name, Attribute[] attributes)
        : base(name, attributes)
      {
        this.index = index;
        this.directory = directory;
      }

      public override bool CanResetValue(object component)
      {
        return false;
      }

      public override Type ComponentType
      {
        get
        {
          return typeof(FontDirectoryCollection);
        }
      }

      public override object GetValue(object component)
      {
        // Reads the entry at the stored index each time, so the value reflects the collection's
        // current contents.
        return (component as FontDirectoryCollection)[index];
      }

      public override bool IsReadOnly
      {
        get
        {
          return false;
        }
      }

      public override Type PropertyType
      {
        get
        {
          return typeof(FontDirectory);
        }
      }

      public override void ResetValue(object component)
      {
      }

      /// <summary>
      /// Only the "remove" marker does anything; any other value, including a real FontDirectory,
      /// is ignored without error.
      /// </summary>
      public override void SetValue(object component, object value)
      {
        if (value as FontDirectoryAction != null)
        {
          switch ((value as FontDirectoryAction).action)
          {
            case "remove":
              (component as FontDirectoryCollection).RemoveAt(index);
              break;
          }
        }
      }

      public override bool ShouldSerializeValue(object component)
      {
        // Returning true makes the grid treat every entry as changed from its default, so it shows
        // the values in bold.
        return true;
      }

      public override string DisplayName
      {
        get
        {
          // G2 formats with two significant digits: 7 shows as "[7] path" and 42 as "[42] path",
          // but 123 shows as "[1.2E+02] path".
          return string.Format("[{0}] {1}", index.ToString("G2"), directory.Path);
        }
      }
    }

    /// <summary>
    /// Stores the list it is given, and forwards each ICustomTypeDescriptor member to
    /// TypeDescriptor's default behaviour for this object. Passing true keeps these calls from
    /// coming back into the interface.
    /// </summary>
    private class FontDirectoryListDescriptor : ICustomTypeDescriptor
    {
      private ArrayList list;

      public FontDirectoryListDescriptor(ArrayList list)
      {
        this.list = list;
      }

      TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
      {
        return TypeDescriptor.GetConverter(this, true);
      }

      EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
      {
        return TypeDescriptor.GetEvents(this, attributes, true);
      }

      EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
      {
        return TypeDescriptor.GetEvents(this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
      {
        return TypeDescriptor.GetComponentName(this, true);
      }

      object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
      {
        return this;
      }

      AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
      {
        return TypeDescriptor.GetAttributes(this, true);
      }

      PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
      {
        return TypeDescriptor.GetProperties(this, attributes, true);
      }

      PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
      {
        return TypeDescriptor.GetProperties(this, true);
      }

      object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type editorBaseType)
      {
        return TypeDescriptor.GetEditor(this, editorBaseType, true);
      }

      PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
      {
        return TypeDescriptor.GetDefaultProperty(this, true);
      }

      EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
      {
        return TypeDescriptor.GetDefaultEvent(this, true);
      }

      string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
      {
        return TypeDescriptor.GetClassName(this, true);
      }
    }
  }
}
