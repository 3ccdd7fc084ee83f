/*
 * Presents one face of a multiple-master CFF font set as a Font and answers metric, outline and
 * conversion queries on it. _index picks the face, and Init must rerun on every change: it reads
 * the multiple-master operands, allocates BlendMatrix, applies the default design vector, then
 * builds the charset, encoding and widths. Row 2 of BlendMatrix holds the design coordinates,
 * which ApplyDesignVector writes before running the two programs named by the last operands. Glyph
 * queries can swap in a caller's design vector while a charstring runs through a sink. Instantiate
 * emits a standalone CffFontFile with blended values and Type 2 charstrings.
 */
using System;
using System.IO;
using Dalronia.Core;

#pragma warning disable 1591,1573

namespace Dalronia.Fonts
{
    internal class MultipleMasterFont : Programs.Font
    {
        /// <summary>
        /// Only row 2 is written here, and it holds the current design coordinates. Its 16 columns
        /// cap how long a design vector may be.
        /// </summary>
        internal double[,] BlendMatrix;
        /// <summary>
        /// Its length is the integer value of the third multiple-master operand.
        /// </summary>
        internal double[] DesignCoordinates;
        private CffFont cff;
        private GlyphEncodingTable chartset;
        private CharCodeEncoding encoding;
        /// <summary>
        /// _index selects an entry in cff's name and top-dictionary arrays. _size is the number of
        /// faces.
        /// </summary>
        private int _index;
        private int _size;

        /// <summary>
        /// Every constructor starts at face 0 and runs Init. Init throws FontErrorException if that
        /// face has no multiple-master operator.
        /// </summary>
        public MultipleMasterFont(string name)
        {
            cff = new CffFont(name);
            _size = cff.Names.Count;
            _index = 0;
            Init();
        }

        public MultipleMasterFont(Stream str)
        {
            cff = new CffFont(str);
            _size = cff.Names.Count;
            _index = 0;
            Init();
        }

        public override double Scale
        {
            get
            {
                // Returns the first element of the ItalicAngle array as a double, or 0 when the
                // entry is absent.
                if (this[PostScriptKeywords.ItalicAngle] == null)
                {
                    return 0.0;
                }

                return ((NumericBase)((ArrayValue)this[PostScriptKeywords.ItalicAngle])[0]).AsDouble;
            }
        }

        internal MultipleMasterFont(CffFont cff)
        {
            this.cff = cff;
            _size = this.cff.Names.Count;
            _index = 0;
            Init();
        }

        public override int Version
        {
            get
            {
                // Looks up the PostScript entry's SID among the custom strings and scans that text
                // with AfmReader for FsType. It returns the integer found, and any missing piece
                // yields 0. The setter discards its value.
                if (CurrentDict[PostScriptKeywords.PostScript] != null)
                {
                    ArrayValue ops = CurrentDict[PostScriptKeywords.PostScript] as ArrayValue;

                    if (ops == null)
                    {
                        return 0;
                    }

                    // Custom strings start at SID 391, so a SID of 395 reads cff.Strings[4].
                    SubStream2 sid = cff.Strings[((NumericBase)ops[0]).AsInt - 391] as SubStream2;
                    if (sid == null)
                    {
                        return 0;
                    }

                    AfmReader reader = new AfmReader(sid);
                    if (reader.GetItem(PostScriptKeywords.FsType, true))
                    {
                        object fontFlag = null;
                        if (reader.Read(ref fontFlag) == AfmReader.AfmToken.Integer)
                        {
                            return (int)((long)fontFlag);
                        }
                        else
                        {
                            return 0;
                        }

                    }
                }
                return 0;
            }
            set
            {
            }
        }

        public override Stream DataStream
        {
            get
            {
                return cff.GetStream();
            }
        }

        public DictionaryValue CurrentDict { get { return (DictionaryValue)(cff.TopDicts[_index]); } }

        public int FaceCount { get { return _size; } }

