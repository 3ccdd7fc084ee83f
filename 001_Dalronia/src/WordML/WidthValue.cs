/*
 * Supporting types for turning WordML into XSL-FO: wrappers that read a width and an on/off value
 * from attributes, a flat grid of cells, an OLE DB row source for merge fields, a field evaluator
 * and a set of table-cell borders. The constructors that take a WordMlReader read from its current
 * node, and the copy constructors call Reset first and accept a null source. DocumentField gets
 * merge values through reader.config.MergeFieldSource; when a value is WordML it wraps it into a
 * full document, runs it through WordMLConverter with the outer config and resources, and keeps
 * only the fo:flow content.
 */
using System;
using System.IO;
using System.Xml; 

namespace Dalronia.WordML
{ 
    // Класс предназначенный для инкапсулирования width 
    internal class WidthValue
    {
        /// <summary>
        /// Raw w:type text; it stays null when the element has none, and ToCalcExpression then
        /// handles it the same way as dxa.
        /// </summary>
        private string type;   // auto, nil, dxa, pct
        private string value;      // значение
        
        public WidthValue()
        {
            Reset();
        }
        
        /// <summary>
        /// Copies both strings from other; a null other leaves both fields null after Reset.
        /// </summary>
        public WidthValue(WidthValue other)
        {
            Reset();
            if (other == null)
                return;

            type = other.GetType();
            value = other.GetValue();
        }

        /// <summary>
        /// Reads w:type and w:w from the element the reader is on.
        /// </summary>
        public WidthValue(WordMlReader reader)
        {
            Reset();
            ReadAttributes(reader);
        }
      
        /// <summary>
        /// Only a non-empty attribute overwrites a field, so a missing or empty w:type or w:w keeps
        /// the earlier value. MoveToElement leaves the reader on the element itself, so the caller
        /// can go on reading from there.
        /// </summary>
        protected void ReadAttributes(WordMlReader reader)
        {
            if (reader.HasAttributes)
            {
                string attr = null;

                attr = reader.GetAttribute("w:type");

                if (attr != null && attr.Length > 0) 
                {
                    type = attr;
                }

                attr = reader.GetAttribute("w:w");

                if (attr != null && attr.Length > 0) 
                {
                    value = attr;
                }
            }
            reader.MoveToElement();
        }

        /// <summary>
        /// Returns the w:type string. The name hides object.GetType, so code holding a WidthValue
        /// gets this string, while code holding it as object gets the runtime type.
        /// </summary>
        public string GetType()
        {
            return type;
        }

        public string GetValue()
        {
            return value;
        }

        /// <summary>
        /// Same result as ToCalcExpression.
        /// </summary>
        public string GetWidth()
        {
            return ToCalcExpression();
        }

        /// <summary>
        /// A missing value or type auto gives null. A missing type, nil or dxa gives the value
        /// followed by pt*0.05, so w:w 200 gives 200pt*0.05. pct gives the value followed by
        /// %*0.02, so 5000 gives 5000%*0.02. Any other type gives null.
        /// </summary>
        public string ToCalcExpression() 
        {
            if (value == null || type == "auto")
                return null;
            
            if (type == null || type == "nil" || type == "dxa")
                return value + "pt*0.05";
                             
            if (type == "pct") 
                return value + "%*0.02";

            return null;
        }

        protected void Reset()
        {
            type = null;
            value = null;
        }
    }

    // Класс предназначенный для инкапсулирования bool значения
    internal class OnOffProperty
    {
        /// <summary>
        /// Holds the text on or off; ReadAttributes keeps only these two values and Reset sets off.
        /// </summary>
        private string state; // можно было использовать значения true false
                               // но по стандарту могут передаваться "on" "off"                     

        public OnOffProperty()
        {
            Reset();
        }

        public OnOffProperty(int defaultValue)
        {//для инициализации значения по умолчанию
            Reset();
        }

        /// <summary>
        /// Copies the state text; a null other leaves off.
        /// </summary>
        public OnOffProperty(OnOffProperty other)
        {
            Reset();
            if (other == null)
                return;
            
            state = other.GetState();
        }

        public OnOffProperty(WordMlReader reader)
        {
            Reset();
            ReadAttributes(reader);
        }

