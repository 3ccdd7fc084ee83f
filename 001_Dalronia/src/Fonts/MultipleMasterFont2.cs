/*
 * Loads a multiple master Type 1 font from a segmented stream, replays the decoded program into
 * dictionaries and serves glyph widths, metrics and outlines by decrypting its charstrings on
 * demand. Blending runs the font's own NormalizeDesignVector and ConvertDesignVector procedures
 * and the makeblendedfont operator on the replayer's stacks. ApplyDesignVector replaces fontDict
 * and WeightVector in place and returns the previous design vector, so callers can apply a vector,
 * measure or draw, and then restore. CreateInstance runs the same steps into a separate dictionary
 * and wraps it as a standalone Type1Font. Both constructors call Init, which fills every field
 * before any other member is used.
 */
using System;
using System.IO;
using System.Xml;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Multiple master Type 1 font.
	/// </summary>
	internal class MultipleMasterFont2 : Programs.Font
	{
		/// <summary>
		/// Blend weights, first read from the font's WeightVector entry in Init, then overwritten
		/// by each ApplyDesignVector call.
		/// </summary>
		internal Double[] WeightVector;
		/// <summary>
		/// Keeps the operand stack (Settings) and dictionary stack (Formatting) that each blend
		/// call reads and writes back, so interpreter state carries over between calls.
		/// </summary>
		private JsonTokenReplayer replayer;
		private DictionaryValue fontDict;
		private PostScriptEncoding encoding;
		/// <summary>
		/// Charstring decryption parameter from the Private dictionary, or 4 when that entry is
		/// absent.
		/// </summary>
		private int lenIV;
		private System.IO.Stream dataStream;
		/// <summary>
		/// Square root of the weight count, truncated: a WeightVector of 4 entries gives 2 axes.
		/// </summary>
		private int axisCount;

		public MultipleMasterFont2(string path)
		{
			// The opened file stream is kept in dataStream and exposed through DataStream.
			Init(File.OpenRead(path));
		}

		public MultipleMasterFont2(Stream stream)
		{
			Init(stream);
		}

		public override int Version
		{
			// Assignments are ignored and the getter always returns 0.
			set {}
			get {return 0;}
		}

		/// <summary>
		/// Returns the ItalicAngle entry as a double, or 0 when the font has none.
		/// </summary>
		public override double Scale {get {return (this[PostScriptKeywords.ItalicAngle]==null)?(0d):((NumericBase)this[PostScriptKeywords.ItalicAngle]).AsDouble;}}

		public override int DefaultUnits 
		{
			get 
			{
				// Units per em are the reciprocal of the first FontMatrix entry: 0.001 gives 1000.
				// Without a matrix, 1000 is assumed.
				ArrayValue matrix = this[PostScriptKeywords.FontMatrix] as ArrayValue;
				if (matrix==null)
					return 1000;
				else 
					return (int)(1.0/(matrix[0] as NumericBase).AsDouble);
			}
		}

		public override Stream DataStream { get {return dataStream;} }
		public override FontKind Kind {get {return FontKind.MultipleMaster;}}
		public override string FontName { get {return fontDict[PostScriptKeywords.FontName].ToString();} }

		/// <summary>
		/// Font bounding box
		/// </summary>
		public override int[] GlyphIds
		{
			get
			{
				// The four FontBBox values are converted to ints, and all four are 0 when the
				// entry is missing.
				int[] bbox = new int[4];
				ArrayValue box = this[PostScriptKeywords.FontBBox] as ArrayValue;
				if (box==null)
					bbox[0] = bbox[1] = bbox[2] = bbox[3] = 0;
				else 
				{
					for (int i=0; i<4; i++)
					{
						bbox[i] = ((NumericBase)box[i]).AsInt;
					}
				}
				return bbox;
			}
		}
	
		public override int MeasureGlyph(CffGlyphRef glyph)
		{
			// Dispatches on how the glyph is referenced and returns -1 for any other reference
			// kind.
			if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
				return GetWidth(glyph.Index);
		    else if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
				return GetWidth(glyph.Name);
		    else
				return -1;
		}

		public override int FillGlyphIds(CffGlyphRef glyph, int[] metrics)
		{
			// The fill count starts at 0 and is advanced by the charstring's GetMetrics through
			// the ref parameter.
			int count = 0;
			if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
				return MeasureGlyph(glyph.Index, metrics, ref count);
		    else if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
				return MeasureGlyph(glyph.Name, metrics, ref count);
		    else
				return -1;
		}

		public override int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink)
		{
			if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByIndex)
				return Render(glyph.Index, sink);
		    else if (glyph.Kind == CffGlyphRef.GlyphReferenceKind.ByName)
				return Render(glyph.Name, sink);
		    else
				return -1;
		}

		public int GetWidth(int index)
		{
			// The index goes through the font encoding to a glyph name. A missing charstring
			// yields width 0 rather than an error.
			CharStringBase charString = GetCharString(encoding.GetGlyphName(index));
			if (charString==null)
				return 0;
			return charString.GetWidth(this);
		}

		public int GetWidth(string name)
		{
			CharStringBase charString = GetCharString(name);
			if (charString==null)
				return 0;
			return charString.GetWidth(this);
		}

		public int GetWidth(string name, int[] designVector)
		{
			CharStringBase charString = GetCharString(name);
			if (charString==null)
				return 0;
			// The current design vector is saved, the requested one applied for the measurement,
			// and the saved one re-applied, so fontDict and WeightVector end as they started.
			int[] oldVector = ApplyDesignVector(designVector);
			int w = charString.GetWidth(this);
			ApplyDesignVector(oldVector);

			return w;
		}

		public int MeasureGlyph(int index, int[] metrics, ref int count)
		{
			// Returns -1 when the glyph has no charstring and 0 once metrics were written.
			CharStringBase charString = GetCharString(encoding.GetGlyphName(index));
			if (charString==null)
				return -1;
			charString.GetMetrics(metrics, ref count, this);
			return 0;
		}

		public int MeasureGlyph(string name, int[] metrics, ref int count)
		{
			CharStringBase charString = GetCharString(name);
			if (charString==null)
				return -1;
			charString.GetMetrics(metrics, ref count, this);
			return 0;
		}

		public void MeasureGlyph(string name, int[] metrics, ref int count, int[] designVector)
		{
			CharStringBase charString = GetCharString(name);
			// Unlike the overloads without a design vector, a missing glyph returns silently and
			// leaves the metrics untouched.
			if (charString == null)
				return;
			int[] oldVector = ApplyDesignVector(designVector);
			charString.GetMetrics(metrics, ref count, this);
			ApplyDesignVector(oldVector);
		}

		public int Render(int index, CharStringSink sink)
		{
			CharStringBase charString = GetCharString(encoding.GetGlyphName(index));
			if (charString==null)
				return -1;

			// Each render gets a fresh path buffer, so no path state carries over from an earlier
			// glyph.
			Dalronia.Core.GlyphPathBuffer buffer = new Dalronia.Core.GlyphPathBuffer();
			charString.Execute(sink, buffer, this);
			return 0;
		}

		public int Render(string name, CharStringSink sink)
		{
			CharStringBase charString = GetCharString(name);
			if (charString==null)
				return -1;

			Dalronia.Core.GlyphPathBuffer buffer = new Dalronia.Core.GlyphPathBuffer();
			charString.Execute(sink, buffer, this);
			return 0;
		}

		public void Render(string name, CharStringSink sink, int[] designVector)
		{
			CharStringBase charString = GetCharString(name);
			if (charString == null)
				return;
			// The blend is applied only for the duration of Execute and then restored.
			int[] oldVector = ApplyDesignVector(designVector);

			Dalronia.Core.GlyphPathBuffer buffer = new Dalronia.Core.GlyphPathBuffer();
			charString.Execute(sink, buffer, this);
			ApplyDesignVector(oldVector);
		}

		public CharStringBase GetCharString(string name)
		{
			DictionaryValue charStrings = fontDict[PostScriptKeywords.CharStrings] as DictionaryValue;
			if (charStrings.ContainsKey(name))
				return new Type2CharString(CharStringWriter.DecryptString(charStrings[name].ToString(),(int)(byte)lenIV));
			else return null;
		}

		public DictionaryValue FontDictionary { get { return fontDict; } }
		public DictionaryValue CharStrings { get { return fontDict[PostScriptKeywords.CharStrings] as DictionaryValue; } }

		public CffValue this[string key]
		{
			get { return fontDict[key]; }
			set { fontDict[key] = value; }
		}

		public int[] ApplyDesignVector(int[] designVector)
		{
		  // The old vector is taken before blending because the return value is what callers
		  // re-apply to undo this call.
		  int[] oldweightVector = GetDesignVector();
		  DictionaryValue privateDict = (DictionaryValue)this[PostScriptKeywords.FontInfo];
		  // The number of coordinates read from designVector equals the count of BlendAxisTypes in
		  // FontInfo, so a shorter array throws.
		  int numAxis = ((ArrayValue)privateDict[PostScriptKeywords.BlendAxisTypes]).Count;
		  Dalronia.Core.GlyphPathBuffer opstack = replayer.Settings;
		  int i;

		  for (i = 0; i < numAxis; i++)
		  {
			 // Coordinates are pushed as reals onto the shared operand stack, where the conversion
			 // procedures expect them.
			 opstack.Push( new RealValue( designVector[i] ) ); 
		  }

		  DictionaryValue dict = new DictionaryValue();
		  Programs.PostScriptInterpreter pscf = new Programs.PostScriptInterpreter( dict );

		  pscf.Dictionaries = replayer.Formatting;
		  pscf.Operands = opstack;

		  CffValue tmplast = this["NormalizeDesignVector"];
		  CffValue last = this["ConvertDesignVector"];

		  // Turn the design vector into blend weights
		  pscf.ExecuteObject(tmplast);
		  pscf.ExecuteObject(last);
		  opstack = pscf.Operands;

		  ArrayValue newDesignVector = new ArrayValue();
		  int skip = opstack.Count;
		  int j = 0;
		  // Walks the stack from the bottom once per original item: numbers move in order into
		  // WeightVector and the new weight array, and anything else is rotated to the top, so
		  // only non-numeric items stay behind.
		  for (int i2=0; i2<skip; i2++)
		  {
				object itm = opstack.PeekBottom();
				if (itm is NumericBase)
				{
				   WeightVector[j++] = ((NumericBase)itm).AsDouble;
			       newDesignVector.Add( (CffValue)(opstack.PopBottom()) );
				}
				else
				   opstack.Push(opstack.PopBottom());
		  }

		  // makeblendedfont takes the font dictionary and the weight array from the stack and
		  // leaves the blended dictionary on top.
		  opstack.Push(this.fontDict);
		  opstack.Push(newDesignVector);
		  pscf.Operands = opstack;
		  pscf.ExecuteName("makeblendedfont");
		  opstack = pscf.Operands;
		  replayer.Formatting = pscf.Dictionaries;
		  // The blended dictionary replaces fontDict, so every later lookup sees the new instance.
		  fontDict = (DictionaryValue)opstack.Pop();
		  replayer.Settings = opstack;
	      return oldweightVector;
		}

		public int[] GetDesignVector()
		{
		  // Reads the current coordinates from the DesignVector entry.
		  ArrayValue designVector = this["DesignVector"] as ArrayValue;

		  if (designVector == null)
		  {
				DictionaryValue privateDict = (DictionaryValue)this[PostScriptKeywords.FontInfo];
				int numAxis = ((ArrayValue)privateDict[PostScriptKeywords.BlendAxisTypes]).Count;

				designVector = new ArrayValue();

				for (int i = 0; i < numAxis; i++)
				{
				  // With no stored vector, every axis defaults to 600 and that default is written
				  // back into the font, so later calls read the same values.
				  designVector.Add(new IntegerValue(600));
				}
				this["DesignVector"] = designVector;
		  }

		  int[] weights = new int[designVector.Count];
		  for (int i2 = 0; i2 < designVector.Count; i2++)
				weights[i2] = ((NumericBase)designVector[i2]).AsInt;

		  return weights;
		}

		public Programs.Type1Font CreateInstance(int[] designVector)
		{
		  DictionaryValue privateDict = (DictionaryValue)this[PostScriptKeywords.FontInfo];
		  int numAxis = ((ArrayValue)privateDict[PostScriptKeywords.BlendAxisTypes]).Count;
		  Dalronia.Core.GlyphPathBuffer opstack = replayer.Settings;
		  int i;

		  for (i = 0; i < numAxis; i++)
		  {
			 opstack.Push( new RealValue( designVector[i] ) ); 
		  }

		  DictionaryValue dict = new DictionaryValue();
		  Programs.PostScriptInterpreter pscf = new Programs.PostScriptInterpreter( dict );

		  pscf.Dictionaries = replayer.Formatting;
		  pscf.Operands = opstack;

		  CffValue tmplast = this["NormalizeDesignVector"];
		  CffValue last = this["ConvertDesignVector"];

		  // Turn the design vector into blend weights
		  pscf.ExecuteObject(tmplast);
		  pscf.ExecuteObject(last);
		  opstack = pscf.Operands;

		  ArrayValue newDesignVector = new ArrayValue();
		  int skip = opstack.Count;
		  // The current weights are saved and a new array is filled, so this font's WeightVector
		  // is untouched once the method returns.
		  Double[] oldWeightVector = WeightVector;
		  WeightVector = new Double[oldWeightVector.Length];
		  int j = 0;

		  for (int i2 = 0; i2 < skip; i2++)
		  {
			 object itm = opstack.PeekBottom();
			 if (itm is NumericBase)
			 {
				WeightVector[j++] = ((NumericBase)itm).AsDouble;
				newDesignVector.Add((CffValue)(opstack.PopBottom()));
			 }
			 else
				opstack.Push(opstack.PopBottom());
		  }

		  opstack.Push(this.fontDict);
		  opstack.Push(newDesignVector);

		  pscf.Operands = opstack;
		  pscf.ExecuteName("makeblendedfont");
		  opstack = pscf.Operands;
		  replayer.Formatting = pscf.Dictionaries;
		  // The blended result is kept separate and fontDict is not replaced, though the replayer
		  // stacks are still updated.
		  DictionaryValue outfont = (DictionaryValue)opstack.Pop();
		  replayer.Settings = opstack;

		  // A single instance no longer needs the blending entries.
		  outfont.Remove("WeightVector");
		  outfont.Remove("Blend");
		  outfont.Remove("$Blend");
		  outfont.Remove("NormalizeDesignVector");
		  outfont.Remove("ConvertDesignVector");

		  privateDict = outfont[PostScriptKeywords.FontInfo] as DictionaryValue;

		  if (privateDict == null)
		  {
			  // Without a FontInfo dictionary the result is reported through the warning handler
			  // and null is returned.
			  WarningHandler.Instance().RaiseWarning(1027, "Invalid instance was generated!", true);
			  return null;
		  }

		  string[] axisNames = AxisNames;

		  // For an axis named WEIGHT, in any case, its coordinate picks a Weight name in steps of
		  // 100: 600 falls in the 550 to 650 band and gives Semi-Bold, and anything above 850
		  // gives Black.
		  for (i=0; i<axisCount; i++)
		  {
			  if (axisNames[i].ToUpper()=="WEIGHT")
			  {
				  string newWeight = "";
				  if (designVector[i]<= 150)
					  newWeight = "Thin";
				  else if (designVector[i]>150 && designVector[i]<=250)
					  newWeight = "Ultra-Light";
				  else if (designVector[i]>250 && designVector[i]<=350)
					  newWeight = "Light";
				  else if (designVector[i]>350 && designVector[i]<=450)
					  newWeight = "Regular";
				  else if (designVector[i]>450 && designVector[i]<=550)
					  newWeight = "Medium";
				  else if (designVector[i]>550 && designVector[i]<=650)
					  newWeight = "Semi-Bold";
				  else if (designVector[i]>650 && designVector[i]<=750)
					  newWeight = "Bold";
				  else if (designVector[i]>750 && designVector[i]<=850)
					  newWeight = "Ultra-Bold";
				  else
					  newWeight = "Black";

				  privateDict[PostScriptKeywords.Weight] = new StringValue(newWeight);
			  }
		  }
		  
		  // Fix the invalid FontInfo dictionary
		  privateDict.Remove("BlendDesignPositions");
		  // These entries describe the blend axes, which the single instance no longer has.
		  privateDict.Remove("BlendDesignMap");
		  privateDict.Remove("BlendAxisTypes");

		  // Store each glyph as an encrypted Type 1 charstring

		  DictionaryValue charStrings = (DictionaryValue)this[PostScriptKeywords.CharStrings];
		  // Every glyph is decrypted as a Type2CharString, converted to Type 1 data, re-encrypted
		  // with the same lenIV and stored under a cloned name.
		  if (charStrings != null)
		  {
			 DictionaryValue newCharStrings = new DictionaryValue();
			 foreach (NameValue name in charStrings.Keys)
			 {
				Stream type1Data = (GetCharString(name.Value) as Type2CharString).ConvertToType1(this);
				Stream encrypted = new MemoryStream();
				CharStringWriter.EncryptStream(type1Data, encrypted, lenIV);
				newCharStrings[(NameValue)name.Clone()] = new StringValue(encrypted);
			 }
			 outfont[PostScriptKeywords.CharStrings] = newCharStrings;
			}

		  // Conversion runs while WeightVector still holds the instance's weights, and the saved
		  // array is put back only after all glyphs are converted.
		  WeightVector = oldWeightVector;
		  Programs.Type1Font font = new Programs.Type1Font(outfont);
		  return font;
		}
		public string[] AxisNames
		{
			get
			{
				// Axis names come from the BlendAxisTypes array in FontInfo, in axis order.
				DictionaryValue privateDict = (DictionaryValue)this[PostScriptKeywords.FontInfo];
				ArrayValue vect = (ArrayValue)privateDict[PostScriptKeywords.BlendAxisTypes];
				int count = 0;
				string[] names = new string[ count=vect.Count];
				for (int i=0; i<count; i++)
				{
					names[i] = vect[i].ToString();
				}
				return names;
			}
		}
		public int AxisCount{get{return axisCount;}}
		public PostScriptEncoding Encoding{get{return encoding;}}

		public override int SaveTable(FontKind type, System.IO.Stream stream)
		{
			// Saving is not supported for any FontKind and always reports -1.
			return -1; // No support for saving Type 1 fonts at this time
		}

		// Other names, as the glyph renderer and the seac accents call them.
		public int DrawGlyph(int index, CharStringSink sink) { return Render(index, sink); }
		public int GetAdvanceWidth(int index) { return GetWidth(index); }

		internal CharStringBase GetCharString(int index)
		{
			DictionaryValue charStrings = fontDict[PostScriptKeywords.CharStrings] as DictionaryValue;
			// Unlike the name overloads, the index is looked up in the standard string table, not
			// through the font encoding.
			return new Type2CharString(CharStringWriter.DecryptString(charStrings[StandardStrings.Names[index]].ToString(),lenIV));
		}

		internal CharStringBase GetSubroutine(int index)
		{
			// Subroutines come from the Subrs array of the Private dictionary. Without that
			// dictionary an empty charstring is returned.
			DictionaryValue privateDict = (DictionaryValue)this[PostScriptKeywords.PrivateKey];
			if (privateDict != null)
			{
				ArrayValue subrs = (ArrayValue)privateDict[PostScriptKeywords.Subrs];
				return new Type2CharString(CharStringWriter.DecryptString(subrs[index].ToString(),lenIV));
			}
			else
				return new Type2CharString("");
		}

		private void Init(Stream stream)
		{
			DictionaryValue root = new DictionaryValue();
			// The stream must be seekable because reading starts by resetting Position to 0.
			dataStream = stream;

			MemoryStream decoded = new MemoryStream();

			dataStream.Position = 0;
			bool done = false;
			byte[] segHeader = new byte[6];

			dataStream.Read(segHeader, 0, 6);
			byte[] inbuf = new byte[2048];
			int segLength;
			int toRead;
			int itemsRead;
			bool prevWasASCII=false;
			bool nextIsASCII=false;
			int i;
 
			// Each segment has a six-byte header: a 128 marker, a type byte and a four-byte
			// little-endian length. Reading stops at the first header without the marker, at type
			// 3, or after a short read.
			while((segHeader[0] == 128) && (segHeader[1] != 3) && !done)
			{
				segLength = segHeader[5]<<24 |
				segHeader[4]<<16 |
				segHeader[3]<<8 |
				segHeader[2];

				// Only an ASCII segment that directly follows a binary one has its leading CR and
				// LF bytes skipped.
				nextIsASCII = (prevWasASCII && segHeader[1] == 1); // binary==2
				while (segLength > 0)
				{
					if (segLength > 2048)
						toRead = 2048;
					else
						toRead = segLength;
  
					segLength -= toRead;

					// A short read marks the input as done. The bytes that were read are still
					// written, and the outer loop then stops.
					if ((itemsRead = dataStream.Read(inbuf, 0, toRead)) != toRead)
						done = true;
					
					// The skip applies at the start of every chunk of up to 2048 bytes read from
					// such a segment.
					for (i = 0; nextIsASCII && i<itemsRead && (inbuf[i]==13 || inbuf[i]==10); i++)
						; // Skip over crlf's

					decoded.Write(inbuf, i, itemsRead-i);
				}

				prevWasASCII = (segHeader[1] == 2); // binary==2

				if (!done)
					if (dataStream.Read(segHeader, 0, 6) != 6)
						done = true;
			}
     
			decoded.Position = 0;
			// The concatenated segment bodies are replayed into root, and the replayer is kept for
			// its stacks.
			replayer = new JsonTokenReplayer(root, decoded);
			replayer.Replay();

			fontDict = null;

			DictionaryValue subroutines = root["Font"] as DictionaryValue;
			if (subroutines == null)
				throw new FontErrorException("Error : File for a PSMMFont may be corrupted!");

			string lastkey = "";
			// fontDict is replaced whenever a key sorts after the one before it in iteration
			// order: keys A, C, B select C.
			foreach (CffValue curkey in subroutines.Keys)
			{
				if (lastkey.CompareTo(curkey.ToString()) < 0) 
					fontDict = (DictionaryValue)subroutines[curkey.ToString()];

				lastkey = curkey.ToString();
			}

			if (fontDict == null)
				throw new FontErrorException("Error : File for a PSMMFont may be corrupted!");

			// The encoding maps glyph indices to names for the index overloads.
			encoding = new PostScriptEncoding(fontDict[PostScriptKeywords.EncodingKey]);

			// We need the design weight positions to properly instance this font.
			ArrayValue weights = (ArrayValue)fontDict["WeightVector"];
			// The weight count is kept for deriving axisCount at the end.
			int count = weights.Count;
			WeightVector = new Double[count];
			for (i = 0; i<count; i++)
				WeightVector[i] = ((NumericBase)weights[i]).AsDouble;

			DictionaryValue privateDict = fontDict[PostScriptKeywords.PrivateKey] as DictionaryValue;
			if (privateDict == null)
				throw new FontErrorException("Error : Missing PrivateDict in PSMMFont!");

			NumericBase lenIVValue = privateDict[PostScriptKeywords.LenIV] as NumericBase;
			if (lenIVValue!=null)
				lenIV = lenIVValue.AsInt;
			else
				lenIV = 4; // Default value..

			axisCount = ((int)Math.Sqrt(count));
		}
	}
}