        /// <summary>
        /// SIDs below 391 come from the standard string table, and higher ones from the custom
        /// strings at SID - 391. A negative or past-the-end SID gives an empty string instead of an
        /// exception.
        /// </summary>
        public string GetString(int index)
        {
            if (index < 0)
            {
                return "";
            }

            if (index < 391)
            {
                return StandardStrings.stdstr[index];
            }
            else
            {
                ArrayValue arr = cff.Strings;
                if (arr.Count > (index - 391))
                {
                    return arr[index - 391].ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        public override string FontName
        {
            get
            {
                return cff.Names[_index].ToString();
            }
        }

        public override int[] GlyphIds
        {
            get
            {
                // Returns the current face's FontBBox, read through ReadFontMatrix with no design
                // vector.
                return ReadFontMatrix(null);
            }
        }

        public int CurrentIndex
        {
            get
            {
                return _index;
            }
        }

        public int CharStringCount
        { get { return ((ArrayValue)(CurrentDict[PostScriptKeywords.CharStrings])).Count; } }

        /// <summary>
        /// Reads FontBBox as four integers, or all zeros when it is absent. A four-element array is
        /// copied as is. Otherwise the first element is a program, given either as a SID naming a
        /// string or as the string itself. The program is executed and four values are popped, so
        /// the last one pushed lands in arr[0]. A non-null design vector is applied around the
        /// execution, and the previous coordinates are put back afterwards.
        /// </summary>
        public int[] ReadFontMatrix(int[] design)
        {
            int[] arr = new int[4] { 0, 0, 0, 0 };
            ArrayValue ops = CurrentDict[PostScriptKeywords.FontBBox] as ArrayValue;
            if (ops == null)
            {
                return arr;
            }

            int i;
            if (ops.Count == 4)
            {
                for (i = 0; i < 4; i++)
                {
                    arr[i] = ((NumericBase)ops[i]).AsInt;
                }
                return arr;
            }

            int[] tmp = null;
            if (design != null)
            {
                tmp = ApplyDesignVector(design);
            }
            string str;
            if (ops[0].GetType().Equals(typeof(IntegerValue)))
            {
                str = GetString(((NumericBase)ops[0]).AsInt);
            }
            else
            {
                str = ops[0].ToString();
            }

            GlyphPathBuffer stack = new GlyphPathBuffer();
            new Type1CharString(str).ExecuteOperators(stack, this);
            for (i = 0; i < 4; i++)
            {
                arr[i] = Convert.ToInt32(stack.Pop());
            }

            if (design != null)
            {
                ApplyDesignVector(tmp);
            }

            return arr;
        }

        public override FontKind Kind
        {
            get
            {
                return FontKind.TYPE1;
            }

        }


        /// <summary>
        /// Selects face num and reruns Init, so BlendMatrix, charset, encoding, widths and
        /// charStrings all describe the new face. Returns false when num is not below FaceCount.
        /// </summary>
        public bool SetFont(int num)
        {
            if (num >= _size)
            {
                return false;
            }
            _index = num;
            Init();
            return true;
        }
        /// <summary>
        /// The loop scans every name without stopping, so when names repeat, the last match is
        /// selected.
        /// </summary>
        public bool SetFont(string name)
        {
            int cnt = -1;
            int size = cff.Count;
            for (int i = 0; i < size; i++)
            {
                if (cff.Names[i].ToString() == name)
                {
                    cnt = i;
                }
            }
            if (cnt == -1)
            {
                return false;
            }
            _index = cnt;
            Init();
            return true;

        }

        /// <summary>
        /// Units per em is the reciprocal of the first FontMatrix entry, truncated to an integer.
        /// For example, 0.001 gives 1000 and 0.0005 gives 2000. Without a FontMatrix the result is
        /// 1000.
        /// </summary>
        public override int DefaultUnits
        {
            get
            {
                ArrayValue matrix = this[PostScriptKeywords.FontMatrix] as ArrayValue;
                if (matrix == null)
                {
                    return 1000;
                }
                return (int)(1.0 / (matrix[0] as NumericBase).AsDouble);
            }
        }

        /// <summary>
        /// ByIndex values are character codes mapped through the encoding, and GlyphId values index
        /// the charstrings directly. Any other kind gives -1.
        /// </summary>
        public override int MeasureGlyph(CffGlyphRef n)
        {
            switch (n.Kind)
            {
                case CffGlyphRef.GlyphReferenceKind.ByIndex:
                    return GetWidthByCode(n.Value);
                case CffGlyphRef.GlyphReferenceKind.GlyphId:
                    return GetGlyphWidth(n.Value);
                default:
                    return -1;
            }
        }

        internal int GetWidthByCode(int code)
        {
            return GetGlyphWidth((encoding.GetEncodingObject(code) as IntegerValue).AsInt, (int[])null);
        }

        internal int GetWidthByCode(int code, int[] design)
        {
            return GetGlyphWidth((encoding.GetEncodingObject(code) as IntegerValue).AsInt, design);
        }

        internal int GetGlyphWidth(int stridSID)
        {
            return GetGlyphWidth(stridSID, (int[])null);
        }

        /// <summary>
        /// Returns -1 when the face has no charstrings or the index is out of range. The charstring
        /// runs through a PathWidthMeter. A width of 0 is treated as absent and replaced by
        /// defaultWidthX. Any other width is an offset added to nominalWidthX: nominal 500 and a
        /// measured 20 give 520.
        /// </summary>
        internal int GetGlyphWidth(int stridSID, int[] design)
        {
            if (charStrings == null)
            {
                return -1;
            }

            if ((stridSID >= charStrings.Count) || (stridSID < 0))
            {
                return -1;
            }
            int[] _tmp = null;
            // The design vector applies to this call only. ApplyDesignVector returns the
            // coordinates it replaced, and passing them back afterwards restores the earlier
            // instance.
            if (design != null)
            {
                _tmp = ApplyDesignVector(design);
            }

            PathWidthMeter cw = new PathWidthMeter();
            new Type1CharString((Stream)charStrings[stridSID]).Execute(cw, new GlyphPathBuffer(), this);
            if (design != null)
            {
                ApplyDesignVector(_tmp);
            }

            if (cw.Width == 0)
            {
                return defaultWidthX;
            }
            else
            {
                return (cw.Width + nominalWidthX);
            }
        }

        internal int GetBoundsByCode(int code, int[] bounds, ref int width)
        {
            return GetGlyphBounds((encoding.GetEncodingObject(code) as IntegerValue).AsInt, bounds, ref width, (int[])null);
        }

        public int GetBoundsByCode(int code, int[] bounds, ref int width, int[] design)
        {
            return GetGlyphBounds((encoding.GetEncodingObject(code) as IntegerValue).AsInt, bounds, ref width, design);
        }

        internal int GetGlyphBounds(int stridSID, int[] bounds, ref int width)
        {
            return GetGlyphBounds(stridSID, bounds, ref width, (int[])null);
        }

        /// <summary>
        /// Uses the same lookup and width rule as GetGlyphWidth. The width comes back through the
        /// ref argument, and four bounds values are copied into the caller's array, which must hold
        /// at least four. Returns 0 on success and -1 for a bad index.
        /// </summary>
        internal int GetGlyphBounds(int stridSID, int[] bounds, ref int width, int[] design)
        {
            if (charStrings == null)
            {
                return -1;
            }

            if ((stridSID >= charStrings.Count) || (stridSID < 0))
            {
                return -1;
            }
            int[] _tmp = null;
            if (design != null)
            {
                _tmp = ApplyDesignVector(design);
            }

            PathBoundsCalculator cw = new PathBoundsCalculator();
            new Type1CharString((Stream)charStrings[stridSID]).Execute(cw, new GlyphPathBuffer(), this);
            if (design != null)
            {
                ApplyDesignVector(_tmp);
            }
            if (cw.Width == 0)
            {
                width = defaultWidthX;
            }
            else
            {
                width = cw.Width + nominalWidthX;
            }
            for (int i = 0; i < 4; i++)
            {
                bounds[i] = cw.Bounds[i];
            }
            return 0;
        }

        /// <summary>
        /// Fills bounds for a glyph id or a character code. The width is computed but not returned.
        /// </summary>
        public override int FillGlyphIds(CffGlyphRef spec, int[] bounds)
        {
            int w = 0;
            if (spec.Kind == CffGlyphRef.GlyphReferenceKind.GlyphId)
            {
                return GetGlyphBounds(spec.Value, bounds, ref w);
            }
            if (spec.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
            {
                return GetBoundsByCode(spec.Value, bounds, ref w);
            }
            return -1;
        }

        internal int DrawGlyphByCode(int code, CharStringSink sink)
        {
            return DrawGlyph((encoding.GetEncodingObject(code) as IntegerValue).AsInt, sink, (int[])null);
        }

        public int DrawGlyphByCode(int code, CharStringSink sink, int[] design)
        {
            return DrawGlyph((encoding.GetEncodingObject(code) as IntegerValue).AsInt, sink, design);
        }

        public int DrawGlyph(int stridSID, CharStringSink sink)
        {
            return DrawGlyph(stridSID, sink, (int[])null);
        }

        /// <summary>
        /// Replays the glyph's charstring into the caller's sink, such as a CharStringEncoder,
        /// under the optional design vector. Returns 0, or -1 for a bad index.
        /// </summary>
        internal int DrawGlyph(int stridSID, CharStringSink sink, int[] design)
        {
            if (charStrings == null)
            {
                return -1;
            }

            if ((stridSID >= charStrings.Count) || (stridSID < 0))
            {
                return -1;
            }
            int[] _tmp = null;
            if (design != null)
            {
                _tmp = ApplyDesignVector(design);
            }
            new Type1CharString((Stream)charStrings[stridSID]).Execute(sink, new GlyphPathBuffer(), this);
            if (design != null)
            {
                ApplyDesignVector(_tmp);
            }
            return 0;
        }

        public override int GetGlyphOutline(CffGlyphRef spec, CharStringSink sink)
        {
            if (spec.Kind == CffGlyphRef.GlyphReferenceKind.GlyphId)
            {
                return DrawGlyph(spec.Value, sink);
            }
            if (spec.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
            {
                return DrawGlyphByCode(spec.Value, sink);
            }
            return -1;
        }

        /// <summary>
        /// Returns a name's SID, searching the standard strings first and then the custom strings
        /// at 391 + position. An unknown name is appended, so this lookup changes the string table.
        /// The returned Count + 390 equals 391 + the new entry's position: five custom strings
        /// after the append give 395.
        /// </summary>
        public int GetGlyphIndex(string name)
        {
            ArrayValue strings = cff.Strings;
            for (int i = 0; i < 391; i++)
            {
                if (name == StandardStrings.stdstr[i])
                {
                    return i;
                }
            }
            for (int j = 0; j < strings.Count; j++)
            {
                if (strings[j].ToString() == name)
                {
                    return 391 + j;
                }
            }
            strings.Add(new SubStream2(name));
            return strings.Count + 390;
        }

        /// <summary>
        /// size is the operand count minus four. The vector must have between size and 16 entries,
        /// otherwise FontErrorException is thrown. The first size coordinates of row 2 are saved
        /// and returned, the whole vector is written into row 2, and then the programs named by the
        /// last two operands run against the new coordinates. For example, six operands give size
        /// 2, with the programs at positions 4 and 5.
        /// </summary>
        public int[] ApplyDesignVector(int[] design)
        {
            DictionaryValue dctTopPriv = CurrentDict;
            ArrayValue mmOps = (ArrayValue)dctTopPriv[PostScriptKeywords.MultipleMaster];
            int size = mmOps.Count - 4;
            int axes = BlendMatrix.GetLength(1);
            if (size < 0 || size > axes || design.Length < size || design.Length > axes)
            {
                throw new FontErrorException("Error : design vector does not match CFFMultipleMasterFont!");
            }
            int[] previous = new int[size];
            int i;
            for (i = 0; i < size; i++)
            {
                previous[i] = (int)BlendMatrix[2, i];
                BlendMatrix[2, i] = design[i];
            }
            int j;
            for (j = 0; j < design.Length; j++)
            {
                BlendMatrix[2, j] = design[j];
            }
            // Both programs run on one stack, so whatever the first leaves is visible to the
            // second.
            GlyphPathBuffer stack = new GlyphPathBuffer();
            string program = GetString(((NumericBase)mmOps[size + 2]).AsInt);
            new Type1CharString(program).ExecuteOperators(stack, this);
            program = GetString(((NumericBase)mmOps[size + 3]).AsInt);
            new Type1CharString(program).ExecuteOperators(stack, this);
            return previous;
        }

        /// <summary>
        /// Reads and writes entries of the selected face's top dictionary inside cff itself, so
        /// writes are seen by every later lookup on that face.
        /// </summary>
        public CffValue this[string key]
        {
            get
            {
                return ((DictionaryValue)cff.TopDicts[_index])[key];
            }
            set
            {
                ((DictionaryValue)cff.TopDicts[_index])[key] = value;
            }
        }

        /// <summary>
        /// Uses the BlendAxisTypes SIDs when they are present. Otherwise it generates Axis1, Axis2
        /// and so on, with the count taken as the truncated square root of the first
        /// multiple-master operand. For example, 4 gives two names, and 8 also gives two.
        /// </summary>
        public string[] AxisNames
        {
            get
            {
                string[] names;
                ArrayValue types = this[PostScriptKeywords.BlendAxisTypes] as ArrayValue;
                if (types != null)
                {
                    names = new string[types.Count];
                    for (int i = 0; i < types.Count; i++)
                    {
                        names[i] = GetString(((NumericBase)types[i]).AsInt);
                    }
                }
                else
                {
                    ArrayValue mmOps = (ArrayValue)this[PostScriptKeywords.MultipleMaster];
                    int count = (int)Math.Sqrt((double)((NumericBase)mmOps[0]).AsInt);
                    names = new string[count];
                    for (int i = 1; i <= count; i++)
                    {
                        names[i - 1] = "Axis" + i.ToString();
                    }
                }
                return names;
            }
        }

        /// <summary>
        /// Packs the first four header values into bytes, where the cast keeps only the low 8 bits.
        /// The setter reads exactly four bytes and replaces the header with four IntegerValues.
        /// </summary>
        internal byte[] BoundingBox
        {
            get
            {
                ArrayValue header = cff.Header;
                byte[] bytes = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    bytes[i] = (byte)((NumericBase)header[i]).AsInt;
                }
                return bytes;
            }
            set
            {
                byte[] bytes = value;
                ArrayValue header = new ArrayValue();
                for (int i = 0; i < 4; i++)
                {
                    header.Add(new IntegerValue(bytes[i]));
                }
                cff.Header = header;
            }
        }

        /// <summary>
        /// Copies only the custom strings, not the standard ones, to and from a string array.
        /// Because SIDs follow position, replacing the list changes what every custom SID resolves
        /// to.
        /// </summary>
        internal string[] StringTable
        {
            get
            {
                ArrayValue strings = cff.Strings;
                int count = strings.Count;
                string[] result = new string[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = ((Stream)strings[i]).ToString();
                }
                return result;
            }
            set
            {
                int count = value.Length;
                ArrayValue strings = new ArrayValue();
                for (int i = 0; i < count; i++)
                {
                    strings.Add(new SubStream2(value[i]));
                }
                cff.Strings = strings;
            }
        }

        /// <summary>
        /// Builds a single-face CffFontFile for a design vector, or for the current coordinates
        /// when design is null. A given vector may have at most size entries. A shorter one
        /// overwrites only the leading coordinates before the blend programs rerun. After copying,
        /// row 2 is reset from the default operands and the programs run again. The font therefore
        /// ends at its default instance, not the one in use before the call.
        /// </summary>
        public CffFontFile Instantiate(int[] design)
        {
            DictionaryValue dctTopPriv = CurrentDict;
            ArrayValue mmOps;
            int size, i;
            GlyphPathBuffer stack;
            string program;
            if (design != null)
            {
                mmOps = (ArrayValue)dctTopPriv[PostScriptKeywords.MultipleMaster];
                size = mmOps.Count - 4;
                if (size < 0 || design.Length > size || design.Length > BlendMatrix.GetLength(1))
                {
                    throw new FontErrorException("Error : design vector does not match CFFMultipleMasterFont!");
                }
                for (i = 0; i < design.Length; i++)
                {
                    BlendMatrix[2, i] = design[i];
                }
                stack = new GlyphPathBuffer();
                program = GetString(((NumericBase)mmOps[size + 2]).AsInt);
                new Type1CharString(program).ExecuteOperators(stack, this);
                program = GetString(((NumericBase)mmOps[size + 3]).AsInt);
                new Type1CharString(program).ExecuteOperators(stack, this);
            }
            CffFontFile result = new CffFontFile(true);
            // The result carries the custom strings and the header bytes, followed by the current
            // top dictionary, flattened by CopyDictionary and stored under the face's name.
            result.CustomStrings = StringTable;
            result.UniqueId = BoundingBox;
            DictionaryValue source = CurrentDict;
            DictionaryValue target = new DictionaryValue();
            CopyDictionary(source, target);
            result.AddGlyph(FontName, target);
            if (design != null)
            {
                ArrayValue master = (ArrayValue)dctTopPriv[PostScriptKeywords.MultipleMaster];
                int j;
                for (j = 0; j < design.Length; j++)
                {
                    BlendMatrix[2, j] = ((NumericBase)master[1 + j]).AsDouble;
                }
                string restore = GetString(((NumericBase)master[master.Count - 4 + 2]).AsInt);
                GlyphPathBuffer restoreStack = new GlyphPathBuffer();
                new Type1CharString(restore).ExecuteOperators(restoreStack, this);
                restore = GetString(((NumericBase)master[master.Count - 4 + 3]).AsInt);
                new Type1CharString(restore).ExecuteOperators(restoreStack, this);
            }
            return result;
        }

        /// <summary>
        /// Recursively copies a dictionary into a form with no blending. Blend-related entries
        /// (Subrs, MultipleMaster, BlendAxisTypes, BaseFontBlend) are dropped, and nested
        /// dictionaries are copied. Arrays whose first element is a Type1CharString are replaced by
        /// the values their program leaves on the stack, and CharStrings are converted to Type 2.
        /// Everything else is shared by reference with the source.
        /// </summary>
        private void CopyDictionary(DictionaryValue source, DictionaryValue target)
        {
            GlyphPathBuffer stack = new GlyphPathBuffer();
            CffValue value, copy;
            string name;
            ArrayValue values, charStringsSource;
            int count;
            Stream converted;
            int i;
            foreach (NameValue key in source.Keys)
            {
                name = key.Value;
                if (name != PostScriptKeywords.Subrs && name != PostScriptKeywords.MultipleMaster &&
                    name != PostScriptKeywords.BlendAxisTypes && name != PostScriptKeywords.BaseFontBlend)
                {
                    value = source[key];
                    if (value.GetType().Equals(typeof(DictionaryValue)))
                    {
                        DictionaryValue nested = new DictionaryValue();
                        CopyDictionary((DictionaryValue)value, nested);
                        copy = nested;
                    }
                    else if (value.GetType().Equals(typeof(ArrayValue)) && ((ArrayValue)value)[0].GetType().Equals(typeof(Type1CharString)))
                    {
                        ((CharStringBase)((ArrayValue)value)[0]).ExecuteOperators(stack, this);
                        // Values are popped, so the new array lists them in reverse order of
                        // pushing. Every key except FontMatrix has its values truncated to
                        // integers, while FontMatrix keeps them unchanged. Each loop drains the
                        // shared stack to empty, so the next key starts clean.
                        values = new ArrayValue();
                        if (name != PostScriptKeywords.FontMatrix)
                        {
                            while (stack.Count != 0)
                            {
                                values.Add(new IntegerValue((int)(double)stack.Pop()));
                            }
                        }
                        else
                        {
                            while (stack.Count != 0)
                            {
                                values.Add((CffValue)stack.Pop());
                            }
                        }
                        copy = values;
                    }
                    else if (name == PostScriptKeywords.CharStrings)
                    {
                        charStringsSource = (ArrayValue)value;
                        ArrayValue converteds = new ArrayValue();
                        count = charStringsSource.Count;
                        for (i = 0; i < count; i++)
                        {
                            // Each glyph program is rewritten by ConvertToType2 and wrapped as a
                            // new string stream.
                            converted = new Type1CharString((Stream)charStringsSource[i]).ConvertToType2(this);
                            converteds.Add(new SubStream2(converted));
                        }
                        copy = converteds;
                    }
                    else
                    {
                        copy = value;
                    }
                    target[key] = copy;
                }
            }
        }

        /// <summary>
        /// Init sets these for the current face. charStrings stays null when the face has no
        /// CharStrings entry, and the glyph queries then answer -1.
        /// </summary>
        ArrayValue charStrings;
        int nominalWidthX;
        int defaultWidthX;
        /// <summary>
        /// Throws FontErrorException when the top dictionary or the multiple-master operator is
        /// missing, or when there are fewer than four operands. Order matters: BlendMatrix must
        /// exist before ApplyDesignVector writes row 2, and InitCharset builds the charset before
        /// the encoding that depends on it.
        /// </summary>
        private void Init()
        {
            DictionaryValue dctTopPriv = CurrentDict;

            if (dctTopPriv == null)
            {
                throw new FontErrorException("Error : error in structure of CFFMultipleMasterFont!");
            }

            ArrayValue mmOps = (ArrayValue)dctTopPriv[PostScriptKeywords.MultipleMaster];
            if (mmOps == null)
            {
                throw new FontErrorException("Error : operator \"multiplemaster\" requaried for CFFMultipleMasterFont!");
            }
            //count master design
            int size = mmOps.Count - 4;
            if (size < 0)
            {
                throw new FontErrorException("Error : error in structure of CFFMultipleMasterFont!");
            }
            // The default design coordinates are operands 1 through size. GetDesignCoordinates
            // returns these same values, and Instantiate restores them.
            int[] reArray = new int[size];
            for (int i = 0; i < size; i++)
            {
                reArray[i] = ((NumericBase)mmOps[1 + i]).AsInt;
            }
            BlendMatrix = new double[3, 16];
            // Gives DesignCoordinates as many slots as the integer value of operand 2.
            DesignCoordinates = new double[((NumericBase)(mmOps[2])).AsInt];
            ApplyDesignVector(reArray);
            InitCharset();
            InitEncoding();
            charStrings = dctTopPriv[PostScriptKeywords.CharStrings] as ArrayValue;
        }

        /// <summary>
        /// Resolves a biased subroutine number against the Private dictionary's Subrs. The bias is
        /// 107 for fewer than 1240 entries, 1131 for fewer than 33900, and 32768 otherwise, and it
        /// is added to the index. For example, 100 entries and index -107 give entry 0. Throws
        /// FontErrorException when Private or Subrs is missing or the position lies outside the
        /// array.
        /// </summary>
        internal CharStringBase GetLocalSubroutine(int index)
        {
            DictionaryValue dctPriv = (DictionaryValue)this[PostScriptKeywords.PrivateKey];
            if (dctPriv != null && dctPriv[PostScriptKeywords.Subrs] != null)
            {
                ArrayValue subrs = (ArrayValue)(dctPriv[PostScriptKeywords.Subrs]);
                int charCount = subrs.Count;
                int bias = 0;
                if (charCount < 1240)
                {
                    bias = 107;
                }
                else if (charCount < 33900)
                {
                    bias = 1131;
                }
                else
                {
                    bias = 32768;
                }
                int position = bias + index;
                if (position < 0 || position >= charCount)
                {
                    throw new FontErrorException("Can't find subroutine while processing charstring!");
                }
                return (new Type1CharString(subrs[position].ToString()));
            }
            else
            {
                throw new FontErrorException("Can't find subroutine while processing charstring!");
            }
        }

        /// <summary>
        /// Applies the same bias rule as GetLocalSubroutine, but to the font set's global
        /// subroutines.
        /// </summary>
        internal CharStringBase GetGlobalSubroutine(int index)
        {
            int charCount = cff.GlobalSubrs.Count;
            int bias = 0;
            if (charCount < 1240)
            {
                bias = 107;
            }
            else if (charCount < 33900)
            {
                bias = 1131;
            }
            else
            {
                bias = 32768;
            }
            int position = bias + index;
            if (position < 0 || position >= charCount)
            {
                throw new FontErrorException("Can't find subroutine while processing charstring!");
            }
            return new Type1CharString((Stream)(cff.GlobalSubrs[position]));
        }
        /// <summary>
        /// Maps the glyph through the charset's FindIndex to a charstring position. Returns null
        /// when the face has no charstrings.
        /// </summary>
        internal CharStringBase GetCharString(int glyph)
        {
            if (charStrings == null)
            {
                return null;
            }
            return new Type1CharString((Stream)(charStrings[chartset.FindIndex(glyph)]));
        }

        internal GlyphEncodingTable GlyphMap { get { return chartset; } }

        public CharCodeEncoding Encoding
        {
            get
            {
                return encoding;
            }
        }

        /// <summary>
        /// Builds the charset sized to the charstring count, then the encoding on top of it. A
        /// numeric Encoding entry selects a predefined encoding by that number, and any other value
        /// is read as a custom encoding stream. An absent entry uses 0.
        /// </summary>
        private void InitCharset()
        {
            chartset = new GlyphEncodingTable(CurrentDict[PostScriptKeywords.Charset], ((ArrayValue)(CurrentDict[PostScriptKeywords.CharStrings])).Count);
            CffValue val = CurrentDict[PostScriptKeywords.EncodingKey];

            if (val != null)
            {
                if (val.Type == CffValueType.Numeric)
                {
                    encoding = new CharCodeEncoding(chartset, ((NumericBase)val).AsInt);
                }
                else
                {
                    encoding = new CharCodeEncoding(chartset, (Stream)val);
                }
            }
            else
            {
                encoding = new CharCodeEncoding(chartset, 0);
            }
        }

        /// <summary>
        /// Fills defaultWidthX and nominalWidthX from the Private dictionary. Both stay 0 when the
        /// dictionary or an entry is missing. Each entry's first element is a program, given as a
        /// SID naming a string or as the string itself, and its popped result becomes the width.
        /// </summary>
        private void InitEncoding()
        {
            nominalWidthX = defaultWidthX = 0;

            GlyphPathBuffer stack = new GlyphPathBuffer();

            DictionaryValue dctPriv = CurrentDict[PostScriptKeywords.PrivateKey] as DictionaryValue;

            if (dctPriv == null)
            {
                return;
            }

            ArrayValue outOps = dctPriv[PostScriptKeywords.DefaultWidthX] as ArrayValue;

            if (outOps != null)
            {
                String strWidthX;
                if (outOps[0].GetType().Equals(typeof(IntegerValue)))
                {
                    strWidthX = GetString(((NumericBase)(outOps[0])).AsInt);
                }
                else
                {
                    strWidthX = outOps[0].ToString();
                }
                new Type1CharString(strWidthX).ExecuteOperators(stack, this);
                defaultWidthX = ((NumericBase)(stack.Pop())).AsInt;
                // Clearing after each read stops leftovers from the first program from reaching
                // the second.
                stack.Clear();
            }

            outOps = dctPriv[PostScriptKeywords.NominalWidthX] as ArrayValue;

            if (outOps != null)
            {
                String strNominalWidthX;
                if (outOps[0].GetType().Equals(typeof(IntegerValue)))
                {
                    strNominalWidthX = GetString(((NumericBase)(outOps[0])).AsInt);
                }
                else
                {
                    strNominalWidthX = outOps[0].ToString();
                }
                new Type1CharString(strNominalWidthX).ExecuteOperators(stack, this);
                nominalWidthX = ((NumericBase)(stack.Pop())).AsInt;
                stack.Clear();
            }
        }

        /// <summary>
        /// Returns the default coordinates, operands 1 through size, rather than the values
        /// currently held in BlendMatrix.
        /// </summary>
        public int[] GetDesignCoordinates()
        {
            ArrayValue mmOps = (ArrayValue)this[PostScriptKeywords.MultipleMaster];

            int size = mmOps.Count - 4;
            int[] reArray = new int[size];

            for (int i = 0; i < size; i++)
            {
                reArray[i] = ((NumericBase)mmOps[1 + i]).AsInt;
            }

            return reArray;
        }

        /// <summary>
        /// Always returns -1 and writes nothing to the stream.
        /// </summary>
        public override int SaveTable(FontKind type, Stream stream)
        {
            return -1;
        }
    }
}