        protected void ReadAttributes(WordMlReader reader)
        {
            //reader.AttributeCount == 0 - нужно обязательно разбирать
            //как булевое свойство истиное(при count=0)
            state = "on";

            // A non-empty w:val replaces the starting on, while an empty or missing one keeps on.
            if (reader.HasAttributes)
            {
                string attr = null;

                attr = reader.GetAttribute("w:val");

                if (attr != null && attr.Length > 0) 
                {
                    state = attr;
                }
            }

            // Any other value, such as true or 1, is reported as a warning in
            // reader.Resources.Warnings and the state falls back to off through Reset.
            if (state != "on" && state != "off") {
                reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ", "Dalronia.WordML", ElementLocation.Create(reader, state)));
                Reset();
            }
            // Moves the reader back from any attribute to the element before returning.
            reader.MoveToElement();
        }

        public string GetState()
        {
            return state;
        }
        // Other name of GetState.
        public string GetValue() { return GetState(); }

        protected void Reset()
        {
            state = "off";
        }
    }
 
    //
    // Matrix
    //
    internal class Matrix:System.Collections.ArrayList
    {
        /// <summary>
        /// The grid size; the list itself holds width * height cells in one flat run.
        /// </summary>
        private int width;
        private int height;

        /// <summary>
        /// Fills every cell with a boxed -1, so a 2 by 3 matrix starts as six -1 entries.
        /// </summary>
        public Matrix (int width, int height)
        {
            this.width = width;
            this.height = height;			

            for (int i = 0; i < this.width * this.height; i++)
                this.Add (-1);
        }

        /// <summary>
        /// Maps row and col to the flat index col * width + row; with width 3, row 1 and col 2 give
        /// 7. Both accessors go through the single-index ArrayList indexer, so an index past the
        /// list end throws ArgumentOutOfRangeException.
        /// </summary>
        public object this [int row, int col]
        {
            get
            {
                return this[col * width + row];
            }            
            set
            {
                this [col * width + row] = value;
            }
        }

        public Matrix CreateCopy ()
        {
            Matrix copy = new Matrix (width, height);

            for (int i = 0; i < width; i++) 
            {
                for (int j = 0; j < height; j++) 
                {
                    object cell = this[i * width + j];
                    if (cell != null) 
                    {
                        RefSlots slots = (RefSlots) cell;
                        
                        if (i == 0 && j == 0 && slots.GetPrimaryRef () != null)
                        {
                            new RefSlots ();
                        }
                    }
                }
            }
            return copy;
        }
    }

    // класс распознавания полей mergefields
    internal class MergeFieldResolver
    {
        /// <summary>
        /// Rows of the first table filled from the select command; recordIndex is the current row
        /// that ResolveMergeField reads.
        /// </summary>
        protected System.Data.DataRowCollection Rows;
        protected int recordIndex;

        /// <summary>
        /// Opens the OLE DB connection, fills a DataSet through an adapter under the table name
        /// XLData and keeps that table's rows, then closes the connection once the rows are in
        /// memory. If Open throws, only the message is written to the console and the constructor
        /// returns with Rows unset.
        /// </summary>
        public MergeFieldResolver(string connectionString, string selectCommand)
        {
            System.Data.OleDb.OleDbConnection oleDbConnection = new 
                System.Data.OleDb.OleDbConnection(connectionString);
            
            try
            {
                oleDbConnection.Open();
            }
            catch (Exception exc)
            {
                System.Console.WriteLine (exc.Message);
                return;
            }
            
            System.Data.OleDb.OleDbCommand oleDbCommand = new 
                System.Data.OleDb.OleDbCommand(selectCommand, oleDbConnection);
            
            System.Data.OleDb.OleDbDataAdapter oleDbDataAdapter = new 
                System.Data.OleDb.OleDbDataAdapter();
            oleDbDataAdapter.SelectCommand = oleDbCommand;

            System.Data.DataSet dataSet = new System.Data.DataSet();
            oleDbDataAdapter.Fill(dataSet, "XLData");
            Rows = dataSet.Tables[0].Rows;
            recordIndex = 0;
            oleDbConnection.Close();
        }

        /// <summary>
        /// Advances before comparing, so with three rows the calls return true, true, false while
        /// recordIndex goes 1, 2, 3. The first row is current before any call, and after false the
        /// index equals Count.
        /// </summary>
        public bool Next()
        {
            return (++recordIndex < Rows.Count);
        }

