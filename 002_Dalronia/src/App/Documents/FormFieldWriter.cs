/*
 * Turns form-field data into WordprocessingML form-field markup. FormFieldOptions scans the
 * records of a PartProperties and fills in its enabled, visible, hidden, required and flags values
 * from the record kinds it recognises. FormFieldWriter is a record visitor: Process writes one
 * w:ffData element through the inherited Writer. It writes the name and calcOnExit first, then any
 * non-empty macro and help texts, then exactly one element that depends on the field type. Every
 * element and attribute uses the w prefix in the WordprocessingML main namespace.
 */
using System;
using System.Xml;
using Serialization.Writers;
using Toolkit.Core.Files;
using Dalronia.Office.Records;

namespace App.Documents
{
    public class FormFieldOptions
    {
        public bool Enabled;
        public bool Visible;
        public bool Hidden;
        public bool Required;
        public uint Flags;

        /// <summary>
        /// Every record is checked against every kind, so if a kind appears twice its last
        /// occurrence wins. FieldFlags and ExtendedFieldFlags both store into Flags, so whichever
        /// comes later in Records decides the value.
        /// </summary>
        public FormFieldOptions(PartProperties properties)
        {
            foreach (CellRecord record in properties.Records)
            {
                if (record.Kind == CellRecord.CellRecordKind.FieldEnabled)
                {
                    // The boolean kinds look only at the first byte of the record's data.
                    Enabled = BitTests.ToBool(record.Data[0]);
                }
                if (record.Kind == CellRecord.CellRecordKind.FieldVisible)
                {
                    Visible = BitTests.ToBool(record.Data[0]);
                }
                if (record.Kind == CellRecord.CellRecordKind.FieldRequired)
                {
                    Required = BitTests.ToBool(record.Data[0]);
                }
                if (record.Kind == CellRecord.CellRecordKind.FieldHidden)
                {
                    Hidden = BitTests.ToBool(record.Data[0]);
                }
                if (record.Kind == CellRecord.CellRecordKind.FieldFlags)
                {
                    // BitConverter reads four bytes from index 0 in the machine's byte order, so
                    // Data needs at least four bytes or an ArgumentException is thrown.
                    Flags = BitConverter.ToUInt32(record.Data, 0);
                    // Any nonzero flag value turns Enabled on: flags 0x4 gives Enabled true, while
                    // 0 leaves it unchanged. A FieldEnabled record later in the list can still
                    // overwrite it.
                    if (Flags > 0)
                    {
                        Enabled = true;
                    }
                }
                if (record.Kind == CellRecord.CellRecordKind.ExtendedFieldFlags)
                {
                    Flags = BitConverter.ToUInt32(record.Data, 0);
                    if (Flags > 0)
                    {
                        Enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visitor that Process drives once per FormField, writing straight into the shared XmlWriter
    /// held by the XmlPartWriter base.
    /// </summary>
    public class FormFieldWriter : XmlPartWriter, IRecordVisitor<FormField>
    {

        /// <summary>
        /// Sentinel compared with field.Result: when Result equals it, the checkBox's checked
        /// element and the ddList's result element are left out.
        /// </summary>
        private const int NoValue = 25;

        public FormFieldWriter(XmlWriter writer) : base(writer) { }

        /// <summary>
        /// The child order below is fixed: name, calcOnExit, optional entryMacro, exitMacro,
        /// helpText and statusText, then the type-specific element.
        /// </summary>
        public void Process(Dalronia.Office.Records.FormField field)
        {
            Writer.WriteStartElement("w", "ffData", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            Writer.WriteStartElement("w", "name", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.Name);
            Writer.WriteEndElement();

            // calcOnExit is always written, with val "1" when CalculateOnExit is true and "0"
            // otherwise.
            Writer.WriteStartElement("w", "calcOnExit", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (field.CalculateOnExit)
            {
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
            }
            else
            {
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
            }
            Writer.WriteEndElement();

            // Optional strings are written only when they are non-null and non-empty, so an empty
            // macro produces no element at all.
            if (field.EntryMacro != null && field.EntryMacro.Length > 0)
            {
                Writer.WriteStartElement("w", "entryMacro", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.EntryMacro);
                Writer.WriteEndElement();
            }

            if (field.ExitMacro != null && field.ExitMacro.Length > 0)
            {
                Writer.WriteStartElement("w", "exitMacro", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.ExitMacro);
                Writer.WriteEndElement();
            }

            if (field.HelpText != null && field.HelpText.Length > 0)
            {
                Writer.WriteStartElement("w", "helpText", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Help and status text carry type "text", which marks val as literal text rather
                // than a reference.
                Writer.WriteAttributeString("w", "type", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", "text");
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.HelpText);
                Writer.WriteEndElement();
            }

            if (field.StatusText != null && field.StatusText.Length > 0)
            {
                Writer.WriteStartElement("w", "statusText", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                Writer.WriteAttributeString("w", "type", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", "text");
                Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.StatusText);
                Writer.WriteEndElement();
            }

            // Each case opens exactly one type element and leaves it open for its children; the
            // first WriteEndElement after the switch closes it.
            switch (field.FieldType)
            {
                case FormField.FormFieldType.Text:
                    Writer.WriteStartElement("w", "textInput", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                    // The Regular text type is written as no type element; any other type is
                    // written under the name returned by GetTextTypeName.
                    if (field.TextType != FormField.TextInputType.Regular)
                    {
                        Writer.WriteStartElement("w", "type", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", FormField.GetTextTypeName(field.TextType));
                        Writer.WriteEndElement();
                    }
                    // A MaxLength of zero or less writes no maxLength element.
                    if (field.MaxLength > 0)
                    {
                        Writer.WriteStartElement("w", "maxLength", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.MaxLength.ToString());
                        Writer.WriteEndElement();
                    }
                    if (field.Format != null && field.Format.Length > 0)
                    {
                        Writer.WriteStartElement("w", "format", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.Format);
                        Writer.WriteEndElement();
                    }
                    if (field.DefaultText != null && field.DefaultText.Length > 0)
                    {
                        Writer.WriteStartElement("w", "default", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.DefaultText);
                        Writer.WriteEndElement();
                    }
                    break;
                case FormField.FormFieldType.CheckBox:
                    Writer.WriteStartElement("w", "checkBox", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // For example, Result 1 writes checked with val "1", while Result equal to
                    // NoValue writes no checked element.
                    if (field.Result != NoValue)
                    {
                        Writer.WriteStartElement("w", "checked", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.Result.ToString());
                        Writer.WriteEndElement();
                    }
                    // Only sizes from 2 to 3168 inclusive are written as size: 20 gives size val
                    // "20", while 0 or 4000 gives an empty sizeAuto element instead.
                    if (field.Size >= 2 && field.Size <= 3168)
                    {
                        Writer.WriteStartElement("w", "size", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.Size.ToString());
                        Writer.WriteEndElement();
                    }
                    else
                    {
                        Writer.WriteStartElement("w", "sizeAuto", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteEndElement();
                    }
                    // The checkbox default is always written, even when DefaultValue is zero.
                    Writer.WriteStartElement("w", "default", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.DefaultValue.ToString());
                    Writer.WriteEndElement();
                    break;
                case FormField.FormFieldType.DropDown:
                    Writer.WriteStartElement("w", "ddList", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // The dropdown writes only its result value here, again skipped when Result
                    // equals NoValue.
                    if (field.Result != NoValue)
                    {
                        Writer.WriteStartElement("w", "result", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        Writer.WriteAttributeString("w", "val", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main", field.Result.ToString());
                        Writer.WriteEndElement();
                    }
                    break;
                // Any other field type falls back to an empty textInput, so the two closing calls
                // below stay balanced.
                default:
                    Writer.WriteStartElement("w", "textInput", @"http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    break;
            }
            // The first call closes the type element opened in the switch; the second closes
            // ffData.
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }
    }
}
