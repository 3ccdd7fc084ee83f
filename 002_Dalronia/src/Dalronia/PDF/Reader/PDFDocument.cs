/*
 * Parses a PDF byte stream into a table of numbered objects, rebuilds its page list, and lets
 * callers edit the document and write it back out. A Lexer feeds a lookahead TokenQueue;
 * SwitchToObject, ReadDictionary and ReadArray turn tokens into PDFObject trees; PerformRecovery
 * locates each "N G obj" header, and Load repeats this across every file section and merges the
 * trailers it meets. Three maps hold the object state: mObjects maps numbers to objects, mDirects
 * gives each object its single PDFIndirect, and mIndirects holds numbers referenced before their
 * object is read. Page and outline removal set the modified flag, and Save, Clone, Split and
 * Append run the PDFProcessor's ApplyChanges before working on the tree.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.PDF.Reader.CosLevel;
using System.IO;
using Dalronia.Publisher.Configuration;

namespace Dalronia.PDF.Reader
{
    /// <summary>
    /// Represents an PDF document
    /// </summary>
    internal class PDFDocument : ICloneable
    {
        /// <summary>
        /// Integer keys into the name table mTags; dictionaries in this class are indexed by these
        /// IDs rather than by name strings, and GetFromID turns one back into a name for a PDFName
        /// value.
        /// </summary>
        private const int ANNOTS = 12;
        private const int CAL_RGB_ID = 34;
        private const int CATALOG_ID = 37;
        private const int COUNT = 52;
        private const int CROP_BOX = 56;
        private const int D = 58;
        private const int DECODE_PARMS = 61;
        private const int DEST = 68;
        private const int DESTS = 70;
        private const int ENCRYPT = 83;
        private const int FILTER = 92;
        private const int FIRST = 93;
        private const int FLATE_DECODE_ID = 103;
        private const int GAMMA = 121;
        private const int INDEX = 138;
        private const int INFO = 139;
        private const int KIDS = 143;
        private const int LAST = 147;
        private const int LENGTH = 149;
        private const int MATRIX = 163;
        private const int MEDIA_BOX = 166;
        private const int N = 172;
        private const int NAMES = 174;
        private const int NEXT = 175;
        private const int OUTLINES = 194;
        private const int PAGES = 202;
        private const int PREV = 211;
        private const int ROOT = 228;
        private const int SIZE = 232;
        private const int TYPE = 259;
        private const int WHITE_POINT = 274;

        /// <summary>
        /// Merged trailer dictionary; every trailer or cross-reference stream dictionary met during
        /// Load is loaded into this one instance.
        /// </summary>
        private Trailer mTrailer;
        private Stream mStream;
        /// <summary>
        /// Lexer currently feeding mTokens; UnPack swaps it for a lexer over decompressed
        /// object-stream data and restores it afterwards.
        /// </summary>
        private Lexer mScanner;
        private NameTable mTags;
        private bool mAwaitMore;
        private PDFPageNode mPagesNode;
        private PDFProcessor mProcessor;
        /// <summary>
        /// Set by page removal; while true, Save, Clone, Split and Append first call
        /// mProcessor.ApplyChanges.
        /// </summary>
        internal bool modified;
        private bool mIsEncrypted;
        private Signer mEncryptor;

        /// <summary>
        /// Object number to parsed or created object; the single source used by GetIndirect and the
        /// ObjectTable property.
        /// </summary>
        private OrderedMap<int, PDFObject> mObjects = new OrderedMap<int, PDFObject>();
        /// <summary>
        /// Maps each direct object to its one PDFIndirect so that repeated requests for the same
        /// object return the same reference.
        /// </summary>
        private OrderedMap<PDFDirect, PDFIndirect> mDirects = new OrderedMap<PDFDirect, PDFIndirect>();
        /// <summary>
        /// Placeholders for object numbers asked for before an object with that number was added;
        /// Add moves a placeholder into mDirects once the object arrives.
        /// </summary>
        private OrderedMap<int, PDFIndirect> mIndirects = new OrderedMap<int, PDFIndirect>();
        /// <summary>
        /// Lookahead buffer of scanned tokens; parsing methods peek at First or by index and remove
        /// tokens once consumed.
        /// </summary>
        private TokenQueue<Token> mTokens = new TokenQueue<Token>();

        /// <summary>
        /// Next free object number; Add raises it past any loaded number, so GetOrAddIndirect and
        /// NewIndirect never reuse one.
        /// </summary>
        private int mRefNumber = 1;

        private List<PDFPageNode> mPages = new List<PDFPageNode>();

        /// <summary>
        /// Initialize an instance of <see cref="PDFDocument"/> using the given <see cref="Stream"/>
        /// </summary>
        public PDFDocument(Stream stream)
        {
            // The stream is kept because parsed PDFStream objects are built with a reference to it
            // and their byte ranges, and Close closes it.
            this.mStream = stream;
            // Load runs before mProcessor exists, so nothing reached from Load may use the
            // processor.
            Load(stream);
            mProcessor = new PDFProcessor();
        }

        /// <summary>
        /// Initialize an instance of <see cref="PDFDocument"/> using a <see cref="FileStream"/> with the given file path.
        /// </summary>
        public PDFDocument(string _path)
            : this(new FileStream(_path, FileMode.Open, FileAccess.Read))
        {
        }

        /// <summary>
        /// Initialize an instance of <see cref="PDFDocument"/>
        /// <para>
        /// You can use the <see cref="Save(Stream,Log,PublishSettings)"/> to reproduce the document
        /// </para>
        /// </summary>
        public PDFDocument()
        {
            // Builds a minimal document: a catalog whose Pages entry points to an empty page tree
            // with Kids [] and Count 0. GetOrAddIndirect hands out numbers from mRefNumber, so the
            // catalog becomes object 1 and the Pages dictionary object 2. mPages stays empty
            // because BuildPageList is not run here.
            PDFTags.CreateTags(ref mTags);
            mTrailer = new Trailer(this);
            var lDict = new PDFDict(this);
            lDict[TYPE] = new PDFName(mTags.GetFromID(CATALOG_ID), this);
            mTrailer[ROOT] = GetOrAddIndirect(lDict);
            mTrailer[SIZE] = new PDFInteger(2, this);
            var lPages = new PDFDict(this);
            lDict[PAGES] = GetOrAddIndirect(lPages);
            lPages[TYPE] = new PDFName(mTags.GetFromID(PAGES), this);
            lPages[KIDS] = new PDFArray(this);
            lPages[COUNT] = new PDFInteger(0, this);
            mProcessor = new PDFProcessor();
        }

        /// <summary>
        /// Scans tokens until the queue holds at least _tokensCount entries, or keeps going while
        /// mAwaitMore is set. It stops right after a "stream" keyword so that the lexer position is
        /// left at the start of the stream data, which ReadDictionary then hands to
        /// mScanner.ReadStream; scanning further would consume raw stream bytes as tokens.
        /// </summary>
        private void LookAhead(int _tokensCount)
        {
            object lValue = null;

            while (mTokens.Count < _tokensCount || mAwaitMore)
            {
                TokenKind lType = mScanner.Scan(ref lValue);
                mTokens.AddLast(new Token(lValue, lType));
                if ((lValue as string) == "stream")
                {
                    return; //stream Ends with a token containing the keyword stream
                }
            }
        }

        /// <summary>
        /// Reads one value from the token queue and builds the matching PDFObject, recursing into
        /// ReadDictionary or ReadArray for containers. _stream is the enclosing container and is
        /// passed on to nested reads and to new PDFIndirect references.
        /// </summary>
        private PDFObject SwitchToObject(PDFObject _stream)
        {
            LookAhead(1);
            var lFirst = mTokens.First;
            mTokens.RemoveFirst();
            switch (lFirst.Kind)
            {
                case TokenKind.Name:
                    return new PDFName(mTags.Get(lFirst.value as string), this);
                // Only the keywords true, false and null are values; any other word leaves the
                // switch and null is returned.
                case TokenKind.Word:
                    if (lFirst.value.Equals("true"))
                    {
                        return new PDFBoolean(true, this);
                    }
                    if (lFirst.value.Equals("false"))
                    {
                        return new PDFBoolean(false, this);
                    }
                    if (lFirst.value.Equals("null"))
                    {
                        return new PDFNull(this);
                    }
                    break;
                case TokenKind.String:
                    return new PDFString(lFirst.value as string, this);
                case TokenKind.DictOpen:
                    return ReadDictionary(_stream);
                case TokenKind.DictClose:
                    throw new PDFInputException("Unexpected value");
                case TokenKind.ArrayOpen:
                    return ReadArray(_stream);
                case TokenKind.ArrayClose:
                    throw new PDFInputException("Unexpected value");
                // An unsigned integer may start a reference "N G R", so two more tokens are needed
                // before deciding. For "12 0 R" the first token is 12, the queue then holds 0 and
                // R, both are removed and a PDFIndirect for object 12 generation 0 is returned.
                case TokenKind.Unsigned:
                    LookAhead(2);
                    if (mTokens.First.Kind == TokenKind.Unsigned)
                    {
                        if ("R".Equals(mTokens[1].value) || "r".Equals(mTokens[1].value))
                        {
                            var lNum = (int)lFirst.value;
                            var lGen = (int)mTokens.First.value;
                            mTokens.RemoveFirst();
                            mTokens.RemoveFirst();
                            return new PDFIndirect(null, lNum, lGen, this, _stream);
                        }
                    }
                    // "N G obj" means the next object header has been reached inside a value. The
                    // first number is pushed back so ReadObjectStart can see the whole header
                    // again, and the exception makes PerformRecovery resume scanning from there.
                    if (mTokens.First.Kind == TokenKind.Unsigned && "obj".Equals(mTokens[1].value))
                    {
                        mTokens.AddFirst(lFirst);
                        throw new PDFInputException("");
                    }
                    return new PDFInteger((int)lFirst.value, this);
                case TokenKind.Real:
                    return new PDFDouble((Double)lFirst.value, this);
                case TokenKind.EndOfFile:
                    throw new PDFInputException("Unexpected value");
                // Comments carry no value, so the next token is read in their place.
                case TokenKind.Comment:
                    return SwitchToObject(_stream);
                case TokenKind.HexString:
                    return new PDFHexString(lFirst.value as string, this);
                case TokenKind.Invalid:
                    throw new PDFInputException("Invalid value");
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return null;
        }

        /// <summary>
        /// Skips tokens until an "N G obj" header and returns N, with all three header tokens
        /// consumed. Returns 0 on end of file or on an xref or startxref keyword, so 0 means no
        /// further object in this section. For the tokens "7 x 12 0 obj" it drops 7 and x, then
        /// returns 12.
        /// </summary>
        private int ReadObjectStart()
        {
            int lObjectId=0;
            while (true)
            {
                LookAhead(3);
                if (mTokens.First.Kind == TokenKind.EndOfFile)
                {
                    return 0;
                }
                if (mTokens.First.Kind == TokenKind.Word && "xref".Equals(mTokens.First.value))
                {
                    return 0;
                }
                if (mTokens.First.Kind == TokenKind.Word && "startxref".Equals(mTokens.First.value))
                {
                    return 0;
                }
                if (mTokens.First.Kind != TokenKind.Unsigned)
                {
                    mTokens.RemoveFirst();
                    continue;
                }
                lObjectId = (int)mTokens.First.value;
                mTokens.RemoveFirst();

                if (mTokens.First.Kind != TokenKind.Unsigned)
                {
                    mTokens.RemoveFirst();
                    continue;
                }
                var lObjsFirstCoordinate = (int)mTokens.First.value;
                mTokens.RemoveFirst();

                // The third token is checked for obj; if it is not, it is dropped and the search
                // restarts with the token after it.
                if (mTokens.First.value.Equals("obj"))
                {
                    break;
                }
                mTokens.RemoveFirst();
            }
            mTokens.RemoveFirst();
            return lObjectId;
        }

        /// <summary>
        /// Expands special streams after they are parsed. For /ObjStm the decompressed data starts
        /// with N pairs of integers; the first integer of each pair becomes the key in mObjects and
        /// the second is dropped, then N objects are parsed in sequence and stored under those keys
        /// in order. For /XRef the stream dictionary is merged into the trailer.
        /// </summary>
        private void UnPack(PDFObject _object)
        {
            if (_object.Type() != ObjectType.Stream)
            {
                return;
            }
            var lStream = _object as PDFStream;
            if (!lStream.Dictionary.ContainsKey(TYPE))
            {
                return;
            }
            if (lStream.Dictionary[TYPE].GetValue().Equals("/ObjStm"))
            {
                var lN = lStream.Dictionary[N].GetIntValue();
                var lData = lStream.GetUncompressed();
                // N has to fit the data; a negative count or one larger than the byte length is
                // rejected before the arrays are sized.
                if (lN < 0 || lN > lData.Length)
                {
                    throw new PDFInputException("Invalid value");
                }
                // The outer lexer and token queue are saved and restored so that parsing of the
                // main file continues where it left off after the embedded objects are read.
                var lOldScanner = mScanner;
                var lOldTokens = mTokens;
                mTokens = new TokenQueue<Token>();
                mScanner = new Lexer(lData);

                var lOffsets = new int[lN];
                for (int i = 0; i < lN; i++)
                { //we read file offsets
                    LookAhead(2);
                    lOffsets[i] = (int)mTokens.First.value;
                    mTokens.RemoveFirst();
                    mTokens.RemoveFirst();
                }

                for (int i = 0; i < lN; i++)
                {
                    // An embedded object replaces any entry already stored under that key. Unlike
                    // Add, these entries go straight into mObjects without being registered in
                    // mDirects.
                    if (mObjects.ContainsKey(lOffsets[i]))
                    {
                        mObjects.Remove(lOffsets[i]);
                    }
                    mObjects.Add(lOffsets[i], SwitchToObject(null));
                }
                mTokens = lOldTokens;
                mScanner = lOldScanner;
            }

            // A cross-reference stream dictionary doubles as the trailer. Keys that describe only
            // the stream itself (Length, Filter, Index, Type, DecodeParms and the key with ID 275)
            // are removed so they are not carried into the merged trailer.
            if (lStream.Dictionary[TYPE].GetValue().Equals("/XRef"))
            {
                if (mTrailer == null)
                {
                    mTrailer = new Trailer(this);
                }
                mTrailer.Load(lStream.Dictionary);
                if (mTrailer.ContainsKey(LENGTH))
                {
                    mTrailer.Remove(LENGTH);
                }
                if (mTrailer.ContainsKey(FILTER))
                {
                    mTrailer.Remove(FILTER);
                }
                if (mTrailer.ContainsKey(INDEX))
                {
                    mTrailer.Remove(INDEX);
                }
                if (mTrailer.ContainsKey(275))
                {
                    mTrailer.Remove(275);
                }
                if (mTrailer.ContainsKey(TYPE))
                {
                    mTrailer.Remove(TYPE);
                }
                if (mTrailer.ContainsKey(DECODE_PARMS))
                {
                    mTrailer.Remove(DECODE_PARMS);
                }
            }
        }

        /// <summary>
        /// Reads one complete object starting at the next header and returns true, or returns false
        /// when ReadObjectStart finds no further header. Any exception while parsing skips to the
        /// next header, so a damaged object is dropped instead of stopping the load. Load calls
        /// this in a loop until it returns false.
        /// </summary>
        private bool PerformRecovery()
        {
            while (true)
            {
                int lObjectId = ReadObjectStart();

                if (lObjectId == 0)
                {
                    return false;
                }
                // A repeated object number replaces the earlier entry, so the copy that appears
                // later in the file wins.
                if (mObjects.ContainsKey(lObjectId))
                {
                    mObjects.Remove(lObjectId);
                }
                try
                {
                    // With the old entry removed, this registers a placeholder in mIndirects,
                    // which Add then binds to the parsed object; references to this number resolve
                    // to that one PDFIndirect.
                    GetIndirect(lObjectId);
                    Add(lObjectId, SwitchToObject(null));
                    UnPack(mObjects[lObjectId]);
                    // Every object must be closed by endobj; anything else is treated as damage
                    // and caught below.
                    LookAhead(1);
                    if (!mTokens.First.value.Equals("endobj"))
                    {
                        throw new PDFInputException("Unexpected value");
                    }
                    mTokens.RemoveFirst();
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }
            return true;
        }

        /// <summary>
        /// Returns the number of pages in the document
        /// </summary>
        public int Count
        {
            get
            {
                return mPages.Count;
            }
        }

        /// <summary>
        /// Returns the document pages
        /// </summary>
        public List<PDFPageNode> Pages
        {
            get
            {
                return mPages;
            }
        }

        /// <summary>
        /// Rebuilds mPages from scratch by walking the page tree from the catalog's Pages entry,
        /// starting with no inherited properties.
        /// </summary>
        internal void BuildPageList()
        {
            mPages = new List<PDFPageNode>();
            BuildPageList(mTrailer[ROOT].GetDictValue()[PAGES].GetDictValue(), new PDFDict(this));
        }

        /// <summary>
        /// Recursive page-tree walk. MediaBox, CropBox and the keys with IDs 305 and 306 are copied
        /// from the inherited properties into the node when the node lacks them, which changes the
        /// node dictionary itself. A /Pages node passes each kid a fresh dictionary holding the
        /// inherited properties overlaid with its own entries; a /Page node is appended to Pages.
        /// For example, a root /Pages with a MediaBox and a kid /Page without one ends with the
        /// root's MediaBox written into the kid.
        /// </summary>
        private void BuildPageList(PDFDict _parant, PDFDict _generalPageProperties)
        {
            if (_generalPageProperties.ContainsKey(MEDIA_BOX) && !_parant.ContainsKey(MEDIA_BOX))
            {
                _parant[MEDIA_BOX] = _generalPageProperties[MEDIA_BOX];
            }
            if (_generalPageProperties.ContainsKey(CROP_BOX) && !_parant.ContainsKey(CROP_BOX))
            {
                _parant[CROP_BOX] = _generalPageProperties[CROP_BOX];
            }
            if (_generalPageProperties.ContainsKey(306) && !_parant.ContainsKey(306))
            {
                _parant[306] = _generalPageProperties[306];
            }
            if (_generalPageProperties.ContainsKey(305) && !_parant.ContainsKey(305))
            {
                _parant[305] = _generalPageProperties[305];
            }
            if (_parant[TYPE].GetValue().Equals("/Pages"))
            {
                var lKids = (PDFArray)_parant[KIDS];
                for (int i = 0; i < lKids.Count; i++)
                {
                    var lKidProperties = new PDFDict(this);
                    lKidProperties.Load(_generalPageProperties);
                    lKidProperties.Load(_parant);
                    BuildPageList(lKids[i].GetDirectValue() as PDFDict, lKidProperties);
                }
            }
            if (_parant[TYPE].GetValue().Equals("/Page"))
            {
                Pages.Add(new PDFPageNode(_parant, _generalPageProperties, this));
            }
        }

        /// <summary>
        /// Returns whether the loaded document is encrypted
        /// </summary>
        public bool IsEncrypted
        {
            get
            {
                return mIsEncrypted;
            }
        }

        /// <summary>
        /// Reads the whole file from the start. Each pass of the outer loop handles one section:
        /// all objects up to a trailer or startxref, then that trailer. The loop repeats until end
        /// of file, so sections appended after the first are read and later objects replace earlier
        /// ones with the same number.
        /// </summary>
        private void Load(Stream _stream)
        {
            mStream = _stream;
            _stream.Seek(0, SeekOrigin.Begin);
            mScanner = new Lexer(_stream);
            PDFTags.CreateTags(ref mTags);
            do
            {
                LookAhead(1);
                if (mTokens.First.Kind == TokenKind.EndOfFile)
                {
                    break;
                }
                while (PerformRecovery()) ;
                // After the objects, tokens are skipped until trailer or startxref; end of file
                // here means the section has no ending and the load fails.
                do
                {
                    LookAhead(1);
                    if (mTokens.First.Kind == TokenKind.EndOfFile)
                    {
                        throw new PDFInputException("unexpected end of file");
                    }
                    if (mTokens.First.Kind == TokenKind.Word &&
                        (mTokens.First.value.Equals("trailer") || mTokens.First.value.Equals("startxref")))
                    {
                        break;
                    }
                    mTokens.RemoveFirst();
                } while (true);

                if (mTokens.First.value == null)
                {
                    break;
                }
                // A classic trailer: the dictionary is parsed and merged into mTrailer, and it
                // must be followed by startxref. The token queue is then cleared, so the offset
                // after startxref is discarded unread.
                if (mTokens.First.value.Equals("trailer"))
                {
                    mTokens.RemoveFirst();
                    LookAhead(1);
                    if (mTokens.First.Kind != TokenKind.DictOpen)
                    {
                        throw new PDFInputException("Unexpected token");
                    }
                    mTokens.RemoveFirst();
                    var lRead = (PDFDict)ReadDictionary(null);
                    if (mTrailer == null)
                    {
                        mTrailer = new Trailer(this);
                    }
                    mTrailer.Load(lRead);
                    PDFObject lRootInDir;
                    mTrailer.TryGetValue(ROOT, out lRootInDir);
                    if (lRootInDir != null)
                    {
                        var lRootDir = (PDFDict)lRootInDir.GetDirectValue();
                    }
                    LookAhead(2);
                    if (!"startxref".Equals(mTokens[0].value))
                    {
                        throw new PDFInputException("unexpected token");
                    }
                    mTokens.Clear();
                }
                else if (mTokens.First.value.Equals("startxref"))
                {
                    mTokens.RemoveFirst();
                    LookAhead(2);
                    mTokens.RemoveFirst();
                }
            } while (true);
            // Encryption is only detected here through the Encrypt key; the content itself is not
            // decrypted in this method.
            if (mTrailer.ContainsKey(ENCRYPT))
            {
                mIsEncrypted = true;
            }
            BuildPageList();
            // Prev is removed from the merged trailer so it no longer points at the loaded file's
            // earlier cross-reference sections.
            if (mTrailer.ContainsKey(PREV))
            {
                mTrailer.Remove(PREV);
            }
        }

        /// <summary>
        /// Gets a unique PDF indirect object 
        /// </summary>
        /// <param name="_dir">direct object</param>
        /// <returns>an instance of <see cref="PDFIndirect"/></returns>
        /// <remarks>
        /// Only one instance of <see cref="PDFIndirect"/> is created for each instance of <see cref="PDFDirect"/>
        /// </remarks>
        internal PDFIndirect GetOrAddIndirect(PDFDirect _dir)
        {
            // Example: in a new document mRefNumber is 1, so the first dictionary passed in gets
            // number 1 and a second call with the same dictionary returns that same reference.
            if (mDirects.ContainsKey(_dir))
            {
                return mDirects[_dir];
            }
            mObjects.Add(mRefNumber, _dir);
            mDirects.Add(_dir, new PDFIndirect(_dir, mRefNumber, 0, this, null));
            mRefNumber++;
            return mDirects[_dir];
        }

        /// <summary>
        /// Resolves an object number to its PDFIndirect. A loaded object returns its registered
        /// reference; an unknown number gets a placeholder with an empty target in mIndirects,
        /// which Add later binds, so all callers share one instance per number. A number in
        /// mObjects must also have an entry in mDirects.
        /// </summary>
        internal PDFIndirect GetIndirect(int _num)
        {
            if (mObjects.ContainsKey(_num))
            {
                return mDirects[(PDFDirect)mObjects[_num]];
            }
            if (mIndirects.ContainsKey(_num))
            {
                return mIndirects[_num];
            }
            mIndirects.Add(_num, new PDFIndirect(null, _num, 0, this, null));
            return mIndirects[_num];
        }

        /// <summary>
        /// Reserves the next object number with an empty placeholder, for callers that supply the
        /// object later through Add.
        /// </summary>
        internal PDFIndirect NewIndirect()
        {
            mIndirects.Add(mRefNumber, new PDFIndirect(null, mRefNumber, 0, this, null));
            mRefNumber++;
            return mIndirects[mRefNumber - 1];
        }

        /// <summary>
        /// Pairs each page of this document with the page at the same index in pDF, so pDF is
        /// indexed for every page this document has. The shared map gathers what the page updates
        /// find and is then passed to the processor's Upadate and CheckConflicts, in that order.
        /// </summary>
        public void MergeFrom(PDFDocument pDF)
        {
            var lFirstVisit = new OrderedMap<int, int>();
            for (int i = 0; i < Pages.Count; i++)
            {
                Pages[i].UpdateObjectsReferences(pDF.Pages[i], lFirstVisit);
            }
            mProcessor.Upadate(this, pDF, lFirstVisit);
            mProcessor.CheckConflicts(this, pDF, lFirstVisit);
        }

        /// <summary>
        /// Adds every embedded resource whose name ends in "watermark" to all current pages. Each
        /// resource becomes a FlateDecode stream whose Length is the resource length, together with
        /// a CalRGB color space array [/CalRGB dict]; both are passed to each page's AddWatermark.
        /// </summary>
        public void ApplyWatermark()
        {
            foreach (var s in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (s.EndsWith("watermark"))
                {
                    var a = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
                    try
                    {
                        var tDict = new PDFDict(this);
                        tDict[LENGTH] = new PDFInteger((int)a.Length, this);
                        tDict[FILTER] = new PDFName(NameTable.GetFromID(FLATE_DECODE_ID), this);
                        var tStream = new PDFStream(tDict, a, 0, (int)a.Length, this);

                        //create the gamma and transform matrix
                        var cs = new PDFArray(this);
                        cs.Add(new PDFName(mTags.GetFromID(CAL_RGB_ID), this));

                        // The CalRGB dictionary receives three WhitePoint values, three Gamma
                        // values and a nine-value Matrix, each built as a PDFDouble.
                        var tRGB = new PDFDict(this);
                        tRGB[WHITE_POINT] = new PDFArray(this);
                        tRGB[WHITE_POINT].GetArrayValue().Add(new PDFObject[] { new PDFDouble(0.95045, this), new PDFDouble(1.0, this), new PDFDouble(1.08905, this) });
                        tRGB[GAMMA] = new PDFArray(this);
                        tRGB[GAMMA].GetArrayValue().Add(new PDFObject[] { new PDFDouble(2.2, this), new PDFDouble(2.2, this), new PDFDouble(2.2, this) });
                        tRGB[MATRIX] = new PDFArray(this);
                        tRGB[MATRIX].GetArrayValue().Add(
                            new PDFObject[] {
                    new PDFDouble(.4124, this), new PDFDouble(.2126, this), new PDFDouble(.0193, this),
                    new PDFDouble(.3576, this), new PDFDouble(.7152, this), new PDFDouble(.1192, this),
                    new PDFDouble(.1805, this), new PDFDouble(.0722, this), new PDFDouble(.9505, this) } );

                        cs.Add(tRGB);
 
                        foreach (var t in Pages)
                        {
                            t.AddWatermark(tStream, cs);
                        }
                    }
                    finally
                    {
                        // The resource stream is disposed once all pages have received the
                        // watermark, also when AddWatermark throws.
                        if (a != null)
                            a.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the whole document through the serializer. With an EncryptAlways signer, a
        /// signature field is first added to the first page's Annots array, created if missing, so
        /// the document needs at least one page on that path. The steps run in a fixed order:
        /// header, root object, catalog, signer markup and optional DocMDP reference, closing the
        /// content stream, cross-reference table, encryption data, Info object, and finally the
        /// trailer.
        /// </summary>
        internal void Save(DocumentWriter _serializer, Log _log)
        {
            if (mEncryptor != null && mEncryptor.EncryptAlways)
            {
                BuildPageList();
                if (!mPages[0].ContainsKey(ANNOTS))
                {
                    mPages[0][ANNOTS] = new PDFArray(this);
                }
                var tSig = new PDFDict(this);
                tSig.Entries = mEncryptor.GetSignField(_serializer);
                mPages[0][ANNOTS].GetArrayValue().Add(GetOrAddIndirect(tSig));
            }
            _serializer.WritePDFFileHeader();
            _serializer.WritePDFObject(mTrailer[ROOT].GetDirectValue());
            var lCat = mTrailer[ROOT].GetDirectValue().GetDictValue();
            _serializer.WritePDFCommand();
            lCat.Save(_serializer);
            if (mEncryptor != null && mEncryptor.EncryptAlways)
            {
                mEncryptor.WriteMarkup(_serializer);
                if (mEncryptor.Options.Kind == Signer.SignatureKind.DocMDP)
                {
                    mEncryptor.WriteSigRef(_serializer);
                }
            }
            _serializer.ContentStream.Close();
            _serializer.WriteXREFTable();
            if (mEncryptor != null)
            {
                mEncryptor.WriteEncrypt(_serializer, mTrailer[ROOT].GetDirectValue());
            }
            if (mTrailer.ContainsKey(INFO))
            {
                // The Info dictionary is given a new object number from the serializer, and
                // PDFDirect.Save is attached to its OnSave event.
                PDFIndirect tInfo = _serializer.CreateNewObject(mTrailer[INFO].GetDirectValue());
                tInfo.OnSave += new SaveHandler(PDFDirect.Save);
            }
            mTrailer.Remove(140);
            // The trailer is written through a callback so that mTrailer.Save runs at the point
            // the serializer chooses.
            _serializer.SaveXREFTrailer(new DocumentWriter.WriteCallback(mTrailer.Save));
            _serializer.WriteTrailer();
        }

        /// <summary>
        /// Returns the document trailer
        /// </summary>
        internal Trailer Trailer
        {
            get
            {
                return mTrailer;
            }
        }

        /// <summary>
        /// Returns the document catalog
        /// </summary>
        internal PDFDict Catalog
        {
            // Resolves the trailer's Root reference; yields null if the target is not a
            // dictionary.
            get
            {
                return mTrailer[ROOT].GetDirectValue() as PDFDict;
            }
        }

        /// <summary>
        /// Returns the document objects table
        /// </summary>
        internal OrderedMap<int, PDFObject> ObjectTable
        {
            get
            {
                return mObjects;
            }
        }

        /// <summary>
        /// Adds an object to the document with the given object number
        /// </summary>
        /// <param name="_id">object number</param>
        /// <param name="_value">an instance of <see cref="PDFObject"/></param>
        internal void Add(int _id, PDFObject _value)
        {
            mObjects.Add(_id, _value);
            if (mRefNumber <= _id)
            {
                mRefNumber = _id + 1;
            }
            if (!mIndirects.ContainsKey(_id)) // reference was not taken in previous parse
            {
                mDirects.Add((PDFDirect)_value, new PDFIndirect((PDFDirect)_value, _id, 0, this, null));
            }
            else
            {
                mDirects.Add((PDFDirect)_value, mIndirects[_id]);
                mIndirects.Remove(_id);
            }
        }

        /// <summary>
        /// Called after the opening &lt;&lt; has been consumed. Reads name/value pairs until
        /// &gt;&gt;; tokens that are not names are dropped. End of file inside the dictionary
        /// throws. If the stream keyword follows, the lexer reports the start and end of the raw
        /// data and a PDFStream over mStream with those bounds is returned instead of the plain
        /// dictionary.
        /// </summary>
        private PDFObject ReadDictionary(PDFObject _stream)
        {
            var lRetVal = new PDFDict(this);
            while (true)
            {
                LookAhead(1);
                var lNext = mTokens.First;
                if (lNext.Kind == TokenKind.EndOfFile)
                {
                    throw new PDFInputException("unexpected end of file");
                }
                mTokens.RemoveFirst();
                LookAhead(1);
                if (lNext.Kind == TokenKind.DictClose)
                {
                    break;
                }
                if (lNext.Kind == TokenKind.Name)
                {
                    lRetVal[mTags.Get(lNext.value as string)] = SwitchToObject(lRetVal);
                }
            }
            LookAhead(1);
            if (mTokens.First.Kind == TokenKind.Word && mTokens.First.value.Equals("stream"))
            {
                mTokens.RemoveFirst();
                long lStart;
                long lEnd;

                mScanner.ReadStream(out lStart, out lEnd);
                return new PDFStream(lRetVal, mStream, lStart, lEnd, this);
            }
            else
            {
                return lRetVal;
            }
        }

        /// <summary>
        /// Called after the opening bracket; collects values until the closing bracket, which is
        /// consumed. End of file inside the array throws from SwitchToObject.
        /// </summary>
        private PDFArray ReadArray(PDFObject _stream)
        {
            var lRetVal = new PDFArray(this);
            while (true)
            {
                LookAhead(1);
                if (mTokens.First.Kind == TokenKind.ArrayClose)
                {
                    mTokens.RemoveFirst();
                    break;
                }
                lRetVal.Add(SwitchToObject(lRetVal));
            }
            return lRetVal;
        }

        /// <summary>
        /// Closes the stream containing the file
        /// </summary>
        public void Close()
        {
            if (mStream != null)
            {
                mStream.Close();
            }
        }

        /// <summary>
        /// Returns the table of names used by the document
        /// </summary>
        public NameTable NameTable
        {
            get
            {
                return mTags;
            }
        }

        /// <summary>
        /// Removes every entry of the named-destination tree whose destination array contains the
        /// given page dictionary, adding the removed names to outbytes. Leaf Names arrays alternate
        /// name and value, so i moves in steps of two; null values are skipped, and a dictionary
        /// value is read through its D entry. Example: Names [(A) [page ...] (B) null] removes the
        /// A pair, adds "A", then skips B.
        /// </summary>
        private void RecurcivlyCleanSig(PDFDict _dict, PDFDict data, List<string> outbytes)
        {
            if (_dict.ContainsKey(NAMES))
            {
                var lList = _dict[NAMES].GetArrayValue();
                int i = 0;
                while (i < lList.Count)
                {
                    PDFArray lArr = null;
                    if (lList[i + 1].GetDirectValue() is PDFNull)
                    {
                        i += 2;
                        continue;
                    }
                    if (lList[i + 1].GetDirectValue() is PDFArray)
                    {
                        lArr = lList[i + 1].GetArrayValue();
                    }
                    else if (lList[i + 1].GetDirectValue() is PDFDict)
                    {
                        lArr = lList[i + 1].GetDictValue()[D].GetArrayValue();
                    }
                    if (lArr.Contains(data))
                    {
                        outbytes.Add(lList[i].GetStringValue());
                        // Both removals use the same index because the first shifts the value into
                        // position i; i is not advanced since the next pair now sits at i.
                        lList.Remove(lList[i]);
                        lList.Remove(lList[i]);
                        continue;
                    }
                    i += 2;
                }
            }
            else if (_dict.ContainsKey(KIDS))
            {
                foreach (var t in _dict[KIDS].GetArrayValue())
                {
                    RecurcivlyCleanSig(t.GetDictValue(), data, outbytes);
                }
            }
        }

        /// <summary>
        /// Removes the page at the specified index in pdf based on 1,N+1 pattern
        /// </summary>
        /// <param name="_index">Index pattern value from 1 to N+1</param>
        /// <param name="names">Collects the names of the destinations removed together with the page</param>
        public void RemovePage(int _index, List<string> names)
        {
            if (Pages.Count < _index)
            {
                return;
            }

            var lPages = (PDFDict)Catalog[PAGES].GetDirectValue();
            if (Catalog.ContainsKey(NAMES) && Catalog[NAMES].GetDictValue().ContainsKey(DESTS))
            {
                RecurcivlyCleanSig(Catalog[NAMES].GetDictValue()[DESTS].GetDictValue(), Pages[_index - 1].Dictionary, names);
            }
            if (Catalog.ContainsKey(OUTLINES))
            {
                var lOutlines = Catalog[OUTLINES].GetDictValue();
                // Clean returns true only when every outline item pointing elsewhere is gone, so
                // then the whole Outlines entry is dropped.
                if (Clean(names, lOutlines, Pages[_index - 1].Dictionary))
                {
                    Catalog.Remove(OUTLINES);
                }
            }
            lPages[COUNT] = new PDFInteger(lPages[COUNT].GetIntValue() - 1, this);
            Pages[_index - 1].Dictionary.IsDeleted = true;
            Pages.RemoveAt(_index - 1);
            modified = true;
        }

        /// <summary>
        /// Prunes outline items that lead to the removed page and returns true when _dict itself
        /// should be removed. Children are visited along the First/Next chain; each removed child
        /// is unlinked by relinking its Prev and Next siblings or by moving the parent's First or
        /// Last. An item is removed only when all its children were removed and its Dest is either
        /// a name in names or an array containing the page dictionary.
        /// </summary>
        private bool Clean(List<string> names, PDFDict _dict, PDFDict _parent)
        {
            bool lAllTrue = true;
            if (_dict.ContainsKey(FIRST))
            {
                var lKids = _dict[FIRST].GetDictValue();
                while (true)
                {
                    if (!Clean(names, lKids, _parent))
                        lAllTrue = false;
                    else
                        if (lKids.ContainsKey(NEXT))
                        {
                            if (lKids.ContainsKey(PREV))
                            {
                                lKids[PREV].GetDictValue()[NEXT] = lKids[NEXT];
                                lKids[NEXT].GetDictValue()[PREV] = lKids[PREV];
                            }
                            else
                            {
                                lKids[NEXT].GetDictValue().Remove(PREV);
                                _dict[FIRST] = lKids[NEXT];
                            }
                        }
                        else
                        {
                            if (lKids.ContainsKey(PREV))
                            {
                                lKids[PREV].GetDictValue().Remove(NEXT);
                                _dict[LAST] = lKids[PREV];
                            }
                            else
                            {
                                _dict.Remove(FIRST);
                                _dict.Remove(LAST);
                            }
                        }
                    // The walk continues through Next of the node just visited; a removed node
                    // still holds its Next entry, so the chain is still followed past it.
                    if (!lKids.ContainsKey(NEXT))
                    {
                        break;
                    }
                    lKids = lKids[NEXT].GetDictValue();
                }
            }
            if (lAllTrue == false)
            {
                return false;
            }
            if (_dict.ContainsKey(DEST))
            {
                if (_dict[DEST] is PDFString)
                {
                    if (names.Contains(_dict[DEST].GetStringValue()))
                    {
                        return true;
                    }
                }
                else if (_dict[DEST] is PDFArray && _dict[DEST].GetArrayValue().Contains(_parent))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the pages with the given indexes from the document
        /// </summary>
        /// <param name="_pages">Index pattern value from 1 to N+1</param>
        public void RemovePages(IEnumerable<int> _pages)
        {
            int lShift = 0;
            var lNames = new List<string>();
            foreach (var t in _pages)
            {
                RemovePage(t - lShift, lNames);
                lShift++;
            }
        }

        /// <summary>
        /// Passes this document to the processor's Flush.
        /// </summary>
        public void FlushProcessor()
        {
            mProcessor.Flush(this);
        }

        /// <summary>
        /// Saves the current instance of <see cref="PDFDocument"/> to the given path
        /// </summary>
        /// <param name="_path">the path to the file to create. If the file already exists it will be overridden</param>
        public void Save(string _path, Log _log, PublishSettings configuration)
        {
            // FileMode.Create makes an existing file be overwritten; the file is flushed and
            // closed after writing.
            var tFs = new FileStream(_path, FileMode.Create);
            Save(tFs, _log, configuration);
            tFs.Flush();
            tFs.Close();
        }

        /// <summary>
        /// Saver pdf to a given stream
        /// </summary>
        public void Save(Stream _out, Log _log, PublishSettings configuration)
        {
            // A signer is set up only when settings exist, both the owner and user password are
            // non-empty and SetPasswords accepts them; otherwise mEncryptor stays as it is.
            var lEnc = new Signer.SecurityOptions();
            if (configuration != null &&
                !string.IsNullOrEmpty(configuration.Security.OwnerPassword) && !string.IsNullOrEmpty(configuration.Security.UserPassword))
            {
                if (lEnc.SetPasswords(configuration.Security.OwnerPassword, configuration.Security.UserPassword))
                {
                    lEnc.EncryptContent = configuration.Security.EncryptContent;
                    lEnc.EncryptAttachments = configuration.Security.EncryptAttachments;
                    lEnc.EncryptMetadata = configuration.Security.EncryptMetadata;
                    lEnc.EncryptOrganization = configuration.Security.EncryptOrganization;
                    mEncryptor = new Signer { Options = lEnc };
                }
            }

            if (modified)
            {
                // Pending edits are applied before writing so the saved tree reflects page
                // removals.
                mProcessor.ApplyChanges(this, _log);
            }
            // All output goes through a SigningStream with a 1024 buffer and the signer, which may
            // be null; it is flushed and closed at the end.
            Stream lOut = new SigningStream(_out, 1024, mEncryptor);
            var lBuff = new DocumentWriter(lOut, configuration);
            Save(lBuff, _log);
            lOut.Flush();
            lOut.Close();
        }

        /// <summary>
        /// Produces one document per entry in listOfPagesToRetain by cloning this document and
        /// removing every page not listed. Example: with 5 pages and {1, 3} the list to remove is
        /// [2, 4, 5], which RemovePages removes as 2, 3, 3. An exception is reported to the log and
        /// the array is returned as filled so far, so later entries may be null.
        /// </summary>
        public PDFDocument[] Split(IEnumerable<int>[] listOfPagesToRetain, Log log, double avaliableProgress)
        {
            int newID = log.StartOperation("Document split", avaliableProgress);
            var documents = new PDFDocument[listOfPagesToRetain.Length];
            try
            {
                if (modified)
                {
                    mProcessor.ApplyChanges(this, log);
                }
                log.SetProgress(0.2);
                // The remaining 0.8 of the progress is divided evenly among the output documents.
                var lPartProgress = 0.8 / listOfPagesToRetain.Length;
                for (int i = 0; i < listOfPagesToRetain.Length; i++)
                {
                    var clone = Clone() as PDFDocument;
                    var lPagesList = new List<int>();
                    for (int k = 0; k < Pages.Count; k++)
                    {
                        lPagesList.Add(k + 1);
                    }
                    foreach (var t in listOfPagesToRetain[i])
                    {
                        lPagesList.Remove(t);
                    }
                    clone.RemovePages(lPagesList);
                    documents[i] = clone;
                    log.SetProgress(lPartProgress);
                }
            }
            catch (Exception _ex)
            {
                log.ReportException(_ex, newID);
            }
            log.EndOperation(newID);
            return documents;
        }

        /// <summary>
        /// Applies pending edits, then lets the processor append _in to this document. Errors are
        /// reported to the log under this operation instead of being thrown, and the operation is
        /// always ended.
        /// </summary>
        public void Append(PDFDocument _in, Log _log, double _prog)
        {
            int lRetID = _log.StartOperation("Appending document", _prog);
            try
            {
                if (modified)
                {
                    mProcessor.ApplyChanges(this, _log);
                }
                _log.SetProgress(0.2);
                mProcessor.Append(this, _in, _log);
            }
            catch (Exception _ex)
            {
                _log.ReportException(_ex, lRetID);
            }
            _log.EndOperation(lRetID);
        }

        /// <summary>
        /// Returns a deep copy of the current PDFDocument
        /// </summary>
        /// <returns>a deep copy of the current <see cref="PDFDocument"/>.
        /// <para>
        /// Warning:If the document was not saved (calling the <see cref="Save(Stream,Log,PublishSettings)"/>) its unknown state is cloned
        /// </para>
        /// </returns>
        public object Clone()
        {
            if (modified)
            {
                mProcessor.ApplyChanges(this, null);
            }
            var lRetVal = new PDFDocument();
            lRetVal.mTags = mTags;
            lRetVal.mTrailer = new Trailer(lRetVal);
            var lNewRoot = (PDFDict)mTrailer.Clone(lRetVal, new OrderedMap<int, int>());
            lRetVal.mTrailer.Load(lNewRoot);
            lRetVal.mPagesNode = new PDFPageNode(lRetVal.Catalog[PAGES].GetDirectValue() as PDFDict, null, this);
            lRetVal.BuildPageList();
            return lRetVal;
        }

        /// <summary>
        /// Represents a token at the lexical level
        /// </summary>
        public struct Token
        {
            /// <summary>
            /// The actual value of the token
            /// </summary>
            public object value;
            /// <summary>
            /// The type of the value
            /// </summary>
            public TokenKind Kind;
            /// <summary>
            ///  Initializes an instance of <see cref="Token"/> with the given parameters
            /// </summary>
            public Token(object _value, TokenKind _type)
            {
                value = _value;
                Kind = _type;
            }
        }
    }
}