        /// <summary>
        /// Reads the named column of the current row as text; a DBNull cell gives an empty string,
        /// and an unknown column name makes the DataRow indexer throw ArgumentException.
        /// </summary>
        public string ResolveMergeField(string name)
        {
            return Rows[recordIndex][name].ToString();
        }

        /// <summary>
        /// Reads any row by position without moving recordIndex.
        /// </summary>
        public System.Data.DataRow GetRow(int index)
        {
            return Rows[index];
        }

        /// <summary>
        /// Zero-based index of the current row.
        /// </summary>
        public int RecordNumber { get { return recordIndex; } }
        
        public int Count { get { return Rows.Count; } }
    }

    // класс распознавания полей
    internal class DocumentField 
    {
        /// <summary>
        /// Names for the values that DetectType stores in type.
        /// </summary>
        public const int PlainText = 0;
        public const int WordMarkup = 1;
        public const int FoMarkup = 2;

        /// <summary>
        /// Set by the PAGE, NUMPAGES, TIME, DATE and CURRENTDATE branches of the field-code
        /// constructor.
        /// </summary>
        public bool HasPageField = false;

        /// <summary>
        /// Copied from the merge source's record number when one is configured; stays 0 otherwise.
        /// </summary>
        int recordNumber = 0;

        string fieldName = ""; // на при mergefield - кат в документе хранится именно это

        string prefix = ""; // prefix
        string postfix = ""; // postfix

        /// <summary>
        /// The field-code constructor sets this false only for unknown codes, and both merge-field
        /// constructors set it false at once.
        /// </summary>
        public bool IsRecognized = true; // true - поля распознаны

        string result = "";
        /// <summary>
        /// The field-code constructor never calls DetectType, so its instances keep -1.
        /// </summary>
        int type = -1; // -1 - не определено, 0 - простой текст, 1 - wordml, 2 - fo

        // если это текст
        public DocumentField(string fieldCode, WordMlReader reader, bool simpleField)
        {
            // Tests the upper-cased code against field names in order, and the first prefix that
            // matches fills result and returns; CHARACTERSWITHSPACES is tested before CHARACTERS
            // and PAGES before PAGE, so the longer names win. Most branches look for lower, upper,
            // caps and firstcap anywhere in the lower-cased code and pass a reader property
            // through ApplyCase; for example TITLE \* Upper sets upper.
            string code = fieldCode;

            bool lower = false;
            bool upper = false;
            bool caps = false;
            bool firstCap = false;
            
            if (code.ToUpper().StartsWith("TITLE"))
            {
                if (code.ToUpper().ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase (reader.Author, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("SUBJECT"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Title, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("AUTHOR"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Subject, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("KEYWORDS"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Keywords, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("DESCRIPTION"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.description, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("LASTAUTHOR"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Creator, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("REVISION"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Company, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("TOTALTIME") || 
                     code.ToUpper().StartsWith("TOTALEDITINGTIME"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Manager, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("CREATED") ||
                     code.ToUpper().StartsWith("CREATEDATE"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Template, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("LASTSAVED"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Revision, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("PAGES"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Generator, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("WORDS") ||
                     code.ToUpper().StartsWith("NUMWORDS"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Language, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("CHARACTERSWITHSPACES"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Status, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("CHARACTERS") ||
                     code.ToUpper().StartsWith("NUMCHARS"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Culture, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("CATEGORY"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Category, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("COMPANY"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Version, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("HYPERLINKBASE"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Publisher, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("LINES"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Copyright, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("PARAGRAPHS"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Remarks, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("VERSION"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;
                
                result = ApplyCase(reader.Identifier, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("FILENAME"))
            {
                // With a \p switch and a configured file name, tmp becomes the full path from
                // Path.GetFullPath; otherwise tmp keeps the whole field code text, and that text
                // is what gets cased and returned.
                string tmp = code;

                if( code.IndexOf("\\p") != -1 && reader.config.FileName != null )
                    tmp = Path.GetFullPath(reader.config.FileName);

                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(tmp, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("FILESIZE"))
            {
                // атрибуты \k и \m - kilobyte size and megabyte size

                //атрибуты тоже можно комбинировать
                bool kilobytes = false;
                bool megabytes = false;

                if (code.IndexOf("\\k") != -1)
                    kilobytes = true;

                if (code.IndexOf("\\m") != -1)
                    megabytes = true;

                // When both switches appear, \k wins and \m is dropped.
                if (kilobytes)
                {
                    if (megabytes)
                        megabytes = false;
                }
                
                // в байтах
                long size = reader.config.FileSize; 

                // в килобайтах
                if (kilobytes)
                    size = (int)(reader.config.FileSize / 1024);

                // в мегабайтах
                if (megabytes)
                {
                    // Integer division twice: a FileSize of 3,145,728 gives 3072 with \k and 3
                    // with \m, while 3,145,727 with \m gives 2.
                    size = (int)(reader.config.FileSize / 1024);
                    size = (int)(size / 1024);
                }

                result = size.ToString();
                return;
            }

            else if (code.ToUpper().StartsWith("MANAGER"))
            {
                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(reader.Locale, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("COMMENTS"))
            {
                string comment = null;

                // Takes the text between the first two double quotes, so COMMENTS "draft one" \*
                // Upper gives DRAFT ONE. With fewer than two quotes comment stays null, ApplyCase
                // returns null and result is null.
                int openQuote = code.IndexOf("\"");
                int closeQuote = code.IndexOf("\"",openQuote+1);

                if (closeQuote != -1)
                    comment = code.Substring(openQuote+1,closeQuote-openQuote-1);

                if (code.ToLower().IndexOf("lower") != -1)
                    lower = true;

                if (code.ToLower().IndexOf("upper") != -1)
                    upper = true;

                if (code.ToLower().IndexOf("caps") != -1)
                    caps = true;

                if (code.ToLower().IndexOf("firstcap") != -1)
                    firstCap = true;

                result = ApplyCase(comment, lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("PAGE"))
            {
                // All case flags are still false here, so ApplyCase returns the FO page-number
                // markup unchanged.
                HasPageField = true;
                result = ApplyCase("<fo:page-number />",
                    lower, upper, caps, firstCap);
                return;
            }

            else if (code.ToUpper().StartsWith("NUMPAGES"))
            {
                HasPageField = true;
                result = ApplyCase("<fo:page-number-citation-last />",
                    lower, upper, caps, firstCap);
                return;
            }
            
            // может быть моложно выкрутиться и разрешить 
            // корректно отроботать, если первый формат не
            // сработает проверяю наличие кавычек при формате даты
            else if (code.ToUpper().StartsWith("TIME") ||
                     code.ToUpper().StartsWith("DATE") ||
                     code.ToUpper().StartsWith("CURRENTDATE"))
            {
                // These date branches also set HasPageField. A quoted format, as in DATE \@
                // "dd.MM.yyyy", is passed to FormatNow as dd.MM.yyyy, and without a closing quote
                // the overload without a format is used; each call gets a fresh RunProperties.
                HasPageField = true;

                string format = null;

                int openQuote = code.IndexOf("\"");
                int closeQuote = code.IndexOf("\"",openQuote+1);

                if (closeQuote != -1)
                    format = code.Substring(openQuote+1,closeQuote-openQuote-1);

                if (format != null)
                {
                    result = reader.GetNestingTracker().FormatNow(new RunProperties(), format);
                    return;
                }
                
                else
                {
                    result = reader.GetNestingTracker().FormatNow(new RunProperties());
                    return;
                }
            }

            // он не распознал формат
            else
            {
                // An unknown code is returned as its own text, and IsRecognized is false.
                IsRecognized = false;
                result = code;
            }
        }

        // если wordml введенный пользователем
        public DocumentField(string value, string prefixValue, string postfixValue, WordMlReader reader)
        {
            IsRecognized = false; // по умолчанию не распознанный

            // The field name is kept as given even when result is replaced by the resolved value.
            fieldName = value;

            if (reader.config != null && reader.config.MergeFieldSource != null) 
            {
                // A failing lookup, such as an unknown column, falls back to the field name as the
                // result; the record number is still read afterwards.
                try
                {
                    result = reader.config.MergeFieldSource.ResolveMergeField(value);
                }
                catch (Exception) 
                {
                    result = value;
                }

                recordNumber = reader.config.MergeFieldSource.RecordNumber();
            }
            else
            {
                result = value;
            }

            // DetectType looks at the resolved text, so a column value holding WordML is converted
            // below, while FO markup and plain text are kept as they are.
            DetectType(result);

            if (type == 1)
            {
                // The WordML value is wrapped into a complete document and converted with the same
                // config and resources as the outer document.
                result = WrapInWordDocument (result);

                byte[] buf = System.Text.Encoding.UTF8.GetBytes (result);
                // The wrapped text goes in as UTF-8 bytes in a MemoryStream, and the converted
                // stream is rewound to position 0 so ReadToEnd gets all of it.
                Stream input = new MemoryStream (buf);
                WordMLConverter converter = new WordMLConverter ();
                Stream output = converter.ConvertToStream (input, reader.config, reader.Resources);
                output.Position = 0;
                StreamReader sr = new StreamReader (output);
                string content = sr.ReadToEnd ();

                if (content != null)
                {
                    // Keeps only what lies between the end of the first tag containing fo:flow and
                    // the closing fo:flow tag; if no fo:flow text is found the whole output is
                    // kept.
                    int flowStart = content.IndexOf("fo:flow");

                    if (flowStart != -1)
                    {
                        int tagEnd = content.IndexOf(">", flowStart+1);

                        if (tagEnd != -1)
                        {
                            int flowEnd = content.IndexOf("</fo:flow>");
                            content = content.Substring(tagEnd+1, flowEnd-tagEnd-1);
                        }
                    }

                    //запросто может возникнуть ситуация, что блок endDoc уже есть в content, потому указываю точный путь
                    flowStart = content.IndexOf ("<fo:block id=\"endDoc\" />");
                    // 24 is the length of the searched element, so exactly that element is
                    // removed, and only its first occurrence.
                    if (flowStart != -1)
                        content = content.Remove (flowStart, 24);
                }
                
                result = content;
            }

            // These come straight from the caller and are returned by GetFirstArgument and
            // GetSecondArgument.
            prefix = prefixValue; // чтение из параграфа
            postfix = postfixValue;
        }

        // для родного формата val="{$Abc|xyz}"
        public DocumentField(string value, WordMlReader reader)
        {
            // Follows the same resolution and WordML conversion steps as the constructor above.
            IsRecognized = false; // по умолчанию не распознанный

            fieldName = value;

            if (reader.config != null && reader.config.MergeFieldSource != null) 
            {
                try
                {
                    result = reader.config.MergeFieldSource.ResolveMergeField(value);
                }
                catch (Exception) 
                {
                    result = value;
                }

                recordNumber = reader.config.MergeFieldSource.RecordNumber();
            }
            else
            {
                result = value;
            }


            DetectType(result);
            if (type == 1)
            {
                result = WrapInWordDocument (result);

                byte[] buf = System.Text.Encoding.UTF8.GetBytes (result);
                Stream input = new MemoryStream (buf);
                WordMLConverter converter = new WordMLConverter ();
                Stream output = converter.ConvertToStream (input, reader.config, reader.Resources);
                output.Position = 0;
                StreamReader sr = new StreamReader (output);
                string content = sr.ReadToEnd ();

                if (content != null)
                {
                    int flowStart = content.IndexOf("fo:flow");

                    if (flowStart != -1)
                    {
                        int tagEnd = content.IndexOf(">", flowStart+1);

                        if (tagEnd != -1)
                        {
                            int flowEnd = content.IndexOf("</fo:flow>");
                            content = content.Substring(tagEnd+1, flowEnd-tagEnd-1);
                        }
                    }

                    //запросто может возникнуть ситуация, что блок endDoc уже есть в content, потому указываю точный путь
                    flowStart = content.IndexOf ("<fo:block id=\"endDoc\" />");
                    if (flowStart != -1)
                        content = content.Remove (flowStart, 24);
                }
                
                result = content;
                
            }

            // This form carries no prefix or postfix, so both become null rather than the empty
            // strings the fields start with.
            prefix = null;
            postfix = null;
        }

        // если ввод вставил, то сразу же результат нужно вернуть
        public string WrapInWordDocument(string markup)
        {
            // trim исключить пробелы и шмурдяк по бокам
            markup = markup.Trim ();

            // Root element with the WordML namespace declarations and xml:space preserve, so the
            // fragment can be parsed as a standalone document.
            string header = "<w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" "; 
            header = header + "xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:w10=\"urn:schemas-microsoft-com:office:word\" "; 
            header = header + "xmlns:sl=\"http://schemas.microsoft.com/schemaLibrary/2003/core\" xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\" ";
            header = header + "xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" ";
            header = header + "xmlns:dt=\"uuid:C2F41010-65B3-11d1-A29F-00AA00C14882\" w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\" xml:space=\"preserve\">";

            string footer = "</w:wordDocument>";

            // если блок
            if (markup.StartsWith ("<w:body"))
            {
                return header + markup + footer;
            }

            // если параграф
            if (markup.StartsWith ("<w:p"))
            {
                // A paragraph only needs a body around it.
                markup = "<w:body>" + markup + "</w:body>";
                return header + markup + footer;
            }

            // A run gets a paragraph and a body around it.
            if (markup.StartsWith ("<w:r"))
            {
                markup = "<w:body><w:p>" + markup + "</w:p></w:body>";
                return header + markup + footer;
            }

            // A w:t text element is wrapped in a run, a paragraph and a body, so all levels down
            // to the text are present.
            if (markup.StartsWith ("<w:t"))
            {
                markup = "<w:body><w:p><w:r>" + markup + "</w:r></w:p></w:body>";
                return header + markup + footer;
            }

            // Other w: elements are placed directly under the root without a body.
            return header + markup + footer;
        }

        /// <summary>
        /// Trims before testing, so leading spaces do not hide markup. Text starting with a w: tag
        /// is 1, text starting with an fo: tag is 2, and null or anything else is plain text, 0.
        /// </summary>
        public void DetectType(string value)
        {
            if( value != null )
                value = value.Trim ();
            
            if (value != null && value.StartsWith("<w:") == true)
            {
                type = 1;
                return;
            }

            if (value != null && value.StartsWith("<fo:") == true)
            {
                type = 2;
                return;
            }

            type = 0;
        }

        public string GetResult()
        {
            return result;
        }

        /// <summary>
        /// Hides object.GetType the same way WidthValue does; returns -1 for instances built from a
        /// field code.
        /// </summary>
        public int GetType()
        {
            return type;
        }

        public string GetFieldName()
        {
            return fieldName;
        }

        public string GetFirstArgument()
        {
            return prefix;
        }

        public string GetSecondArgument()
        {
            return postfix;
        }
        
        public int GetRecordNumber()
        {
            return recordNumber;
        }

        /// <summary>
        /// Returns null for null text. lower runs before upper, so when both are set the text ends
        /// upper-case.
        /// </summary>
        public string ApplyCase(string text, bool lower, bool upper, bool caps, bool firstCap)
        {
            string [] separators = new string [] { ".", ",", " " };

            int i;

            if (text == null) return null;

            if (lower)
                text = text.ToLower();

            if (upper)
                text = text.ToUpper();

            // в тескте каждое первое слово после .,пробела
            if (caps == true && text.Length > 1)
            {
                //первый символ
                string upchar2 = (text[0].ToString()).ToUpper();
                // After the first character, the letter after each backslash is upper-cased, and
                // then the letter after each separator; c:\docs\my file.txt becomes C:\Docs\My
                // file.txt after the backslash pass and C:\Docs\My File.Txt after the separators.
                text = upchar2 + text.Remove(0, 1);

                int index = text.IndexOf(":\\"); 

                // Without a colon-backslash the search starts at 0, and because IndexOf begins at
                // index + 1, a backslash in the first position is not used.
                if (index == -1)
                    index = 0;

                while (index != -1)
                {
                    index = text.IndexOf("\\", index+1);

                    if (index == -1 || index + 1 >= text.Length)
                        break;

                    string strUpper = (text[index+1]).ToString().ToUpper();
                    text = text.Remove(index+1,1);
                    text = text.Insert(index+1,strUpper);

                }

                // Each separator is searched from index 1 onward and the character after each hit
                // is upper-cased; a separator in the last position ends that pass.
                for (i = 0; i < separators.Length; i++)
                {
                    index = 0;

                    while (index != -1)
                    {
                        index = text.IndexOf(separators[i], index+1);

                        if (index == -1 || index + 1 >= text.Length)
                            break;

                        string strUpper = (text[index+1]).ToString().ToUpper();
                        text = text.Remove(index+1,1);
                        text = text.Insert(index+1,strUpper);
                    }
                }
            }

            // первый символ в тексте
            if (firstCap == true && text.Length > 1)
            {
                // Because of the length > 1 tests, text of one character is left as it is by both
                // caps and firstcap.
                string firstChar = (text[0].ToString()).ToUpper();
                text = firstChar + text.Remove(0, 1);
            }

            return text;
        }
    }

    // класс предназначенный для хранения тегов д/обработки границ ячеек таблиц
    internal class CellBorders
    {
        /// <summary>
        /// Each slot stays null until the matching child element is read or a copy constructor
        /// fills it.
        /// </summary>
        protected BorderStyle Top;  //w:top
        protected BorderStyle Left;  //w:left
        protected BorderStyle Bottom;  //w:bottom
        protected BorderStyle Right;  //w:right
        protected BorderStyle InsideH;  //w:insideH
        protected BorderStyle InsideV;  //w:insideV

        protected BorderStyle TopLeftToBottomRight;  //w:tl2br
        protected BorderStyle TopRightToBottomLeft;  //w:tr2bl

        // default
        public CellBorders()
        {
            Reset();
        }

        /// <summary>
        /// Builds a new BorderStyle from each of other's slots, null ones included, so this object
        /// holds its own BorderStyle instances.
        /// </summary>
        public CellBorders(CellBorders other)
        {
            Reset();
            
            if (other == null)
                return;

            Top = new BorderStyle(other.GetTop());
            Left = new BorderStyle(other.GetLeft());
            Bottom = new BorderStyle(other.GetBottom());
            Right = new BorderStyle(other.GetRight());
            InsideH = new BorderStyle(other.GetInsideH());
            InsideV = new BorderStyle(other.GetInsideV());
            TopLeftToBottomRight = new BorderStyle(other.GetTopLeftToBottomRight());
            TopRightToBottomLeft = new BorderStyle(other.GetTopRightToBottomLeft());
        }

        public CellBorders(WordMlReader reader)
        {
            Reset();
            ReadBorders(reader);
        }

        protected void ReadBorders(WordMlReader reader)
        {
            // Moves off any attribute first so IsEmptyElement refers to the current element; for a
            // self-closing element nothing is read and all slots stay null.
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {
                // Reads forward until an end tag named w:tcBorders. Each node whose name matches a
                // border is handed to BorderStyle at that position, a later element of the same
                // name replaces an earlier one, and other names fall through the switch.
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals ("w:tcBorders")))
                {
                    switch (reader.Name)
                    {
                        case "w:top":
                            Top = new BorderStyle(reader);
                            break;

                        case "w:left":
                            Left = new BorderStyle(reader);
                            break;

                        case "w:bottom":
                            Bottom = new BorderStyle(reader);
                            break;

                        case "w:right":
                            Right = new BorderStyle(reader);
                            break;

                        case "w:insideH":
                            InsideH = new BorderStyle(reader);
                            break;

                        case "w:insideV":
                            InsideV = new BorderStyle(reader);
                            break;

                        case "w:tl2br":
                            TopLeftToBottomRight = new BorderStyle(reader);
                            break;

                        case "w:tr2bl":
                            TopRightToBottomLeft = new BorderStyle(reader);
                            break;
                    }
                }
            }
        }

        public BorderStyle GetTop()
        {
            return Top;
        }

        public BorderStyle GetLeft()
        {
            return Left;
        }

        public BorderStyle GetBottom()
        {
            return Bottom;
        }

        public BorderStyle GetRight()
        {
            return Right;
        }

        public BorderStyle GetInsideH()
        {
            return InsideH;
        }

        public BorderStyle GetInsideV()
        {
            return InsideV;
        }
        // Other names, as the table writer calls them.
        public BorderStyle GetTopBorder() { return GetTop(); }
        public BorderStyle GetLeftBorder() { return GetLeft(); }
        public BorderStyle GetBottomBorder() { return GetBottom(); }
        public BorderStyle GetRightBorder() { return GetRight(); }
        public BorderStyle GetInsideHorizontalBorder() { return GetInsideH(); }
        public BorderStyle GetInsideVerticalBorder() { return GetInsideV(); }

        public BorderStyle GetTopLeftToBottomRight()
        {
            return TopLeftToBottomRight;
        }

        public BorderStyle GetTopRightToBottomLeft()
        {
            return TopRightToBottomLeft;
        }

        /// <summary>
        /// Clears all eight slots; every constructor calls this first, so borders that are never
        /// read stay null.
        /// </summary>
        protected void Reset()
        {
            Top = null;
            Left = null;
            Bottom = null;
            Right = null;
            InsideH = null;
            InsideV = null;
            TopLeftToBottomRight = null;
            TopRightToBottomLeft = null;
        }
    }
}
